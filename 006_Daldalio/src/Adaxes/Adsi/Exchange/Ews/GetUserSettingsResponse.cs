using System.Collections.Generic;

namespace Daldalio.Adaxes.Adsi.Exchange.Ews;

/// <summary>
/// The Autodiscover reply for one user of a GetUserSettings request: its error code and the
/// settings returned for it.
/// </summary>
internal sealed class GetUserSettingsResponse
{
    private readonly Dictionary<UserSettingName, object> settings = new Dictionary<UserSettingName, object>();

    internal GetUserSettingsResponse(string smtpAddress)
    {
        this.SmtpAddress = smtpAddress;
    }

    /// <summary>
    /// Gets the SMTP address the settings were requested for.
    /// </summary>
    public string SmtpAddress { get; }

    /// <summary>
    /// Gets the error code of the reply for this user; NoError when the settings were returned.
    /// </summary>
    public AutodiscoverErrorCode ErrorCode { get; internal set; }

    /// <summary>
    /// Gets the error message of the reply for this user.
    /// </summary>
    internal string ErrorMessage { get; set; }

    internal void SetSettingValue(UserSettingName name, object value)
    {
        this.settings[name] = value;
    }

    /// <summary>
    /// Gets the value of a returned setting. Gives false when the reply holds no such setting or
    /// its value is not a T.
    /// </summary>
    public bool TryGetSettingValue<T>(UserSettingName setting, out T value)
    {
        if (this.settings.TryGetValue(setting, out object settingValue) && settingValue is T typedValue)
        {
            value = typedValue;
            return true;
        }

        value = default(T);
        return false;
    }
}
