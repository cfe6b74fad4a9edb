/*
 * Converts a JSON array of primitive values (strings, numbers, booleans or null) to object[] and
 * back, passing every element through one shared ObjectJsonConverter. A JSON null reads as a null
 * array, and any token other than null or StartArray throws.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models;

/// <summary>
/// JSON converter that can read/write object[] as an array of polymorphic <see cref="ObjectJsonConverter"/> objects.
/// </summary>
public class ObjectArrayJsonConverter : JsonConverter<object[]?>
{
	private readonly ObjectJsonConverter elementConverter = new();

	public override object[]? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
	{
		if (reader.TokenType == JsonTokenType.Null)
		{
			return null;
		}
		else if (reader.TokenType != JsonTokenType.StartArray)
		{
			throw new JsonException();
		}

		var items = new List<object>();

		while (reader.Read())
		{
			if (reader.TokenType == JsonTokenType.EndArray)
			{
				break;
			}

			// The reader already sits on the element's token, and a primitive needs no further
			// reads. A nested object or array makes the element converter throw.
			items.Add(this.elementConverter.Read(ref reader, typeof(object), options)!);
		}

		return items.ToArray();
	}

	public override void Write(Utf8JsonWriter writer, object[]? value, JsonSerializerOptions options)
	{
		writer.WriteStartArray();

		foreach (var item in value!)
		{
			this.elementConverter.Write(writer, item, options);
		}

		writer.WriteEndArray();
	}
}
