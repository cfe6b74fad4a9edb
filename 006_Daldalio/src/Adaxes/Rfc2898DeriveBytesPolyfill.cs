// net48 only (net10.0 has Rfc2898DeriveBytes.Pbkdf2): the static one-shot PBKDF2 (RFC 8018) that
// SelfServiceClientKeyExchanger calls. The Rfc2898DeriveBytes constructors of net48 would not do:
// they refuse salts shorter than 8 bytes, and the salt here is a user name.
using System;
using System.Security.Cryptography;

namespace Daldalio.Adaxes
{
	internal static class Rfc2898DeriveBytesPolyfill
	{
		extension(Rfc2898DeriveBytes)
		{
			/// <summary>
			/// Derives <paramref name="outputLength"/> bytes from <paramref name="password"/> and
			/// <paramref name="salt"/> with PBKDF2 over HMAC of <paramref name="hashAlgorithm"/>.
			/// </summary>
			public static byte[] Pbkdf2(byte[] password, byte[] salt, int iterations, HashAlgorithmName hashAlgorithm, int outputLength)
			{
				using (HMAC hmac = HMAC.Create("HMAC" + hashAlgorithm.Name))
				{
					hmac.Key = password;
					byte[] result = new byte[outputLength];
					byte[] saltAndIndex = new byte[salt.Length + 4];
					Buffer.BlockCopy(salt, 0, saltAndIndex, 0, salt.Length);

					// Block i is U1 ^ U2 ^ ... ^ Uc, U1 = HMAC(salt || INT(i)), Uj = HMAC(Uj-1).
					for (int blockIndex = 1, offset = 0; offset < outputLength; blockIndex++)
					{
						saltAndIndex[salt.Length] = (byte)(blockIndex >> 24);
						saltAndIndex[salt.Length + 1] = (byte)(blockIndex >> 16);
						saltAndIndex[salt.Length + 2] = (byte)(blockIndex >> 8);
						saltAndIndex[salt.Length + 3] = (byte)blockIndex;

						byte[] u = hmac.ComputeHash(saltAndIndex);
						byte[] block = (byte[])u.Clone();
						for (int i = 1; i < iterations; i++)
						{
							u = hmac.ComputeHash(u);
							for (int j = 0; j < block.Length; j++)
							{
								block[j] ^= u[j];
							}
						}

						int count = Math.Min(block.Length, outputLength - offset);
						Buffer.BlockCopy(block, 0, result, offset, count);
						offset += count;
					}

					return result;
				}
			}
		}
	}
}
