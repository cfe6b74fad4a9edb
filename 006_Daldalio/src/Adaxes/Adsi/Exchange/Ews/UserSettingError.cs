using System.Xml;

namespace Daldalio.Adaxes.Adsi.Exchange.Ews;

/// <summary>
/// Class for wrapping up user setting error.
/// </summary>
internal sealed class UserSettingError
{
    /// <summary>
    /// Error code
    /// </summary>
    private AutodiscoverErrorCode errorCode;

    /// <summary>
    /// Error message.
    /// </summary>
    private string errorMessage;

    /// <summary>
    /// Setting name.
    /// </summary>
    private string settingName;

    /// <summary>
    /// Initializes a new instance of the UserSettingError class.
    /// </summary>
    internal UserSettingError()
    {
    }

    /// <summary>
    /// Initializes a new instance of the UserSettingError class.
    /// </summary>
    /// <param name="errorCode">The error code.</param>
    /// <param name="errorMessage">The error message.</param>
    /// <param name="settingName">The name of the setting that caused the error.</param>
    internal UserSettingError(AutodiscoverErrorCode errorCode, string errorMessage, string settingName)
    {
        this.ErrorCode = errorCode;
        this.ErrorMessage = errorMessage;
        this.SettingName = settingName;
    }

    /// <summary>
    /// Gets or sets the error code.
    /// </summary>
    public AutodiscoverErrorCode ErrorCode { get => this.errorCode; set => this.errorCode = value; }

    /// <summary>
    /// Gets or sets the error message.
    /// </summary>
    public string ErrorMessage { get => this.errorMessage; set => this.errorMessage = value; }

    /// <summary>
    /// Gets or sets the name of the setting.
    /// </summary>
    /// <value>The name of the setting.</value>
    public string SettingName { get => this.settingName; set => this.settingName = value; }

    /// <summary>
    /// Loads from XML.
    /// </summary>
    /// <param name="reader">The reader.</param>
    internal void LoadFromXml(EwsXmlReader reader)
    {
        // The loop reads before it tests, so the first Read moves past the opening
        // UserSettingError element. It stops on that element's matching end tag in the
        // Autodiscover namespace.
        do
        {
            reader.Read();

            // Only element start nodes are examined; text, whitespace and end tags are passed over
            // by the next Read.
            if (reader.NodeType == XmlNodeType.Element)
            {
                switch (reader.LocalName)
                {
                    case "ErrorCode":
                        this.ErrorCode = reader.ReadElementValue<AutodiscoverErrorCode>();
                        break;
                    case "ErrorMessage":
                        this.ErrorMessage = reader.ReadElementValue();
                        break;
                    case "SettingName":
                        this.SettingName = reader.ReadElementValue();
                        break;
                    // Unknown children are skipped. A child missing from the reply leaves its
                    // property as it was, which after the parameterless constructor is the
                    // default.
                    default:
                        break;
                }
            }
        }
        while (
            !reader.IsEndElement(XmlNamespace.Autodiscover, "UserSettingError"));
    }
}
