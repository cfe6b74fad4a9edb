using System.Security.Cryptography;

namespace Daldalio.Adaxes.Utils;

/// <summary>
/// The MD4 message digest (RFC 1320), which .NET does not provide. It is needed only where a
/// Windows format prescribes it: the NT hash of a password (MD4 of its UTF-16 bytes) and the
/// cached domain credentials built on it. Not for any new use.
/// </summary>
internal sealed class MD4 : HashAlgorithm
{
	private readonly uint[] state = new uint[4];
	private readonly byte[] buffer = new byte[64];
	private readonly uint[] block = new uint[16];
	private int bufferLength;
	private long totalLength;

	public MD4()
	{
		HashSizeValue = 128;
		Initialize();
	}

	public override void Initialize()
	{
		state[0] = 0x67452301;
		state[1] = 0xefcdab89;
		state[2] = 0x98badcfe;
		state[3] = 0x10325476;
		bufferLength = 0;
		totalLength = 0;
	}

	protected override void HashCore(byte[] array, int ibStart, int cbSize)
	{
		totalLength += cbSize;
		while (cbSize > 0)
		{
			int count = Math.Min(64 - bufferLength, cbSize);
			Buffer.BlockCopy(array, ibStart, buffer, bufferLength, count);
			bufferLength += count;
			ibStart += count;
			cbSize -= count;
			if (bufferLength == 64)
			{
				ProcessBlock(buffer, 0);
				bufferLength = 0;
			}
		}
	}

	protected override byte[] HashFinal()
	{
		// Padding: a one bit, zeros up to 56 bytes modulo 64, then the message length in bits
		// as a little-endian 64-bit number.
		long bitLength = totalLength * 8;
		int padLength = bufferLength < 56 ? 56 - bufferLength : 120 - bufferLength;
		byte[] padding = new byte[padLength + 8];
		padding[0] = 0x80;
		for (int i = 0; i < 8; i++)
		{
			padding[padLength + i] = (byte)(bitLength >> (8 * i));
		}
		HashCore(padding, 0, padding.Length);

		byte[] result = new byte[16];
		for (int i = 0; i < 4; i++)
		{
			result[i * 4] = (byte)state[i];
			result[i * 4 + 1] = (byte)(state[i] >> 8);
			result[i * 4 + 2] = (byte)(state[i] >> 16);
			result[i * 4 + 3] = (byte)(state[i] >> 24);
		}
		Initialize();
		return result;
	}

	private void ProcessBlock(byte[] data, int offset)
	{
		for (int i = 0; i < 16; i++)
		{
			int j = offset + i * 4;
			block[i] = (uint)(data[j] | (data[j + 1] << 8) | (data[j + 2] << 16) | (data[j + 3] << 24));
		}

		uint a = state[0], b = state[1], c = state[2], d = state[3];

		// Round 1: F(x, y, z) = (x & y) | (~x & z).
		int[] s1 = { 3, 7, 11, 19 };
		for (int i = 0; i < 16; i++)
		{
			uint f = (b & c) | (~b & d);
			uint t = RotateLeft(a + f + block[i], s1[i % 4]);
			a = d; d = c; c = b; b = t;
		}

		// Round 2: G(x, y, z) = (x & y) | (x & z) | (y & z), words in column order.
		int[] s2 = { 3, 5, 9, 13 };
		for (int i = 0; i < 16; i++)
		{
			int k = (i % 4) * 4 + i / 4;
			uint g = (b & c) | (b & d) | (c & d);
			uint t = RotateLeft(a + g + block[k] + 0x5a827999, s2[i % 4]);
			a = d; d = c; c = b; b = t;
		}

		// Round 3: H(x, y, z) = x ^ y ^ z, words in bit-reversed order.
		int[] s3 = { 3, 9, 11, 15 };
		int[] order3 = { 0, 8, 4, 12, 2, 10, 6, 14, 1, 9, 5, 13, 3, 11, 7, 15 };
		for (int i = 0; i < 16; i++)
		{
			uint h = b ^ c ^ d;
			uint t = RotateLeft(a + h + block[order3[i]] + 0x6ed9eba1, s3[i % 4]);
			a = d; d = c; c = b; b = t;
		}

		state[0] += a;
		state[1] += b;
		state[2] += c;
		state[3] += d;
	}

	private static uint RotateLeft(uint value, int bits)
	{
		return (value << bits) | (value >> (32 - bits));
	}
}
