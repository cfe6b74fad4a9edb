namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests;

/// <summary>
/// Provides information about an approval request, omitting its key attributes.
/// </summary>
public class ApprovalRequestExtraDescription
{
    /// <summary>
    /// Carries the non-key parts of a request: the extra data and the image properties.
    /// </summary>
    private readonly string? additionalData;
    private readonly ActionImageProperty[] imageProperties;

    /// <summary>
    /// Initializes a new instance of the <see cref="ApprovalRequestExtraDescription"/> class.
    /// </summary>
    /// <param name="additionalData">
    /// Additional data of an approval request description.
    /// </param>
    /// <param name="imageProperties">
    /// An array that contains all image properties of an approval request description.
    /// Can be empty if the approval request contains no image properties.
    /// </param>
    public ApprovalRequestExtraDescription(string? additionalData, ActionImageProperty[] imageProperties)
    {
        // Nothing checks that imageProperties is non-null here. The contract expects an empty
        // array when there are no images.
        this.additionalData = additionalData;
        this.imageProperties = imageProperties;
    }

    /// <summary>
    /// Gets the additional data of an approval request description,
    /// or <see langword="null"/> if there is no such data.
    /// </summary>
    public string? AdditionalData
    {
        get { return additionalData; }
    }

    /// <summary>
    /// Gets an array that contains all image properties of an approval request description.
    /// Can be empty if the approval request contains no image properties.
    /// </summary>
    public ActionImageProperty[] ImageProperties
    {
        get { return imageProperties; }
    }
}
