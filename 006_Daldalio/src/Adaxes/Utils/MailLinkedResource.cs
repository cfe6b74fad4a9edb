namespace Daldalio.Adaxes.Utils
{
    /// <summary>
    /// Represents linked resource for rich text body.
    /// </summary>
    public class MailLinkedResource : MailAttachment
    {
        /// <summary>
        /// Creates new linked resource.
        /// </summary>
        /// <param name="resourceId">Resource id used in rich text body.</param>
        public MailLinkedResource(byte[] data, string fileName, string resourceId)
            : base(data, fileName)
        {
            // Becomes the Content-Id of the inline part, so the HTML body must refer to this exact
            // value.
            ResourceId = resourceId;
        }

        /// <summary>
        /// Gets resource id.
        /// </summary>
        public string ResourceId { get; private set; }
    }
}
