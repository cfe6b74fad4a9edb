/*
 * Reads and writes a directory root in an older JSON layout where the root's display name travels
 * inside the container reference instead of beside it. Read walks the object's properties by hand,
 * keeps only Container and DisallowSelecting, and then moves the container's display name onto the
 * root. Write does the reverse on a cloned container. The converter is registered only for a
 * non-null compatibility version older than the Adaxes20262 constant.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Json;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	public class LegacyDirectoryRootDtoJsonConverter : JsonConverter<DirectoryRootDto>
	{
		public override DirectoryRootDto Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
		{
			// The reader must be positioned on the object's opening brace; any other token fails
			// at once.
			if (reader.TokenType != JsonTokenType.StartObject)
			{
				throw new JsonException();
			}


			// The expected names come from the serializer options, so the comparisons below match
			// the configured naming.
			var containerPropertyName = JsonSerializationHelper.GetPropertyName(nameof(DirectoryRootDto.Container), options);
			var disallowSelectingPropertyName = JsonSerializationHelper.GetPropertyName(nameof(DirectoryRootDto.DisallowSelecting), options);
			DirectoryObjectReferenceDto container = null;
			bool? disallowSelecting = null;
			// The loop starts on the opening brace. Each pass handles one token and the trailing
			// Read advances, so the loop ends on the matching closing brace, where the serializer
			// expects the reader to stop.
			while (reader.TokenType != JsonTokenType.EndObject)
			{
				if (reader.TokenType == JsonTokenType.PropertyName)
				{
					string propertyName = reader.GetString();
					// Moves from the property name to its value. Deserialize or Skip consumes
					// nested values, so the next Read lands on the following token.
					reader.Read();
					if (propertyName == containerPropertyName)
					{
						container = JsonSerializer.Deserialize<DirectoryObjectReferenceDto>(ref reader, options);
					}
					else if (propertyName == disallowSelectingPropertyName)
					{
						disallowSelecting = reader.GetBoolean();
					}
					else
					{
						reader.Skip();
					}
				}

				reader.Read();
			}

			DirectoryRootDto rootDto = new DirectoryRootDto
			{
				Container = container,
				DisallowSelecting = disallowSelecting
			};

			// legacy DisplayName transformation
			if (container?.DisplayName != null)
			{
				// The name is moved, not copied, so the returned container no longer carries it.
				rootDto.DisplayName = container.DisplayName;
				container.DisplayName = null;
			}

			return rootDto;
		}

		public override void Write(
			Utf8JsonWriter writer, DirectoryRootDto value, JsonSerializerOptions options)
		{
			ExceptionHelper.ThrowIfNull(writer, nameof(writer));
			ExceptionHelper.ThrowIfNull(value, nameof(value));
			ExceptionHelper.ThrowIfNull(options, nameof(options));

			// legacy DisplayName transformation
			DirectoryObjectReferenceDto container = null;
			if (value.Container != null)
			{
				// Cloning leaves the caller's container unchanged while the clone's display name
				// is overwritten with the root's.
				container = value.Container.Clone();
				container.DisplayName = value.DisplayName;
			}

			writer.WriteStartObject();

			writer.WritePropertyName(JsonSerializationHelper.GetPropertyName(nameof(DirectoryRootDto.Container), options));
			// Container is always written, as JSON null when the root has none; in that case a
			// root DisplayName is not written.
			JsonSerializer.Serialize(writer, container, options);

			// DisallowSelecting is omitted when it is null, and Read then leaves it null.
			if (value.DisallowSelecting != null)
			{
				writer.WriteBoolean(JsonSerializationHelper.GetPropertyName(nameof(DirectoryRootDto.DisallowSelecting), options), (bool)value.DisallowSelecting);
			}

			writer.WriteEndObject();
		}

		public static void RegisterIfRequired(Version compatibilityVersion, System.Collections.Generic.IList<JsonConverter> container)
		{
			ExceptionHelper.ThrowIfNull(container, nameof(container));

			if (compatibilityVersion != null && compatibilityVersion < AdaxesVersions.Adaxes20262)
			{
				container.Add(new LegacyDirectoryRootDtoJsonConverter());
			}
		}
	}
}
