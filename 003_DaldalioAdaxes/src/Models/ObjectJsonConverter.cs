/*
 * Maps a single primitive JSON token onto a CLR value for object-typed members, and writes a value
 * through the serializer using its runtime type.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models;

/// <summary>
/// JSON converter that can read/write object as an polymorphic string, int, or bool.
/// </summary>
public class ObjectJsonConverter : JsonConverter<object?>
{
	public override object? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
	{
		if (reader.TokenType == JsonTokenType.Null)
		{
			return null;
		}

		// Numbers become int when they fit and decimal otherwise: 42 gives int 42, while 42.5 or
		// 3000000000 gives a decimal. A value beyond decimal range, such as 1e300, makes
		// GetDecimal throw.
		return reader.TokenType switch
		{
			JsonTokenType.String => reader.GetString(),
			JsonTokenType.Number => reader.TryGetInt32(out var intValue) ? intValue : reader.GetDecimal(),
			JsonTokenType.True or JsonTokenType.False => reader.GetBoolean(),
			// Invalid token.
			_ => throw new JsonException(),
		};
	}

	public override void Write(Utf8JsonWriter writer, object? value, JsonSerializerOptions options)
	{
		if (value is null)
		{
			writer.WriteNullValue();
			return;
		}

		// Serializing by runtime type uses the concrete type's own contract instead of this object
		// converter.
		JsonSerializer.Serialize(writer, value, value.GetType(), options);
	}
}
