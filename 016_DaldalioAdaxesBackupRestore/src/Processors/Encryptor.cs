/*
 * Encrypts and decrypts byte arrays with Rijndael, using a key and IV fixed in code so that
 * DecryptData reverses EncryptData across runs. Each call builds a fresh algorithm instance
 * through CreateEncryptionAlgorithm and disposes it when the call ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

namespace Daldalio.Adaxes.BackupRestore.Processors
{
    /// <summary>
    /// Provides methods for encryption and decryption secured data.
    /// </summary>
    internal static class Encryptor
    {
        public static byte[] EncryptData(byte[] password)
        {
            if (password == null)
            {
                throw new ArgumentNullException("password");
            }

            using (var algorithm = CreateEncryptionAlgorithm())
            {
                using (var stream = new MemoryStream())
                {
                    using (var cryptoStream = new CryptoStream(stream, 
                        algorithm.CreateEncryptor(), 
                        System.Security.Cryptography.CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(password, 0, password.Length);
                    }

                    // ToArray runs only after the CryptoStream has been disposed, because disposal
                    // writes the final padded block. Under the default 16-byte block with PKCS7
                    // padding, a 5-byte input becomes 16 bytes.
                    return stream.ToArray();
                }
            }
        }

        public static byte[] DecryptData(byte[] encryptedData)
        {
            if (encryptedData == null)
            {
                throw new ArgumentNullException("encryptedData");
            }

            using (var stream = new MemoryStream(encryptedData))
            {
                using (var algorithm = CreateEncryptionAlgorithm())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(stream, 
                        algorithm.CreateDecryptor(), 
                        System.Security.Cryptography.CryptoStreamMode.Read))
                    {
                        List<byte> data = new List<byte>();
                        using (BinaryReader reader = new BinaryReader(cryptoStream))
                        {
                            while (true)
                            {
                                // ReadBytes returns fewer than 20 bytes near the end and an empty
                                // array once the decrypted stream is exhausted, which ends the
                                // loop. A 25-byte plaintext is read as 20, then 5, then 0 bytes.
                                byte[] bufferArray = reader.ReadBytes(20);
                                if (bufferArray.Length == 0)
                                {
                                    break;
                                }
                                data.AddRange(bufferArray);
                            }

                            return data.ToArray();                            
                        }
                    }
                }
            }
        }

        private static Rijndael CreateEncryptionAlgorithm()
        {
            Rijndael algorithm = new RijndaelManaged();
            try
            {
                // Guid.ToByteArray yields 16 bytes, so the IV matches the 128-bit block and the
                // key is 128 bits.
                algorithm.IV = new Guid("00000000-0000-0000-0000-000000000001").ToByteArray();
                algorithm.Key = new Guid("00000000-0000-0000-0000-000000000002").ToByteArray();
                return algorithm;
            }
            catch (Exception)
            {
                // Disposes the instance if setting the IV or Key throws, since the caller never
                // receives it.
                algorithm.Dispose();
                throw;
            }
        }

    }
}
