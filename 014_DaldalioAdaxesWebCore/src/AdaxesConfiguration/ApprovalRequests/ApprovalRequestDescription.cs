using System.Collections.Generic;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests;

/// <summary>
/// Provides more detailed information about an approval request and its content.
/// </summary>
public class ApprovalRequestDescription
{
    private readonly ApprovalRequestDescriptionXml descriptionXml;
    private readonly string descriptionText;
    private readonly IReadOnlyDictionary<string, byte[][]> imageAttachments;

    /// <summary>
    /// Initializes a new instance of the <see cref="ApprovalRequestDescription"/> class.
    /// </summary>
    public ApprovalRequestDescription(ApprovalRequestDescriptionXml descriptionXml,
        string descriptionText, Dictionary<string, byte[][]> imageAttachments)
    {
        // Only the XML description and the attachment map are required; the plain-text description
        // may be null.
        ExceptionHelper.ThrowIfNull(descriptionXml, nameof(descriptionXml));
        ExceptionHelper.ThrowIfNull(imageAttachments, nameof(imageAttachments));

        this.descriptionXml = descriptionXml;
        this.descriptionText = descriptionText;
        // The wrapper blocks writes through this object, but it still sees later changes to the
        // caller's dictionary, and the byte arrays themselves can still be changed.
        this.imageAttachments = new ReadOnlyDictionary<string, byte[][]>(imageAttachments);
    }

    /// <summary>
    /// Gets the description of the current approval request represented as XML-formatted string.
    /// </summary>
    public ApprovalRequestDescriptionXml DescriptionXml
    {
        get { return descriptionXml; }
    }

    /// <summary>
    /// Gets the description of the current approval request.
    /// </summary>
    public string DescriptionText
    {
        get { return descriptionText; }
    }

    /// <summary>
    /// Gets the attachments of the approval request that contain images.
    /// The key is a CID (Content-ID) of an image attachment.
    /// </summary>
    /// <remarks>
    /// The property may contain multiple images for multi-valued attributes and the first image value for
    /// binary-valued attributes.
    /// For multivalued action image property, the byte[][] array contains images for all values of the multivalued
    /// attribute.
    /// For binary-valued action image property, the byte[][] array contains an image of the value of the binary
    /// attribute.
    /// </remarks>
    public IReadOnlyDictionary<string, byte[][]> ImageAttachments
    {
        // Keys are attachment CIDs, so they must match the cid references used in the description
        // markup.
        get { return imageAttachments; }
    }
}
