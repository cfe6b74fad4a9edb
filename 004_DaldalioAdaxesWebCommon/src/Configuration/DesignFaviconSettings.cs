/*
 * Holds favicon image bytes. A null or empty array leaves FaviconBytes null, and any other array
 * is kept by reference, not copied.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
    [Serializable]
    public class DesignFaviconSettings
    {
        private readonly byte[] faviconBytes;

        public DesignFaviconSettings(byte[] faviconBytes)
        {
            if (faviconBytes != null && faviconBytes.Length != 0)
                this.faviconBytes = faviconBytes;
        }

        public byte[] FaviconBytes
        {
            get { return faviconBytes; }
        }
    }
}
