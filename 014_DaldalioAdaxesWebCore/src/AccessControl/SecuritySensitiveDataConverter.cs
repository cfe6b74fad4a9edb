/*
 * Reads SecuritySensitiveData from JSON in three shapes. A null token yields null. A bare string
 * becomes data with no public key hash. An object is read through the private DTO into its Value
 * and PublicKeyHash. Writing throws NotSupportedException, so this converter is for input only.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Web.Core.AccessControl
{
    public class SecuritySensitiveDataConverter : JsonConverter<SecuritySensitiveData>
    {
        public override SecuritySensitiveData? Read(
            ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType == JsonTokenType.Null)
            {
                return null;
            }

            if (reader.TokenType == JsonTokenType.String)
            {
                return new SecuritySensitiveData(reader.GetString(), null);
            }

            // The null-conditional reads cover the DTO deserializing to null, and pass null for
            // both constructor arguments.
            var dtoInstance = JsonSerializer.Deserialize<SecuritySensitiveDataDto>(ref reader, options);
            return new SecuritySensitiveData(dtoInstance?.Value, dtoInstance?.PublicKeyHash);
        }

        public override void Write(
            Utf8JsonWriter writer, SecuritySensitiveData value, JsonSerializerOptions options)
        {
            throw new NotSupportedException();
        }

        private class SecuritySensitiveDataDto
        {
            public string? Value { get; set; }
            public int? PublicKeyHash { get; set; }
        };
    }
}
