using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Web.Core.Export.Dto
{
	/// <summary>
	/// Reads a <see cref="DocumentDto"/> as the class its Type property names, by the mapping of
	/// <see cref="DocumentDtoConverter"/>, and writes it as its own class.
	/// </summary>
	public class DocumentDtoJsonConverter : JsonConverter<DocumentDto>
	{
		public override DocumentDto Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
		{
			using JsonDocument document = JsonDocument.ParseValue(ref reader);
			foreach (JsonProperty property in document.RootElement.EnumerateObject())
			{
				if (string.Equals(property.Name, nameof(DocumentDto.Type), StringComparison.OrdinalIgnoreCase))
				{
					Type type = Mapping.Instance.TypeOf(property.Value.Deserialize<DocumentType>(options));
					return (DocumentDto)document.RootElement.Deserialize(type, options);
				}
			}
			throw new JsonException();
		}

		public override void Write(Utf8JsonWriter writer, DocumentDto value, JsonSerializerOptions options)
		{
			// A bare DocumentDto would come back here; it carries only its own two properties.
			if (value.GetType() == typeof(DocumentDto))
			{
				JsonSerializer.Serialize(writer, new { value.Type, value.UseRawValues }, options);
			}
			else
			{
				JsonSerializer.Serialize(writer, value, value.GetType(), options);
			}
		}

		private sealed class Mapping : DocumentDtoConverter
		{
			public static readonly Mapping Instance = new Mapping();

			public Type TypeOf(DocumentType typeId) => TryDetermineType(typeId);
		}
	}
}
