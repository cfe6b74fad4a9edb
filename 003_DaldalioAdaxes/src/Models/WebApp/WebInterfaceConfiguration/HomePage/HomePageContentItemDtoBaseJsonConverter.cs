/*
 * Converts a nullable array of home page content items element by element, handing each to the
 * serializer as HomePageContentItemDtoBase with the same options. A JSON null reads as a null
 * array and a null array writes as null; any other token where the array should begin throws.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage;

/// <summary>
/// JSON converter that reads and writes an array of home page content items, each through the
/// polymorphic contract of <see cref="HomePageContentItemDtoBase"/>.
/// </summary>
public class HomePageContentItemDtoBaseJsonConverter : JsonConverter<HomePageContentItemDtoBase[]?>
{
	public override HomePageContentItemDtoBase[]? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
	{
		if (reader.TokenType == JsonTokenType.Null)
		{
			return null;
		}

		if (reader.TokenType != JsonTokenType.StartArray)
		{
			throw new JsonException();
		}

		var items = new List<HomePageContentItemDtoBase>();
		// The nested Deserialize leaves the reader on the element's last token, so the next Read
		// lands on the following element or on the closing bracket.
		while (reader.Read() && reader.TokenType != JsonTokenType.EndArray)
		{
			items.Add(JsonSerializer.Deserialize<HomePageContentItemDtoBase>(ref reader, options)!);
		}

		return items.ToArray();
	}

	public override void Write(Utf8JsonWriter writer, HomePageContentItemDtoBase[]? value, JsonSerializerOptions options)
	{
		if (value is null)
		{
			writer.WriteNullValue();
			return;
		}

		writer.WriteStartArray();
		foreach (var item in value)
		{
			JsonSerializer.Serialize(writer, item, options);
		}

		writer.WriteEndArray();
	}
}
