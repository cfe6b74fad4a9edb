/*
 * Reads a byte array forward through a single cursor. ReadBytes and ReadInt16 throw
 * InvalidOperationException when too few bytes remain, and ReadInt16 assembles its value
 * little-endian. SkipBytes never throws; it clamps the cursor to the end of the data and reports
 * how many bytes it actually skipped.
 */
using System;

namespace Daldalio.Adaxes.Adsi.Utils
{
    internal class UserParamsReader
    {
        private readonly byte[] data;

        /// <summary>
        /// Index of the next unread byte; it only moves forward and never passes data.Length.
        /// </summary>
        private int position = 0;

        public UserParamsReader(byte[] data)
        {
            this.data = data;
        }

        public bool EndOfData => this.position >= this.data.Length;

        public byte[] ReadBytes(int bytesCount)
        {
            this.EnsureEnoughBytesRemains(bytesCount);

            var result = new byte[bytesCount];
            Array.Copy(this.data, this.position, result, 0, bytesCount);
            this.position += bytesCount;

            return result;
        }

        public char ReadChar()
        {
            return (char) this.ReadInt16();
        }

        public short ReadInt16()
        {
            this.EnsureEnoughBytesRemains(sizeof (short));

            byte low = this.data[this.position++];
            byte high = this.data[this.position++];
            // The low byte comes first: bytes 0x34, 0x12 give 0x1234.
            return (short) (low + (high << 8));
        }

        public int SkipBytes(int bytesCount)
        {
            if (this.EndOfData)
                return 0;

            this.position += bytesCount;

            // If the cursor lands exactly at the end, the else branch still returns the full
            // bytesCount, because the overshoot is 0.
            if (this.position < this.data.Length)
            {
                return bytesCount;
            }
            else
            {
                // Example: length 10, position 8, skip 5 moves the cursor to 13; the overshoot is
                // 3, so the method returns 2 and sets the position back to 10.
                int actual = bytesCount - (this.position - this.data.Length);
                this.position = this.data.Length;
                return actual;
            }
        }

        private void EnsureEnoughBytesRemains(int byteCount)
        {
            if (this.position + byteCount > this.data.Length)
                throw new InvalidOperationException();
        }
    }
}
