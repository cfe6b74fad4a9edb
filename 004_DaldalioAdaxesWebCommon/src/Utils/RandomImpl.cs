/*
 * Random numbers for the web layer. Integers come from a shared System.Random under a lock, since
 * that class is not safe for concurrent use, while random strings draw from the cryptographic
 * generator.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Daldalio.Adaxes.Web.Core.Utils;

namespace Daldalio.Adaxes.Web.Common.Utils
{
    public class RandomImpl : IRandom
    {
        /// <summary>
        /// The seed keeps only the low 16 bits of the current tick count, so it lies between 0 and
        /// 65535.
        /// </summary>
        private Random random = new Random((int) DateTime.Now.Ticks & 0x0000FFFF);

        private readonly object syncRoot = new object();

        public int NextInt32(int maxValue)
        {
            lock (syncRoot)
            {
                return random.Next(maxValue);
            }
        }

        public int NextInt32(int minValue, int maxValue)
        {
            lock (syncRoot)
            {
                return random.Next(minValue, maxValue);
            }
        }

        public string GenerateRandomString(char[] allowedChars, int length)
        {
            if (allowedChars == null)
            {
                throw new ArgumentNullException("allowedChars");
            }

            if (length <= 0)
            {
                throw new ArgumentOutOfRangeException("length");
            }

            lock (syncRoot)
            {
                // Generate the random string.
                StringBuilder stringBuilder = new StringBuilder(length);
                using (RNGCryptoServiceProvider generator = new RNGCryptoServiceProvider())
                {
                    byte[] data = new byte[4];
                    for (int i = 0; i < length; i++)
                    {
                        generator.GetBytes(data);
                        // Four random bytes are read as an unsigned integer and reduced modulo the
                        // alphabet size. Example: with 10 allowed characters, the value 4000000007
                        // picks index 7. An empty array makes the modulo throw
                        // DivideByZeroException.
                        int characterPosition = (int) (BitConverter.ToUInt32(data, 0) % (uint) allowedChars.Length);
                        Char randomCharacter = allowedChars[characterPosition];
                        stringBuilder.Append(randomCharacter);
                    }
                }

                return stringBuilder.ToString();
            }
        }
    }
}
