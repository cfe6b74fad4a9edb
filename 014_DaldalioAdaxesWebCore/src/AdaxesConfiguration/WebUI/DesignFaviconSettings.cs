using System;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
    /// <summary>
    /// Serialized favicon bytes for custom page favicon
    /// </summary>
    [Serializable]
    public class DesignFaviconSettings
    {
        /// <summary>
        /// Null means no custom favicon. An empty array is normalised to null by the constructor,
        /// so callers need only test for null.
        /// </summary>
        private readonly byte[] faviconBytes;

        public DesignFaviconSettings(byte[] faviconBytes)
        {
            // Both null and a zero-length array leave the field null. The array is kept by
            // reference, not copied.
            if(faviconBytes is { Length: > 0})
            {
                this.faviconBytes = faviconBytes;
            }
        }

        /// <summary>
        /// Serialized data of favicon custom image.
        /// </summary>
        public byte[] FaviconBytes => faviconBytes;
    }
}
