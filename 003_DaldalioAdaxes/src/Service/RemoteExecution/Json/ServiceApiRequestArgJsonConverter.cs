/*
 * Writes each method argument as an object with exactly two properties: "t" holds the argument's
 * declared type and "v" holds its value serialized as that type. Read expects that shape in strict
 * order and throws JsonException on anything else. The type must come first because Read needs it
 * to deserialize the value. For a string argument "abc" the output is
 * {"t":["System.String"],"v":"abc"}, with the type array produced by TypeJsonConverter in the
 * serializer's options.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Service.RemoteExecution.Json
{
    /// <summary>
    /// Implements a <see cref="JsonConverter"/> that converts an argument of the service method in accordance with json.
    /// </summary>
    public class ServiceApiRequestArgJsonConverter : JsonConverter<ServiceApiRequestArg>
    {
        private const string nameType = "t";
        private const string nameValue = "v";

        /// <inheritdoc/>
        public override ServiceApiRequestArg Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // StartObject
            if (reader.TokenType != JsonTokenType.StartObject)
            {
                throw new JsonException();
            }

            // PropertyName(TypeType)
            reader.Read();
            if (reader.TokenType != JsonTokenType.PropertyName)
            {
                throw new JsonException();
            }

            if (reader.GetString() != nameType)
            {
                throw new JsonException();
            }

            // Type value
            reader.Read();
            // Deserialized through the options, so the TypeJsonConverter registered there resolves
            // the type.
            Type valueType = JsonSerializer.Deserialize<Type>(ref reader, options);

            // PropertyName(ValueType)
            reader.Read();
            if (reader.TokenType != JsonTokenType.PropertyName)
            {
                throw new JsonException();
            }

            // This local shadows the constant of the same name, which is why the check below
            // qualifies the constant with the class name.
            string nameValue = reader.GetString();
            reader.Read();

            if (nameValue != ServiceApiRequestArgJsonConverter.nameValue)
            {
                throw new JsonException();
            }

            // Value value
            object? value = JsonSerializer.Deserialize(ref reader, valueType, options);
            // Steps onto the EndObject token, since a converter has to finish on the last token of
            // its value. This step assumes no property follows "v".
            reader.Read(); // EndObject
            return new ServiceApiRequestArg(valueType, value);
        }

        /// <inheritdoc/>
        public override void Write(Utf8JsonWriter writer, ServiceApiRequestArg value, JsonSerializerOptions options)
        {
            writer.WriteStartObject();

            writer.WritePropertyName(nameType);
            JsonSerializer.Serialize(writer, value.ArgType, typeof(Type), options);

            writer.WritePropertyName(nameValue);
            // Serializing by ArgType rather than the runtime type matches the type Read will use
            // to deserialize the value.
            JsonSerializer.Serialize(writer, value.Value, value.ArgType, options);

            writer.WriteEndObject();
        }
    }
}
