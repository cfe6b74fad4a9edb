/*
 * Writes a directory property collection as a JSON object. Its property names are the collection
 * keys, and its values are arrays of wrapped directory values. Each item is wrapped in a
 * DirectoryValueDto and passed back through the supplied serializer, so converters and the
 * contract resolver still apply to the wrappers. Reading is not supported.
 */
using DirectoryPropertyCollection = Daldalio.Adaxes.Models.Directory.DirectoryPropertyCollection;
using System;

using Newtonsoft.Json;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;

namespace Daldalio.Adaxes.Web.Core.Utils.Json
{
	public class DirectoryPropertyCollectionJsonConverter : JsonConverter<DirectoryPropertyCollection>
	{
		/// <inheritdoc/>
		public override void WriteJson(JsonWriter writer, DirectoryPropertyCollection value, JsonSerializer serializer)
		{
			ExceptionHelper.ThrowIfNull(writer, nameof(writer));
			ExceptionHelper.ThrowIfNull(serializer, nameof(serializer));

			if (value == null)
			{
				// A null collection is written as JSON null rather than as an empty object.
				writer.WriteNull();
				return;
			}

			writer.WriteStartObject();

			foreach (var kvp in value)
			{
				// Keys are written raw and are not passed through the contract resolver's naming.
				writer.WritePropertyName(kvp.Key);
				writer.WriteStartArray();

				// A null value list still yields an empty array, so every key appears at least
				// with [].
				if (kvp.Value != null)
				{
					foreach (var item in kvp.Value)
					{
						Models.Directory.DirectoryValueDto v;

						// [SPR34671] Astra: Constructor - Attribute editor - Binary photo preview
						// Special custom case. DirectoryValueDto always serializes objects.
						if (item is BinaryBlobPreviewDto)
						{
							// The preview object itself becomes Value, explicitly tagged
							// BinaryBlob.
							v = new Models.Directory.DirectoryValueDto
							{
								Type = Models.DirectoryValueType.BinaryBlob,
								Value = item
							};
						}
						else
						{
							// Every other item has its wrapper type worked out by Create.
							v = Models.Directory.DirectoryValueDto.Create(item);
						}

						serializer.Serialize(writer, v);
					}
				}

				writer.WriteEndArray();
			}

			writer.WriteEndObject();
		}

		/// <inheritdoc/>
		public override bool CanRead => false;

		/// <inheritdoc/>
		public override DirectoryPropertyCollection ReadJson(JsonReader reader, Type objectType, DirectoryPropertyCollection existingValue,
			bool hasExistingValue, JsonSerializer serializer)
		{
			// Not reached during normal deserialization, because CanRead is false.
			throw new NotSupportedException();
		}
	}
}
