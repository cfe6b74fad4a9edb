/*
 * Holds a string that is either plain text, when no public key hash is set, or still encrypted,
 * tagged with the hash of the key used. Its JSON converter writes and reads the two states in
 * different shapes, and GetDecryptedValue refuses the encrypted state.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Utils
{
    [JsonConverter(typeof(EncryptedStringJsonConverter))]
    public class EncryptedString
    {
        private string value;
        private int? publicKeyHash;

        public EncryptedString(string value)
        {
            this.value = value;
        }

        public EncryptedString(string value, int publicKeyHash)
        {
            this.value = value;
            this.publicKeyHash = publicKeyHash;
        }

        public string Value => this.value;

        public int? PublicKeyHash => this.publicKeyHash;

        /// <summary>
        /// The state is decided by the hash alone: a hash of 0 still counts as encrypted.
        /// </summary>
        public bool isDecrypted => this.publicKeyHash == null;

        public string GetDecryptedValue()
        {
            if (this.publicKeyHash != null)
            {
                // Encrypted values must be decrypted through the converter's callback or elsewhere
                // before this is called.
                throw new InvalidOperationException();
            }

            return this.value;
        }
    }
}
