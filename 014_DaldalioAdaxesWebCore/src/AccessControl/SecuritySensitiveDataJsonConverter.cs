using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Daldalio.Adaxes.Web.Core.AccessControl
{
    /// <summary>
    /// Reads <see cref="SecuritySensitiveData"/> for Newtonsoft.Json the way
    /// <see cref="SecuritySensitiveDataConverter"/> does for System.Text.Json: a bare string is plain
    /// text, an object carries the value and the hash of the public key it was encrypted with.
    /// </summary>
    public class SecuritySensitiveDataJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => objectType == typeof(SecuritySensitiveData);

        public override bool CanWrite => false;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            if (reader.TokenType == JsonToken.String)
            {
                return new SecuritySensitiveData((string)reader.Value, null);
            }

            JObject obj = JObject.Load(reader);
            return new SecuritySensitiveData(
                obj.GetValue("Value", StringComparison.OrdinalIgnoreCase)?.Value<string>(),
                obj.GetValue("PublicKeyHash", StringComparison.OrdinalIgnoreCase)?.Value<int?>());
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
