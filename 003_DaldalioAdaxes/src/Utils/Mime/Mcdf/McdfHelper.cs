/*
 * Reads little-endian integers from a byte array and provides a length guard. The parsers check no
 * bounds themselves, so a read past the end throws IndexOutOfRangeException; McdfEntry and
 * McdfHeader call CheckAvailableArrayLength before parsing.
 */
using System.IO;

namespace Daldalio.Adaxes.Utils.Mime.Mcdf
{
	class McdfHelper
	{
		public static ushort ParseUInt16(byte[] fileBytes, uint startOffset)
		{
			// The byte at startOffset is the low byte: bytes 0x34 then 0x12 give 0x1234.
			return (ushort)(fileBytes[startOffset + 0] | (fileBytes[startOffset + 1] << 8));
		}

		public static int ParseInt32(byte[] fileBytes, uint startOffset)
		{
			return fileBytes[startOffset + 0] | (fileBytes[startOffset + 1] << 8) |
				(fileBytes[startOffset + 2] << 16) | (fileBytes[startOffset + 3] << 24);
		}

		public static uint ParseUInt32(byte[] fileBytes, uint startOffset)
		{
			return (uint)(fileBytes[startOffset + 0] | (fileBytes[startOffset + 1] << 8) |
				(fileBytes[startOffset + 2] << 16) | (fileBytes[startOffset + 3] << 24));
		}

		public static long ParseInt64(byte[] fileBytes, uint startOffset)
		{
			var l32 = (uint)(fileBytes[startOffset + 0] | (fileBytes[startOffset + 1] << 8) |
				(fileBytes[startOffset + 2] << 16) | (fileBytes[startOffset + 3] << 24));
			var h32 = (uint)(fileBytes[startOffset + 4] | (fileBytes[startOffset + 5] << 8) |
				(fileBytes[startOffset + 6] << 16) | (fileBytes[startOffset + 7] << 24));

			// The high half is widened before shifting so its bits land in the upper 32 bits, and
			// l32 is a uint, so it joins without sign extension.
			return (long)h32 << 32 | l32;
		}

		public static ulong ParseUInt64(byte[] fileBytes, uint startOffset)
		{
			var l32 = (uint)(fileBytes[startOffset + 0] | (fileBytes[startOffset + 1] << 8) |
				(fileBytes[startOffset + 2] << 16) | (fileBytes[startOffset + 3] << 24));
			var h32 = (uint)(fileBytes[startOffset + 4] | (fileBytes[startOffset + 5] << 8) |
				(fileBytes[startOffset + 6] << 16) | (fileBytes[startOffset + 7] << 24));

			return (ulong)h32 << 32 | l32;
		}

		public static void CheckAvailableArrayLength(byte[] fileBytes, uint offset, int size)
		{
			// A uint plus an int is computed as long, so a large offset cannot wrap around and
			// slip past this check.
			if (offset + size > fileBytes.Length)
			{
				throw new InvalidDataException();
			}
		}
	}
}
