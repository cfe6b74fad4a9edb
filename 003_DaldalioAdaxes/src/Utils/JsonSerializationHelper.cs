using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Daldalio.Adaxes.Utils
{
    /// <summary>
    /// Json serialization support.
    /// </summary>
    internal static class JsonSerializationHelper
    {
        /// <summary>
        /// Serializes the object to string.
        /// </summary>
        /// <param name="obj">The object to serialize.</param>
        /// <returns>The serialized content.</returns>
        public static string Serialize(object obj)
        {
            // Null-valued properties are left out and names are camel-cased, so the output is not
            // what default Newtonsoft settings would give.
            JsonSerializerSettings jsSettings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            };

            return JsonConvert.SerializeObject(obj, jsSettings);
        }

        /// <summary>
        /// Tries to deserialize JSON to the specified .NET type.
        /// </summary>
        /// <typeparam name="T">The type of the object to deserialize.</typeparam>
        /// <param name="json">The Json to parse.</param>
        /// <param name="result">The deserialized object or default(T) when algorithm has failed</param>
        /// <returns>true if json deserialized successfully; otherwise, false.</returns>
        public static bool TryDeserializeObject<T>(string json, out T result)
        {
            // A null or empty input returns false instead of throwing. Note that the text "null"
            // still parses and returns true with a default result.
            if (string.IsNullOrEmpty(json))
            {
                result = default(T);
                return false;
            }

            // Any parse or conversion failure is reported as false. The exception detail is
            // dropped.
            try
            {
                // This uses default settings, not the camel-case resolver above. It still reads
                // the camel-cased output because Newtonsoft matches property names
                // case-insensitively.
                result = JsonConvert.DeserializeObject<T>(json);
                return true;
            }
            catch (System.Exception)
            {
                result = default(T);
                return false;
            }
        }
    }
}
