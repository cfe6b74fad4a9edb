using System;
using System.Security.Cryptography;

namespace Daldalio.Adaxes.Utils
{
    internal static class RandomUtils
    {
        /// <summary>
        /// Generates a "real" random number
        /// </summary>
        public static Random GenerateRealRandom()
        {
            // A random integer between 0 and Int32.MaxValue

            var bytes = RandomNumberGenerator.GetBytes(4);

            // Clearing the top bit keeps the seed non-negative, in the range 0..Int32.MaxValue.
            return new Random((bytes[0] & 0x7F) << 24 | bytes[1] << 16 | bytes[2] << 8 | bytes[3]);
        }
    }
}
