/*
 * Reads a CommaSeparatedStringCollection from JSON null, a comma-separated string or a string
 * array, and writes it back as a plain JSON string array. String tokens go through the type
 * converter registered on the collection, so text from JSON and text from binding are split by the
 * same rules.
 */
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Web.Core.Directory
{
    public class CommaSeparatedStringCollectionJsonConverter : JsonConverter<CommaSeparatedStringCollection>
    {
        public override CommaSeparatedStringCollection Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType == JsonTokenType.Null)
            {
                return null;
            }

            if (reader.TokenType == JsonTokenType.String)
            {
                string str = reader.GetString();

                // TypeDescriptor finds the converter through the TypeConverter attribute on the
                // collection type.
                var converter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(CommaSeparatedStringCollection));
                if (converter != null && converter.CanConvertFrom(typeof(string)))
                {
                    return (CommaSeparatedStringCollection)converter.ConvertFrom(str);
                }

                throw new JsonException();
            }

            if (reader.TokenType == JsonTokenType.StartArray)
            {
                return new CommaSeparatedStringCollection(JsonSerializer.Deserialize<string[]>(ref reader, options));
            }

            // Numbers, booleans, objects and any other tokens are rejected.
            throw new JsonException();
        }

        public override void Write(Utf8JsonWriter writer, CommaSeparatedStringCollection value, JsonSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            // Writing always emits an array, so a value read from "a,b" is written back as
            // ["a","b"].
            JsonSerializer.Serialize(writer, value.ToArray(), options);
        }
    }
}
