namespace Daldalio.Adaxes.Utils
{
    /// <summary>
    /// Represents email attachment.
    /// </summary>
    public class MailAttachment
    {
        /// <summary>
        /// Created new mail attachment.
        /// </summary>
        /// <param name="data">Attachment data.</param>
        /// <param name="fileName">Attachment file name.</param>
        public MailAttachment(byte[] data, string fileName)
        {
            // Only the caller's array reference is stored, with no copy, so changes to that array
            // before sending change the attachment.
            Data = data;
            FileName = fileName;
        }

        /// <summary>
        /// Gets attachment data.
        /// </summary>
        public byte[] Data { get; private set; }
        /// <summary>
        /// Gets attachment file name.
        /// </summary>
        public string FileName { get; private set; }
    }
}
