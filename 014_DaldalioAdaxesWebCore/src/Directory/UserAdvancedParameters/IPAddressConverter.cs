/*
 * Json.NET converter that writes an IPAddress as its string form and reads one back from any
 * token's text. It applies only to the exact IPAddress type.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;

namespace Daldalio.Adaxes.Web.Core.Directory.UserAdvancedParameters
{
    public class IPAddressConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            if (objectType == typeof(IPAddress))
            {
                return true;
            }

            return false;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Text that IPAddress.Parse cannot read makes deserialization throw instead of
            // yielding null.
            return IPAddress.Parse(JToken.Load(reader).ToString());
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // Serialized as a plain JSON string.
            JToken.FromObject(value.ToString()).WriteTo(writer);
        }
    }
}
