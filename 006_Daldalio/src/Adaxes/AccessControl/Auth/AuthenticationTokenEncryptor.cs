/*
 * Turns an authentication token into a Base64 string and back again. Encrypt serializes the token
 * to JSON, encrypts it with the current key from the key storage, and puts an 18-byte header in
 * front: a format version byte, the key's 16-byte service GUID and a key version byte. Decrypt
 * reads that header in the same order, asks the storage for the matching key and undoes the steps.
 * Each malformed input it detects (bad Base64, a short header, a wrong version, an empty payload,
 * failed decryption or bad JSON) ends as InvalidAuthenticationTokenException.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils.Json;
using System.Text.Json;

namespace Daldalio.Adaxes.AccessControl.Auth
{
    internal class AuthenticationTokenEncryptor : IAuthenticationTokenEncryptor
    {
        /// <summary>
        /// The parameterless constructor uses the shared key storage instance; the other
        /// constructor lets a caller pass in its own storage.
        /// </summary>
        public AuthenticationTokenEncryptor() : this(AuthenticationTokenEncryptKeyStorage.Instance)
        {
        }

        public AuthenticationTokenEncryptor(IAuthenticationTokenEncryptKeyStorage keyStorage)
        {
            this.keyStorage = keyStorage;
        }

        public string Encrypt(AuthenticationToken token)
        {
            string serializedToken = SerializeToJson(token);
            AuthenticationTokenEncryptKey key = this.keyStorage.GetKeyToEncrypt();
            byte[] payload = EncryptToken(serializedToken, key);

            // The length is the 18 header bytes plus the ciphertext, so a 32-byte payload gives a
            // 50-byte array with the payload starting at offset 18.
            byte[] binaryData = new byte[tokenVersionLength + serviceIdLength + keyVersionLength + payload.Length];
            int pos = 0;

            binaryData[pos] = currentTokenVersion;
            pos += tokenVersionLength;

            // Guid.ToByteArray gives 16 bytes, and Decrypt rebuilds them with new Guid(byte[]), so
            // the service GUID comes back unchanged.
            key.ServiceId.ToByteArray().CopyTo(binaryData, pos);
            pos += serviceIdLength;

            binaryData[pos] = key.Version;
            pos += keyVersionLength;

            payload.CopyTo(binaryData, pos);

            return Convert.ToBase64String(binaryData);
        }

        public AuthenticationToken Decrypt(string encryptedData)
        {
            byte[] binaryData;
            try
            {
                binaryData = Convert.FromBase64String(encryptedData);
            }
            catch (FormatException)
            {
                throw new InvalidAuthenticationTokenException();
            }

            int pos = 0;

            // Each field is bounds-checked before it is read, so a 10-byte input fails at the
            // service GUID (10 < 1 + 16) instead of with an index error.
            EnsureNotEndOfArray(binaryData, pos, tokenVersionLength);
            if (binaryData[pos] != currentTokenVersion)
            {
                throw new InvalidAuthenticationTokenException();
            }

            pos += tokenVersionLength;

            EnsureNotEndOfArray(binaryData, pos, serviceIdLength);
            byte[] serviceIdBuffer = new byte[serviceIdLength];
            Array.Copy(binaryData, pos, serviceIdBuffer, 0, serviceIdLength);
            Guid serviceId = new Guid(serviceIdBuffer);
            pos += serviceIdLength;

            EnsureNotEndOfArray(binaryData, pos, keyVersionLength);
            byte keyVersion = binaryData[pos];
            pos += keyVersionLength;

            var payloadLength = binaryData.Length - pos;
            // Input holding only the 18 header bytes has no ciphertext and is rejected here.
            if (payloadLength <= 0)
            {
                throw new InvalidAuthenticationTokenException();
            }

            byte[] payload = new byte[payloadLength];
            Array.Copy(binaryData, pos, payload, 0, payloadLength);

            // The key is found by the service GUID and key version written at encryption time, not
            // by taking the current encryption key; when no key matches, the error carries its own
            // message.
            AuthenticationTokenEncryptKey key = this.keyStorage.GetKeyToDecrypt(serviceId, keyVersion);
            if (key == null)
            {
                throw new InvalidAuthenticationTokenException(
                    AccessControlStrings.ErrorNotKeyDecryptAuthToken);
            }

            return DeserializeFromJson(DecryptToken(payload, key));
        }

        private static string SerializeToJson(AuthenticationToken token)
        {
            return JsonSerializationHelper.Serialize(token);
        }

        private static AuthenticationToken DeserializeFromJson(string json)
        {
            try
            {
                return JsonSerializationHelper.Deserialize<AuthenticationToken>(json);
            }
            catch (JsonException)
            {
                throw new InvalidAuthenticationTokenException();
            }
        }

        private static byte[] EncryptToken(string tokenSerialized, AuthenticationTokenEncryptKey key)
        {
            using (var aesAlg = key.CreateAes())
            {
                using (var encryptor = aesAlg.CreateEncryptor())
                using (var ms = new MemoryStream())
                {
                    using (var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                    {
                        using (var streamWriter = new StreamWriter(cs))
                        {
                            streamWriter.Write(tokenSerialized);
                            streamWriter.Flush();
                        }

                        // The bytes are read only after the writer is disposed. Disposing it
                        // closes the CryptoStream, which writes the final padded block into the
                        // MemoryStream, and MemoryStream.ToArray still works on a closed stream.
                        return ms.ToArray();
                    }
                }
            }
        }

        private static string DecryptToken(byte[] payload, AuthenticationTokenEncryptKey key)
        {
            using (var aesAlg = key.CreateAes())
            {
                using (var encryptor = aesAlg.CreateDecryptor())
                using (var ms = new MemoryStream(payload))
                {
                    try
                    {
                        using (var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Read))
                        using (var streamReader = new StreamReader(cs))
                        {
                            return streamReader.ReadToEnd();
                        }
                    }
                    catch (CryptographicException)
                    {
                        // A wrong key or corrupted ciphertext usually shows up here as a padding
                        // error and is reported as an invalid token.
                        throw new InvalidAuthenticationTokenException();
                    }
                }
            }
        }

        private static void EnsureNotEndOfArray(byte[] data, int position, int length)
        {
            if (data.Length < position + length)
            {
                throw new InvalidAuthenticationTokenException();
            }
        }

        private const int tokenVersionLength = 1;
        private const int serviceIdLength = 16;
        private const int keyVersionLength = 1;

        /// <summary>
        /// Decrypt accepts only this value in the first byte.
        /// </summary>
        private const byte currentTokenVersion = 1;

        private readonly IAuthenticationTokenEncryptKeyStorage keyStorage;
    }
}
