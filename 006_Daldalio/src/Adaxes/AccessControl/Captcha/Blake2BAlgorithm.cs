/*
 * Computes an unkeyed BLAKE2b digest in streaming form. HashCore gathers input into a 128-byte
 * buffer and compresses a block only once more input arrives. HashFinal zero-pads the held bytes,
 * compresses them with the final flag and writes the chaining words out little-endian, cut to the
 * configured length. Initialize resets the chaining state, the buffer and the 128-bit byte
 * counter; the constructor calls it, so an instance is ready before its first block. The state
 * arrays are reused by every compression, so an instance must not hash on two threads at once.
 */
using System;
using System.Security.Cryptography;

namespace Daldalio.Adaxes.AccessControl.Captcha
{
    /// <summary>
    /// The BLAKE2b hash (RFC 7693), unkeyed, as a <see cref="HashAlgorithm"/>; the digest length
    /// comes from a <see cref="Blake2BConfig"/>. The captcha proof of work hashes its puzzle
    /// buffers with it.
    /// </summary>
    internal sealed class Blake2BAlgorithm : HashAlgorithm
    {
        private const int BlockSize = 128;

        private static readonly ulong[] IV =
        {
            0x6A09E667F3BCC908UL, 0xBB67AE8584CAA73BUL, 0x3C6EF372FE94F82BUL, 0xA54FF53A5F1D36F1UL,
            0x510E527FADE682D1UL, 0x9B05688C2B3E6C1FUL, 0x1F83D9ABFB41BD6BUL, 0x5BE0CD19137E2179UL
        };

        private static readonly byte[][] Sigma =
        {
            new byte[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 },
            new byte[] { 14, 10, 4, 8, 9, 15, 13, 6, 1, 12, 0, 2, 11, 7, 5, 3 },
            new byte[] { 11, 8, 12, 0, 5, 2, 15, 13, 10, 14, 3, 6, 7, 1, 9, 4 },
            new byte[] { 7, 9, 3, 1, 13, 12, 11, 14, 2, 6, 5, 10, 4, 0, 15, 8 },
            new byte[] { 9, 0, 5, 7, 2, 4, 10, 15, 14, 1, 11, 12, 6, 8, 3, 13 },
            new byte[] { 2, 12, 6, 10, 0, 11, 8, 3, 4, 13, 7, 5, 15, 14, 1, 9 },
            new byte[] { 12, 5, 1, 15, 14, 13, 4, 10, 0, 7, 6, 3, 9, 2, 8, 11 },
            new byte[] { 13, 11, 7, 14, 12, 1, 3, 9, 5, 0, 15, 4, 8, 6, 2, 10 },
            new byte[] { 6, 15, 14, 9, 11, 3, 0, 8, 12, 2, 13, 7, 1, 4, 10, 5 },
            new byte[] { 10, 2, 8, 4, 7, 6, 1, 5, 15, 11, 9, 14, 3, 12, 13, 0 },
        };

        /// <summary>
        /// Digest length in bytes, taken from the config, which keeps it between 1 and 64.
        /// </summary>
        private readonly int outputSize;
        /// <summary>
        /// Chaining state that carries from block to block; v is the working vector of one
        /// compression and m holds its sixteen message words.
        /// </summary>
        private readonly ulong[] h = new ulong[8];
        private readonly ulong[] v = new ulong[16];
        private readonly ulong[] m = new ulong[16];
        private readonly byte[] buffer = new byte[BlockSize];
        /// <summary>
        /// Bytes held in buffer and not yet compressed, from 0 to 128; the two counters form one
        /// 128-bit count of input bytes.
        /// </summary>
        private int bufferLength;
        private ulong counterLow;
        private ulong counterHigh;

        public Blake2BAlgorithm(Blake2BConfig config)
        {
            if (config == null)
            {
                throw new ArgumentNullException(nameof(config));
            }
            outputSize = config.OutputSizeInBytes;
            // HashAlgorithm reports the size in bits, so a 32-byte digest gives 256.
            HashSizeValue = outputSize * 8;
            Initialize();
        }

        public override void Initialize()
        {
            Array.Copy(IV, h, 8);
            // Parameter block word 0: digest length, no key, fanout 1, depth 1.
            h[0] ^= 0x01010000UL | (uint)outputSize;
            Array.Clear(buffer, 0, BlockSize);
            bufferLength = 0;
            counterLow = 0;
            counterHigh = 0;
        }

