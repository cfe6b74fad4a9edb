/*
 * Reads values one after another from a byte array, advancing a single position that starts at
 * zero.
 */
using System;

namespace Daldalio.Adaxes.Adsi
{
	internal class UserParamsReader
	{
		private byte[] data;
		private int position;

		public UserParamsReader(byte[] data)
		{
			this.data = data;
		}

		public bool EndOfData
		{
			get
			{
				return position >= data.Length;
			}
		}

		public byte[] ReadBytes(int bytesCount)
		{
			// Throws before copying if too few bytes remain, which leaves the position unchanged.
			EnsureEnoughBytesRemains(bytesCount);
			
			byte[] bytes = new byte[bytesCount];
			Array.Copy(data, position, bytes, 0, bytesCount);
			position += bytesCount;

			return bytes;
		}

		public char ReadChar()
		{
			return (char)ReadInt16();
		}

		public Int16 ReadInt16()
		{
			EnsureEnoughBytesRemains(2);
			byte low = data[position++];
			byte high = data[position++];
			// The two bytes are combined low byte first; for example 0x34 followed by 0x12 gives
			// 0x1234.
			return ((Int16)(low + (((Int16)high) << 8)));
		}

		public int SkipBytes(int bytesCount)
		{
			if (EndOfData)
				return 0;

			// A skip past the end is clamped: with 10 bytes and the position at 8, skipping 5
			// moves the position to 10 and returns 2.
			position += bytesCount;
			if (position < data.Length)
				return bytesCount;

			int bytesSkipped = bytesCount - (position - data.Length);
			position = data.Length;

			return bytesSkipped;
		}

		private void EnsureEnoughBytesRemains(int byteCount)
		{
			if (position + byteCount > data.Length)
				throw new InvalidOperationException();
		}
	}
}
