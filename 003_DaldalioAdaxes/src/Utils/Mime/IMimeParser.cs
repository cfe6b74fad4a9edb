namespace Daldalio.Adaxes.Utils.Mime
{
    /// <summary>
    /// Represents MIME type parser.
    /// </summary>
    public interface IMimeParser
    {
        /// <summary>
        /// Detects the type of the MIME for the supplied value.
        /// </summary>
        /// <param name="value">Binary value to detect the MIME type for.</param>
        /// <returns>Type of the MIME.</returns>
        MimeTypeEnum Detect(byte[] value);
    }
}
