using System;
using System.Globalization;
using System.IO;
using System.Text;
using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Utils
{
    /// <summary>
    ///  Offers a few simple implementations of the FNV-1 64-bit hashing algorithm
    /// </summary>
    public sealed class Fnv64
    {
        private const Int64 HashOffset = unchecked((Int64)0xcbf29ce484222325);
        private const Int64 HashPrime = 0x100000001b3;

        public Fnv64()
        {
            Clear();
        }

        public Fnv64(string data)
        {
            ComputeHash(data);
        }

        public Fnv64(byte[] data)
        {
            ComputeHash(data);
        }

        public Fnv64(byte[] data, Int64 offset, Int64 count)
        {
            ComputeHash(data, offset, count);
        }

        public Fnv64(Stream stream)
        {
            ComputeHash(stream);
        }

        /// <summary>
        ///  Gets the hash computed by the object
        /// </summary>
        public Int64 Hash
        {
            get { return value; }
        }

        public void Clear()
        {
            value = HashOffset;
        }

        /// <summary>
        ///  Computes the next hash value with the specified data
        /// </summary>
        /// <param name="data">data</param>
        /// <param name="offset">offset in the data</param>
        /// <param name="count">number of bytes</param>
        /// <returns>current hash value</returns>
        public Int64 ComputeHash(byte[] data, Int64 offset, Int64 count)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            if (offset < 0)
            {
                throw new ArgumentOutOfRangeException("offset",
                                                      Strings.ErrorExpectedNonNegativeValue);
            }
            if ((count < 0) || (count > data.Length))
            {
                throw new ArgumentException(Strings.ErrorWrongElementsCount, "count");
            }
            if (data.Length - count < offset)
            {
                throw new ArgumentException(Strings.ErrorWrongOffset);
            }
            for (Int64 i = 0; i < count; i++)
            {
                value *= HashPrime;
                value ^= data[offset + i];
            }
            return value;
        }

        /// <summary>
        ///  Computes the next hash value with the specified data
        /// </summary>
        /// <param name="data">data</param>
        /// <returns>current hash value</returns>
        public Int64 ComputeHash(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            return ComputeHash(data, 0, data.Length);
        }

        /// <summary>
        ///  Computes the next hash value with the specified data
        /// </summary>
        /// <param name="data">data</param>
        /// <returns>current hash value</returns>
        public Int64 ComputeHash(string data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            return ComputeHash(Encoding.UTF8.GetBytes(data));
        }

        /// <summary>
        ///  Computes the next hash value with the specified data read from a stream
        /// </summary>
        /// <param name="stream">stream to read data</param>
        /// <returns>current hash value</returns>
        public Int64 ComputeHash(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            int read;
            byte[] buffer = new byte[0x1000];
            do
            {
                read = stream.Read(buffer, 0, buffer.Length);
                if (read > 0)
                {
                    ComputeHash(buffer, 0, read);
                }
            } while (read > 0);
            return value;
        }

        public static Int64 GetHash(byte[] data)
        {
            return new Fnv64(data).Hash;
        }

        public static Int64 GetHash(string data)
        {
            return new Fnv64(data).Hash;
        }

        public static Int64 GetHash(Stream stream)
        {
            return new Fnv64(stream).Hash;
        }

        public override string ToString()
        {
            return "FNV64: " + value.ToString("X", CultureInfo.InvariantCulture);
        }

        private Int64 value = HashOffset;
    }
}
