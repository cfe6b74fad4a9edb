using System;

namespace Daldalio.Adaxes.AccessControl.Captcha
{
    /// <summary>
    /// Parameters of a BLAKE2b hash (RFC 7693): the length of the digest. Unkeyed, no salt or
    /// personalization.
    /// </summary>
    internal sealed class Blake2BConfig
    {
        private int outputSizeInBytes = 64;

        /// <summary>
        /// Length of the digest, 1 to 64 bytes; 64 when not set.
        /// </summary>
        public int OutputSizeInBytes
        {
            get { return outputSizeInBytes; }
            set
            {
                if (value < 1 || value > 64)
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }
                outputSizeInBytes = value;
            }
        }
    }
}
