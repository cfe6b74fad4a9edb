/*
 * Self-cleaning container that creates its own keys: each added item gets a new random key of
 * fixed length. The key is drawn with the cryptographic generator from a 64-character alphabet of
 * digits, letters, hyphen and underscore.
 */
using System;
using System.Security.Cryptography;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Utils.Logging;

namespace Daldalio.Adaxes.Web.Core.Utils
{
    public class RandomKeySelfCleaningContainer<T> : SelfCleaningContainer<T>
    {
        private static char[] availableCharacters =
            "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz-_".ToCharArray();

        /// <summary>
        /// Each character carries 6 bits, so a length of 22 gives 132 random bits.
        /// </summary>
        private int keyLength;

        public RandomKeySelfCleaningContainer(
                ITimerFactory timerFactory, TimeSpan cleanupInterval, int keyLength, ILogger logger)
            : base(timerFactory, cleanupInterval, logger)
        {
            if (keyLength <= 0)
            {
                throw new ArgumentOutOfRangeException("keyLength");
            }

            this.keyLength = keyLength;
        }

        public string Add(T item, TimeSpan lifeTime)
        {
            string key = GenerateKey();
            // The base Add throws if the generated key is already present.
            Add(key, item, lifeTime);
            return key;
        }

        public string GenerateKey()
        {
            int characterCount = availableCharacters.Length;

            // Generate the "random" key.
            char[] keyCharacters = new char[keyLength];
            using (RNGCryptoServiceProvider generator = new RNGCryptoServiceProvider())
            {
                byte[] data = new byte[keyLength];
                generator.GetBytes(data);
                for (int i = 0; i < keyLength; i++)
                {
                    // 256 is a multiple of 64, so each character is equally likely. Example: byte
                    // 200 gives 200 % 64 = 8, which is the character '8'.
                    keyCharacters[i] = availableCharacters[data[i] % characterCount];
                }
            }
            return new string(keyCharacters);
        }
    }
}
