/*
 * Holds one AES key and IV for token encryption, tagged with the owning service id, a one-byte
 * version, the time encryption with it stops and the time it may be discarded. GenerateNew makes
 * fresh material, ToByteArray and ReadFromByteArray move it to and from a fixed binary layout, and
 * CreateAes turns it into a usable cipher. Both time checks compare against local DateTime.Now.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Daldalio.Adaxes.AccessControl.Auth
{
    internal class AuthenticationTokenEncryptKey
    {
        private const int serviceIdByteLength = 16;
        private const int versionLength = 1;

        public AuthenticationTokenEncryptKey(byte[] iv, byte[] key, Guid serviceId, byte version,
            DateTime expiresAt, DateTime canBeDeletedAt)
        {
            this.iv = iv;
            this.key = key;
            this.serviceId = serviceId;
            this.version = version;
            this.expiresAt = expiresAt;
            this.canBeDeletedAt = canBeDeletedAt;
        }

        public byte[] IV => iv;
        public byte[] Key => key;
        public Guid ServiceId => serviceId;
        public byte Version => version;
        public DateTime ExpiresAt => expiresAt;
        public DateTime CanBeDeletedAt => canBeDeletedAt;

        /// <summary>
        /// Takes the IV and key that a newly created Aes instance produced. The byte cast wraps, so
        /// a previous version of 255 gives 0.
        /// </summary>
        public static AuthenticationTokenEncryptKey GenerateNew(Guid serviceId, byte prevVersion,
            DateTime expiresAt, DateTime canBeDeletedAt)
        {
            byte[] iv;
            byte[] key;

            using (var aes = Aes.Create())
            {
                iv = aes.IV;
                key = aes.Key;
            }

            byte version = (byte)(prevVersion + 1);

            return new AuthenticationTokenEncryptKey(iv, key, serviceId, version, expiresAt, canBeDeletedAt);
        }

        /// <summary>
        /// Reads the layout written by ToByteArray: IV length, IV, key length, key, 16 GUID bytes,
        /// one version byte, then two FILETIME values. Any failure yields null rather than an
        /// exception. This includes truncated data, a negative length, or a time outside DateTime's
        /// range.
        /// </summary>
        public static AuthenticationTokenEncryptKey ReadFromByteArray(byte[] binaryData)
        {
            byte[] iv;
            byte[] key;
            Guid serviceId;
            byte version;
            DateTime expiresAt;
            DateTime canBeDeletedAt;

            using (var stream = new MemoryStream(binaryData))
            using (var reader = new BinaryReader(stream))
            {
                try
                {
                    var ivLength = reader.ReadInt32();
                    iv = reader.ReadBytes(ivLength);

                    var keyLength = reader.ReadInt32();
                    key = reader.ReadBytes(keyLength);

                    // On truncated input ReadBytes returns fewer than 16 bytes. The Guid
                    // constructor then throws, and the general catch below turns that into null.
                    var serviceIdBytes = reader.ReadBytes(serviceIdByteLength);
                    serviceId = new Guid(serviceIdBytes);

                    version = reader.ReadByte();

                    long expiresAtBits = reader.ReadInt64();
                    try
                    {
                        // FromFileTime gives local time, matching ToFileTime's local-to-UTC
                        // conversion on write.
                        expiresAt = DateTime.FromFileTime(expiresAtBits);
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        return null;
                    }

                    long canBeDeletedAtBits = reader.ReadInt64();
                    try
                    {
                        canBeDeletedAt = DateTime.FromFileTime(canBeDeletedAtBits);
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        return null;
                    }
                }
                catch (EndOfStreamException)
                {
                    return null;
                }
                catch (Exception)
                {
                    return null;
                }
            }

            return new AuthenticationTokenEncryptKey(iv, key, serviceId, version, expiresAt, canBeDeletedAt);
        }

        /// <summary>
        /// Each call creates a new Aes instance that the caller owns and must dispose.
        /// </summary>
        public Aes CreateAes()
        {
            var aes = Aes.Create();
            aes.IV = this.iv;
            aes.Key = this.key;
            return aes;
        }

        public bool IsExpired()
        {
            return expiresAt <= DateTime.Now;
        }

        public bool CanBeDeleted()
        {
            return canBeDeletedAt <= DateTime.Now;
        }

        public byte[] ToByteArray()
        {
            // Capacity is the exact output size. For example, a 16-byte IV and 32-byte key give
            // 4+16+4+32+16+1+8+8 = 89 bytes.
            using (var stream = new MemoryStream(4 + iv.Length + 4 + key.Length + serviceIdByteLength + versionLength + 8 + 8))
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(iv.Length);
                writer.Write(iv);

                writer.Write(key.Length);
                writer.Write(key);

                writer.Write(serviceId.ToByteArray());

                writer.Write(version);

                writer.Write(expiresAt.ToFileTime());
                writer.Write(canBeDeletedAt.ToFileTime());

                writer.Flush();

                return stream.ToArray();
            }
        }

        private readonly byte[] iv;
        private readonly byte[] key;
        private Guid serviceId;
        private readonly byte version;
        private DateTime expiresAt;
        private DateTime canBeDeletedAt;
    }
}
