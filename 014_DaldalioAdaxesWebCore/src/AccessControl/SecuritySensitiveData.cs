using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Web.Core.AccessControl
{
    /// <summary>
    /// A string value from the client that may be encrypted with the crypto manager's public key:
    /// a public key hash marks ciphertext, null marks plain text.
    /// </summary>
    [JsonConverter(typeof(SecuritySensitiveDataConverter))]
    public class SecuritySensitiveData
    {
        private string value;
        private int? publicKeyHash;

        public SecuritySensitiveData(string value, int? publicKeyHash)
        {
            this.value = value;
            this.publicKeyHash = publicKeyHash;
        }

        public string Value => this.value;

        /// <summary>
        /// Decrypts in place once; afterwards the value is plain text and further calls do nothing.
        /// </summary>
        public void Decrypt(ICryptoManager cryptoManager)
        {
            if (this.publicKeyHash == null)
            {
                return;
            }

            this.value = cryptoManager.Decrypt(this.value, this.publicKeyHash.Value);
            this.publicKeyHash = null;
        }
    }
}
