/*
 * Maps TimestampDto to JSON: the unspecified and never kinds as fixed strings, dates through the
 * serializer, and JSON null to the default value.
 */
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Models.Directory;

public class TimestampDtoJsonConverter : JsonConverter<TimestampDto>
{
    private const string valueUnspecified = "unspecified";

    private const string valueNever = "never";


    public override TimestampDto Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        switch (reader.TokenType)
        {
            // Strings are matched against the two keywords ignoring case, then fall back to
            // DateTime.TryParse with the current culture. A date string written by Write comes
            // back through this path, not through the serializer's DateTime reader.
            case JsonTokenType.String:
                string stringValue = reader.GetString();

                if (string.Equals(stringValue, valueUnspecified, StringComparison.OrdinalIgnoreCase))
                {
                    return new TimestampDto(TimestampKind.Unspecified);
                }
                else if (string.Equals(stringValue, valueNever, StringComparison.OrdinalIgnoreCase))
                {
                    return new TimestampDto(TimestampKind.Never);
                }
                else if (DateTime.TryParse(stringValue, out DateTime dateTime))
                {
                    return new TimestampDto(dateTime);
                }
                else
                {
                    // Materializes the current string token as a JsonNode to place it in the error
                    // message beside the raw text.
                    var nextJsonValue = JsonSerializer.Deserialize<JsonNode>(ref reader);
                    var message = string.Format(CultureInfo.CurrentCulture,
                        Strings.ErrorInvalidPropertyValueTemplate, nextJsonValue, stringValue, 0, 0);
                    throw new JsonException(message);
                }

            case JsonTokenType.Null:
                // JSON null yields default(TimestampDto), whose date is null.
                return default;

            // Other tokens are read as a DateTime; errors from the serializer and from
            // TimestampDto's date validation are both rethrown as JsonException.
            default:
                try
                {
                    var timeValue = JsonSerializer.Deserialize<DateTime>(ref reader, options);
                    return new TimestampDto(timeValue);
                }
                catch (Exception exception)
                {
                    throw new JsonException(exception.Message, exception);
                }
        }
    }


    public override void Write(Utf8JsonWriter writer, TimestampDto value, JsonSerializerOptions options)
    {
        switch (value.Kind)
        {
            case TimestampKind.Unspecified:
                writer.WriteStringValue(valueUnspecified);
                break;

            case TimestampKind.Never:
                writer.WriteStringValue(valueNever);
                break;

            // Any other kind writes SpecificValue, which is null when no date was set, giving JSON
            // null.
            default:
                JsonSerializer.Serialize(writer, value.SpecificValue, options);
                break;
        }
    }
}
