using System.Text.Json.Serialization;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Json;

namespace Daldalio.Adaxes.Web.Core.AccessControl
{
    /// <summary>
    /// Extension methods for <see cref="ICryptoManager"/>.
    /// </summary>
    public static class CryptoManagerExtensions
    {
        /// <summary>
        /// Decrypts the specified JSON.
        /// </summary>
        /// <param name="instance">The crypto manager instance.</param>
        /// <param name="json">The encrypted data as JSON string.</param>
        /// <param name="result">The decrypted string.</param>
        /// <returns>
        /// <c>True</c> if data was decrypted, <c>false</c> otherwise.
        /// This method returns <c>false</c> if the specified string
        /// does not contain encrypted data.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="instance"/> or <paramref name="json"/> is <c>null</c>.
        /// </exception>
        public static bool TryDecryptFromJson(this ICryptoManager instance, string json, out string result)
        {
            ExceptionHelper.ThrowIfNull(instance, nameof(instance)); 
            ExceptionHelper.ThrowIfNullOrEmpty(json, nameof(json));

            // A string that is not valid encrypted-data JSON returns false instead of throwing, so
            // plain values pass through.
            if (!JsonSerializationHelper.TryDeserialize(json, out SecuritySensitiveData? securityData))
            {
                result = null;
                return false;
            }

            // Decrypt is called before reading Value, which holds the decrypted text afterwards.
            securityData.Decrypt(instance);

            result = securityData.Value;
            return true;
        }
    }
}
