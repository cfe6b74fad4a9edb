namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests;

/// <summary>
/// Provides an XML-representation of an approval request.
/// </summary>
public class ApprovalRequestDescriptionXml
{
    private readonly string main;
    /// <summary>
    /// AdditionalData is nullable to mean no extra data. Main is non-nullable but nothing here
    /// enforces that.
    /// </summary>
    private readonly string? additionalData;

    /// <summary>
    /// Initializes a new instance of the <see cref="ApprovalRequestDescriptionXml"/> class.
    /// </summary>
    public ApprovalRequestDescriptionXml(string main, string? additionalData)
    {
        this.main = main;
        this.additionalData = additionalData;
    }

    /// <summary>
    /// Gets the main part of the approval request XML description.
    /// </summary>
    public string Main
    {
        get { return main; }
    }

    /// <summary>
    /// Gets the additional data of an approval request description.
    /// </summary>
    public string? AdditionalData
    {
        get { return additionalData; }
    }
}
