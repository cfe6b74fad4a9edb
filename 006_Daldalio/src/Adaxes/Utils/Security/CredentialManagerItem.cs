/*
 * Wraps a NetworkCredential together with the GUID that the replicable storage returned for its
 * stored value, and converts credentials to and from the byte layout stored there.
 * CredentialToByteArray writes a one-byte marker followed by three length-prefixed UTF-8 strings
 * (user, domain, password), and the constructor that takes storage data parses that layout back
 * through CredentialFromByteArray. A null credential is written as a lone Empty marker and reads
 * back as null.
 */
using System;
using System.Net;
using System.Text;

namespace Daldalio.Adaxes.Utils.Security
{
    /// <summary>
    /// Represents the credential item for caching.
    /// </summary>
    internal class CredentialManagerItem
    {
        private readonly NetworkCredential credential;
        private readonly Guid credentialId;

        /// <summary>
        /// Builds the item from a stored entry: decodes the blob into a credential and keeps the
        /// entry's ValueId. CredentialManager later compares that ValueId to detect changes.
        /// </summary>
        internal CredentialManagerItem(ReplicableSecureStorageData data)
        {
            this.credential = CredentialFromByteArray(data.Value);
            this.credentialId = data.ValueId;
        }

        internal CredentialManagerItem(NetworkCredential credential, Guid credentialId)
        {
            this.credential = credential;
            this.credentialId = credentialId;
        }

        internal NetworkCredential Credential => this.credential;

        internal Guid CredentialId => this.credentialId;

        /// <summary>
        /// Converts the NetworkCredential to the byte array.
        /// </summary>
        /// <param name="credential"> The credential instance. </param>
        /// <returns> Byte array that represents the specified credential. </returns>
        public static byte[] CredentialToByteArray(NetworkCredential credential)
        {
            // A null credential becomes the one-byte blob that CredentialFromByteArray turns back
            // into null.
            if (credential == null)
            {
                return new[] { (byte)BlobMetadata.Empty };
            }

            // UTF-8 keeps every character, and reads blobs stored in ASCII the same.
            var userBytes = string.IsNullOrEmpty(credential.UserName) ? Array.Empty<byte>() : Encoding.UTF8.GetBytes(credential.UserName);
            var domainBytes = string.IsNullOrEmpty(credential.Domain) ? Array.Empty<byte>() : Encoding.UTF8.GetBytes(credential.Domain);
            var passwordBytes = string.IsNullOrEmpty(credential.Password) ? Array.Empty<byte>() : Encoding.UTF8.GetBytes(credential.Password);

            // For user "bob", an empty domain and password "pw", this gives 1 + 12 + 3 + 0 + 2 =
            // 18 bytes.
            var resultLength =
                // 1 byte for version
                1 +
                // 12 bytes (3 * 4) for uint which holds the length of each string
                12 +
                // Actual lengths of strings
                userBytes.Length +
                domainBytes.Length +
                passwordBytes.Length;

            var result = new byte[resultLength];

            var startingPos = 0;
            // Resulting layout for that example: byte 0 is the marker, bytes 1-4 hold 3, bytes 5-7
            // hold "bob", bytes 8-11 hold 0, bytes 12-15 hold 2, and bytes 16-17 hold "pw".
            result[startingPos++] = (byte)BlobMetadata.Version1;
            // BitConverter writes the Int32 length in the machine's byte order, and the reader
            // uses BitConverter.ToInt32 with the same order.
            Array.Copy(BitConverter.GetBytes(userBytes.Length), 0, result, startingPos, 4);
            startingPos += 4;

            if (userBytes.Length != 0)
            {
                Array.Copy(userBytes, 0, result, startingPos, userBytes.Length);
                startingPos += userBytes.Length;
            }

            Array.Copy(BitConverter.GetBytes(domainBytes.Length), 0, result, startingPos, 4);
            startingPos += 4;

            if (domainBytes.Length != 0)
            {
                Array.Copy(domainBytes, 0, result, startingPos, domainBytes.Length);
                startingPos += domainBytes.Length;
            }

            Array.Copy(BitConverter.GetBytes(passwordBytes.Length), 0, result, startingPos, 4);
            startingPos += 4;

            // The password is the last field, so the write position is not advanced after it.
            if (passwordBytes.Length != 0)
            {
                Array.Copy(passwordBytes, 0, result, startingPos, passwordBytes.Length);
            }

            return result;
        }

        /// <summary>
        /// Converts the byte array to the NetworkCredential.
        /// </summary>
        /// <param name="blob"> The byte array instance. </param>
        /// <returns> <see cref="NetworkCredential"/> that represents the specified byte array. </returns>
        private static NetworkCredential CredentialFromByteArray(byte[] blob)
        {
            if (blob == null)
            {
                return null;
            }

            var position = 0;
            // The first byte selects the format. Only Empty and Version1 are accepted, and any
            // other value raises FormatException.
            var metadata = blob[position++];
            
            if (metadata == (byte)BlobMetadata.Empty)
            {
                return null;
            }

            if (metadata != (byte)BlobMetadata.Version1)
            {
                throw new FormatException();
            }

            var credential = new NetworkCredential();

            // Fields are read in the same order they were written, and each 4-byte length moves
            // the position past itself. A length of zero or less skips the string and leaves that
            // property at its NetworkCredential default.
            var userLength = BitConverter.ToInt32(blob, position);
            position += 4;
            if (userLength > 0)
            {
                credential.UserName = Encoding.UTF8.GetString(blob, position, userLength);
                position += userLength;
            }

            var domainLength = BitConverter.ToInt32(blob, position);
            position += 4;
            if (domainLength > 0)
            {
                credential.Domain = Encoding.UTF8.GetString(blob, position, domainLength);
                position += domainLength;
            }

            var passwordLength = BitConverter.ToInt32(blob, position);
            position += 4;
            if (passwordLength > 0)
            {
                credential.Password = Encoding.UTF8.GetString(blob, position, passwordLength);
            }

            return credential;
        }

        /// <summary>
        /// The marker values are persisted in stored blobs, so changing them would change how
        /// existing data is read.
        /// </summary>
        private enum BlobMetadata : byte
        {
            Empty = 0x00,
            Version1 = 0x01
        }
    }
}
