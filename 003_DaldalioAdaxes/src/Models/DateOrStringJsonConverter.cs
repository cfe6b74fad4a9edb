/*
 * JSON converter for object-typed values that hold either a DateTime or a string: reading takes
 * only string tokens and returns a DateTime when the text parses as one, else the raw string.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models;

public class DateOrStringJsonConverter : JsonConverter<object>
{
    public override object Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType != JsonTokenType.String)
        {
            throw new JsonException();
        }

        if (reader.TryGetDateTime(out var value))
        {
            return value;
        }

        return reader.GetString();
    }

    public override void Write(Utf8JsonWriter writer, object value, JsonSerializerOptions options)
    {
        if (value is DateTime dt)
        {
            writer.WriteStringValue(dt);
        }
        else
        {
            // Anything that is not a DateTime is cast to string, so a value of any other type
            // throws InvalidCastException here.
            writer.WriteStringValue((string)value);
        }
    }
}
