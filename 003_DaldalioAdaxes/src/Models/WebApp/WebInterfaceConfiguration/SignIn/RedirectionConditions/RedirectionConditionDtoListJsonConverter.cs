/*
 * Reads and writes a nullable array of redirection conditions, passing each element to the
 * serializer as RedirectionConditionDtoBase with the caller's options, so the setup for that base
 * type decides each element's form. Null round-trips as null; a token other than an array start
 * throws JsonException.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn.RedirectionConditions;

/// <summary>
/// JSON converter that reads and writes an array of redirection conditions, each through
/// <see cref="RedirectionConditionDtoBaseJsonConverter"/>.
/// </summary>
public class RedirectionConditionDtoListJsonConverter : JsonConverter<RedirectionConditionDtoBase[]?>
{
	public override RedirectionConditionDtoBase[]? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
	{
		if (reader.TokenType == JsonTokenType.Null)
		{
			return null;
		}

		if (reader.TokenType != JsonTokenType.StartArray)
		{
			throw new JsonException();
		}

		var items = new List<RedirectionConditionDtoBase>();
		// Each Read moves to the next element's first token; the loop stops on the closing
		// bracket.
		while (reader.Read() && reader.TokenType != JsonTokenType.EndArray)
		{
			items.Add(JsonSerializer.Deserialize<RedirectionConditionDtoBase>(ref reader, options)!);
		}

		return items.ToArray();
	}

	public override void Write(Utf8JsonWriter writer, RedirectionConditionDtoBase[]? value, JsonSerializerOptions options)
	{
		if (value is null)
		{
			writer.WriteNullValue();
			return;
		}

		writer.WriteStartArray();
		foreach (var item in value)
		{
			// Type inference passes the base type, not the item's runtime type, to the serializer.
			JsonSerializer.Serialize(writer, item, options);
		}

		writer.WriteEndArray();
	}
}
