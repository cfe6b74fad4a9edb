using System.Text.Json;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models;

/// <summary>
/// JSON converter that reads and writes a byte array as a Base64 string; null stays null.
/// </summary>
public class ByteArrayJsonConverter : JsonConverter<byte[]?>
{
	public override byte[]? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
	{
		if (reader.TokenType == JsonTokenType.Null)
		{
			return null;
		}

		if (reader.TokenType != JsonTokenType.String)
		{
			throw new JsonException();
		}

		return reader.GetBytesFromBase64();
	}

	public override void Write(Utf8JsonWriter writer, byte[]? value, JsonSerializerOptions options)
	{
		if (value is null)
		{
			writer.WriteNullValue();
			return;
		}

		writer.WriteBase64StringValue(value);
	}
}
