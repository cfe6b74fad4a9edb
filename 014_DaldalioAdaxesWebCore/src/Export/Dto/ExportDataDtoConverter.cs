/*
 * Reads a polymorphic export source from JSON: the value is parsed once, its Type property is
 * read, and the same parsed object is then deserialized again as the class that Type names.
 * Writing is not supported.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Web.Core.Export.Dto
{
	/// <summary>
	/// Reads an <see cref="ExportDataDto"/> as the class its Type property names.
	/// </summary>
	public class ExportDataDtoConverter : JsonConverter<ExportDataDto>
	{
		public override ExportDataDto Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
		{
			using JsonDocument document = JsonDocument.ParseValue(ref reader);
			JsonElement typeElement = default;
			// Type is matched in any letter case, and the loop does not break, so when there are
			// several such properties the last one wins.
			foreach (JsonProperty property in document.RootElement.EnumerateObject())
			{
				if (string.Equals(property.Name, nameof(ExportDataDto.Type), StringComparison.OrdinalIgnoreCase))
				{
					typeElement = property.Value;
				}
			}
			// If Type is missing, the whole read fails.
			if (typeElement.ValueKind == JsonValueKind.Undefined)
			{
				throw new JsonException();
			}

			// Type is read with the caller's options, so the enum is parsed however those options
			// allow.
			ExportDataType type = typeElement.Deserialize<ExportDataType>(options);
			switch (type)
			{
			case ExportDataType.DirectoryObject:
				return document.RootElement.Deserialize<ExportDataDirectoryObjectDto>(options);
			case ExportDataType.Search:
				return document.RootElement.Deserialize<ExportDataSearchDto>(options);
			case ExportDataType.Report:
				return document.RootElement.Deserialize<ExportDataReportDto>(options);
			case ExportDataType.ApprovalRequests:
				return document.RootElement.Deserialize<ExportDataApprovalRequestsDto>(options);
			case ExportDataType.MyList:
				return document.RootElement.Deserialize<ExportDataMyListDto>(options);
			case ExportDataType.Selection:
				return document.RootElement.Deserialize<ExportDataSelectionDto>(options);
			// Root, Basket, ScheduledReports and any unlisted value get a bare base object, and
			// every other property is dropped.
			default:
				return new ExportDataDto { Type = type };
			}
		}

		public override void Write(Utf8JsonWriter writer, ExportDataDto value, JsonSerializerOptions options)
		{
			throw new NotSupportedException();
		}
	}
}
