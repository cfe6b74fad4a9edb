namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests;

/// <summary>
/// Represents an action image property.
/// </summary>
public class ActionImageProperty
{
    /// <summary>
    /// Each inner array holds the bytes of one image. The outer array holds all values of the
    /// property.
    /// </summary>
    private readonly string propertyDisplayName;
    private readonly byte[][] images;

    /// <summary>
    /// Initializes a new instance of the <see cref="ActionImageProperty"/> class.
    /// </summary>
    /// <param name="propertyDisplayName">
    /// Display name of the property the images correspond to.
    /// </param>
    /// <param name="images">
    /// Action image property values.
    /// For multivalued property it will be an array of images.
    /// For binary-valued property it will be an array with 1 image.
    /// </param>
    public ActionImageProperty(string propertyDisplayName, byte[][] images)
    {
        // Images are stored as given without a copy or null check, so the caller must not change
        // them afterwards.
        this.propertyDisplayName = propertyDisplayName;
        this.images = images;
    }

    /// <summary>
    /// Gets the display name of the property the images correspond to.
    /// </summary>
    public string PropertyDisplayName
    {
        get { return propertyDisplayName; }
    }

    /// <summary>
    /// Gets the action image property values.
    /// </summary>
    /// <remarks>
    /// If the property is multivalued, images contains multiple items.
    /// If the property is binary-valued, images contains one item.
    /// </remarks>
    public byte[][] Images
    {
        get { return images; }
    }
}
