using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Documents;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Dto;

/// <summary>
/// Represents report delivery settings.
/// </summary>
public class ReportDeliveryDto
{
    /// <summary>
    /// Gets or sets the settings for file delivery.
    /// </summary>
    public ReportDeliveryFileDto FileDelivery { get; set; }

    /// <summary>
    /// Gets or sets the settings for email delivery.
    /// </summary>
    public ReportDeliveryEmailDto EmailDelivery { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the report should not be delivered if empty.
    /// </summary>
    public bool DoNotDeliverIfEmpty { get; set; }
}

/// <summary>
/// Represents settings for email delivery of a report.
/// </summary>
public class ReportDeliveryEmailDto
{
    /// <summary>
    /// Gets or sets a flag indicating whether the delivery type is enabled.
    /// </summary>
    public bool Enabled { get; set; }

    /// <summary>
    /// Gets or sets a flag indicating whether to use a custom subject and a custom body of a message.
    /// </summary>
    /// <remarks>
    /// If this property is set to <see langword="true"/>, the report uses the values specified in the
    /// <see cref="CustomSubject"/> and <see cref="CustomBody"/> properties.
    /// <para>
    /// If this property is set to <see langword="false"/>, the report uses the default Adaxes email template.
    /// </para>
    /// <para>
    /// If this property is set to <see langword="null"/>, the report inherits the behavior specified in delivery settings
    /// of the parent report folder.
    /// </para>
    /// </remarks>
    public bool? UseCustomSubjectAndBody { get; set; }

    /// <summary>
    /// Gets or sets a custom subject of a message that is sent with a report.
    /// </summary>
    /// <remarks>
    /// The <see cref="UseCustomSubjectAndBody"/> property must be set to <see langword="true"/> to apply the
    /// specified value.
    /// </remarks>
    public string CustomSubject { get; set; }

    /// <summary>
    /// Gets or sets a custom body of a message, which content is embedded in the message that is sent with a report
    /// Can contain macros.
    /// </summary>
    /// <remarks>
    /// The <see cref="UseCustomSubjectAndBody"/> property must be set to <see langword="true"/> to apply the
    /// specified value.
    /// </remarks>
    public string CustomBody { get; set; }

    /// <summary>
    /// Gets or sets a flag indicating whether the content of a report that is sent with an email message is formatted
    /// as HTML.
    /// </summary>
    /// <remarks>
    /// If this property is set to <see langword="false"/>, the report content is formatted as text.
    /// </remarks>
    public bool? FormatAsHtml { get; set; }

    /// <summary>
    /// Gets or sets a flag indicating whether a report is attached to a message.
    /// </summary>
    /// <remarks>
    /// If this property is set to <see langword="null"/>, the report inherits the behavior specified in delivery
    /// settings of the parent report folder.
    /// </remarks>
    public bool? AttachFile { get; set; }

    /// <summary>
    /// Gets or sets a flag indicating whether the attached report is ZIP-compressed.
    /// </summary>
    /// <remarks>
    /// If this property is set to <see langword="null"/>, the report inherits the behavior specified in delivery
    /// settings of the parent report folder.
    /// </remarks>
    public bool? ZipAttachedFile { get; set; }

    /// <summary>
    /// Gets or sets a flag indicating whether the message contains a link to a report file.
    /// </summary>
    /// <remarks>
    /// If this property is set to <see langword="null"/>, the report inherits the behavior specified in delivery
    /// settings of the parent report folder.
    /// </remarks>
    public bool? IncludeFileLink { get; set; }

    /// <summary>
    /// Gets or sets a flag indicating whether the content of a report that is sent with an email message is embedded in
    /// the message body.
    /// </summary>
    /// <remarks>
    /// If this property is set to <see langword="null"/>, the report inherits the behavior specified in delivery
    /// settings of the parent report folder.
    /// </remarks>
    public bool? EmbedIntoEmailBody { get; set; }
}

/// <summary>
/// Represents settings for file delivery of a report.
/// </summary>
public class ReportDeliveryFileDto
{
    /// <summary>
    /// Gets or sets a flag indicating whether the delivery type is enabled.
    /// </summary>
    public bool Enabled { get; set; }

    /// <summary>
    /// Gets or sets a UNC path to the folder where Adaxes delivers a report file.
    /// <para>
    /// UNC path. For example, "\\MyFileServer\Reports".
    /// </para>
    /// Can contain macros.
    /// </summary>
    /// <remarks>
    /// If the report inherits the delivery settings from its parent folder, this property contains the report name.
    /// </remarks>
    public string NetworkPath { get; set; }

    /// <summary>
    /// Gets or sets a name of a report file.
    /// Can contain macros.
    /// </summary>
    /// <remarks>
    /// If the report inherits the delivery settings from its parent folder, this property is set to <see langword="null"/>.
    /// </remarks>
    public string Filename { get; set; }

    /// <summary>
    /// Gets or sets a behavior that is applied when a report file with the specified <see cref="Filename"/> already exists in <see cref="NetworkPath"/>.
    /// </summary>
    public FileOverwriteOptions OverwriteOptions { get; set; }
}