        protected override void HashCore(byte[] array, int ibStart, int cbSize)
        {
            while (cbSize > 0)
            {
                // A full buffer is compressed only when more input follows, since the last block
                // must be compressed as the final one.
                if (bufferLength == BlockSize)
                {
                    IncrementCounter(BlockSize);
                    Compress(false);
                    bufferLength = 0;
                }
                // With 100 bytes buffered and 50 given, 28 are copied to fill the block; the next
                // pass compresses it and copies the other 22.
                int count = Math.Min(cbSize, BlockSize - bufferLength);
                Buffer.BlockCopy(array, ibStart, buffer, bufferLength, count);
                bufferLength += count;
                ibStart += count;
                cbSize -= count;
            }
        }

        protected override byte[] HashFinal()
        {
            // Only the real bytes of the last block are counted: for 200 input bytes, HashCore
            // counted 128 and this adds 72. Empty input leaves the count at 0 and compresses one
            // zero block.
            IncrementCounter(bufferLength);
            // Bytes left over from an earlier block would otherwise enter the final compression.
            Array.Clear(buffer, bufferLength, BlockSize - bufferLength);
            Compress(true);

            byte[] result = new byte[outputSize];
            for (int i = 0; i < outputSize; i++)
            {
                // Byte i is byte i % 8 of word i / 8, lowest byte first: i = 9 takes bits 8 to 15
                // of h[1].
                result[i] = (byte)(h[i / 8] >> (8 * (i % 8)));
            }
            return result;
        }

        private void IncrementCounter(int count)
        {
            counterLow += (ulong)count;
            // A sum that wrapped around is smaller than the count just added, which marks the
            // carry into the high word.
            if (counterLow < (ulong)count)
            {
                counterHigh++;
            }
        }

        private void Compress(bool isLastBlock)
        {
            for (int i = 0; i < 16; i++)
            {
                // Message words are little-endian whatever the byte order of the machine.
                m[i] = BitConverter.IsLittleEndian
                    ? BitConverter.ToUInt64(buffer, i * 8)
                    : ReadUInt64LittleEndian(buffer, i * 8);
            }
            Array.Copy(h, 0, v, 0, 8);
            Array.Copy(IV, 0, v, 8, 8);
            // The byte count and, on the last block, the inverted v[14] make equal blocks at other
            // positions compress differently.
            v[12] ^= counterLow;
            v[13] ^= counterHigh;
            if (isLastBlock)
            {
                v[14] = ~v[14];
            }

            for (int round = 0; round < 12; round++)
            {
                // There are twelve rounds but ten permutation rows, so rounds 10 and 11 reuse rows
                // 0 and 1.
                byte[] s = Sigma[round % 10];
                // The first four calls mix the columns of the 4x4 state and the last four its
                // diagonals.
                G(0, 4, 8, 12, m[s[0]], m[s[1]]);
                G(1, 5, 9, 13, m[s[2]], m[s[3]]);
                G(2, 6, 10, 14, m[s[4]], m[s[5]]);
                G(3, 7, 11, 15, m[s[6]], m[s[7]]);
                G(0, 5, 10, 15, m[s[8]], m[s[9]]);
                G(1, 6, 11, 12, m[s[10]], m[s[11]]);
                G(2, 7, 8, 13, m[s[12]], m[s[13]]);
                G(3, 4, 9, 14, m[s[14]], m[s[15]]);
            }

            for (int i = 0; i < 8; i++)
            {
                // Both halves of the working vector are folded back into the chaining state.
                h[i] ^= v[i] ^ v[i + 8];
            }
        }

        private void G(int a, int b, int c, int d, ulong x, ulong y)
        {
            v[a] = v[a] + v[b] + x;
            v[d] = RotateRight(v[d] ^ v[a], 32);
            v[c] = v[c] + v[d];
            v[b] = RotateRight(v[b] ^ v[c], 24);
            v[a] = v[a] + v[b] + y;
            v[d] = RotateRight(v[d] ^ v[a], 16);
            v[c] = v[c] + v[d];
            v[b] = RotateRight(v[b] ^ v[c], 63);
        }

        private static ulong RotateRight(ulong value, int bits)
        {
            // Called only with shifts of 16, 24, 32 or 63, so neither shift is 0 or 64.
            return (value >> bits) | (value << (64 - bits));
        }

        private static ulong ReadUInt64LittleEndian(byte[] data, int offset)
        {
            ulong result = 0;
            for (int i = 7; i >= 0; i--)
            {
                // Reads from the highest byte down, so data[offset] ends up in the lowest bits.
                result = (result << 8) | data[offset + i];
            }
            return result;
        }
    }
}
