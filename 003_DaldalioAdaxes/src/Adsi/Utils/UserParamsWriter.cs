/*
 * Builds a byte array by appending raw bytes and 16-bit values to an in-memory stream; ToArray
 * returns everything written so far.
 */
using System;
using System.IO;

namespace Daldalio.Adaxes.Adsi.Utils
{
    internal sealed class UserParamsWriter : IDisposable
    {
        private readonly MemoryStream stream;

        public UserParamsWriter()
        {
            this.stream = new MemoryStream();
        }

        public void Dispose()
        {
            this.stream.Dispose();
        }

        public byte[] ToArray()
        {
            return this.stream.ToArray();
        }

        public void WriteBytes(byte[] bytes)
        {
            this.stream.Write(bytes, 0, bytes.Length);
        }

        public void WriteChar(char value)
        {
            this.WriteInt16((short)value);
        }

        public void WriteInt16(short value)
        {
            // BitConverter uses the platform's byte order, given by BitConverter.IsLittleEndian.
            var bytes = BitConverter.GetBytes(value);
            this.WriteBytes(bytes);
        }
    }
}
