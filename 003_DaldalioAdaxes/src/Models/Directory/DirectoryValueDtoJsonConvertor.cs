/*
 * Reads and writes DirectoryValueDto as a JSON object with a numeric type and a value property.
 * The base converter has already found the type before this Read runs. This class only picks out
 * the value and decodes it through the base's ReadValue for that type. When writing, it adds the
 * value property after the base has written the type.
 */
using System.Text.Json;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Models.Directory;

public class DirectoryValueDtoJsonConvertor : DirectoryValueJsonConverterBase<DirectoryValueDto>
{
    private const string propertyNameType = "type";
    private const string propertyNameValue = "value";


    protected override string TypePropertyName => propertyNameType;


    protected override DirectoryValueType ExtractValueType(DirectoryValueDto value)
    {
        ExceptionHelper.ThrowIfNull(value, propertyNameValue);
        return value.Type;
    }


    protected override DirectoryValueDto Read(ref Utf8JsonReader reader, Type typeToConvert,
        DirectoryValueType valueType, JsonSerializerOptions options)
    {
        if (reader.TokenType != JsonTokenType.StartObject)
        {
            throw new JsonException();
        }

        // Stays null when the object has no value property, so an object holding only the type
        // yields a DTO with a null Value.
        object value = null;
        while (reader.Read())
        {
            if (reader.TokenType == JsonTokenType.EndObject)
            {
                break;
            }

            var comparer = StringComparer.OrdinalIgnoreCase;

            if (reader.TokenType == JsonTokenType.PropertyName)
            {
                var propertyName = reader.GetString();
                // Moves onto the property's value token, which ReadValue decodes or TrySkip steps
                // over; the type property, already consumed by the base, is skipped here.
                reader.Read();

                if (comparer.Equals(propertyName, propertyNameValue))
                {
                    value = ReadValue(ref reader, valueType, options);
                }
                else
                {
                    reader.TrySkip();
                }
            }
        }

        return new DirectoryValueDto
        {
            Type = valueType,
            Value = value
        };
    }


    protected override void WriteProperties(Utf8JsonWriter writer, DirectoryValueDto value,
        JsonSerializerOptions options)
    {
        ExceptionHelper.ThrowIfNull(writer, nameof(writer));

        writer.WritePropertyName(propertyNameValue);
        if (value.Value != null)
        {
            // Serializes with the value's runtime type rather than object, so the concrete type's
            // converter is used.
            JsonSerializer.Serialize(writer, value.Value, value.Value.GetType(), options);
        }
        else
        {
            writer.WriteNullValue();
        }
    }
}
