/*
 * Converts access-control-for-servers settings to and from an older JSON shape in which every
 * entry is a directory object reference. On write, a host-name entry becomes an unknown object
 * reference whose identifier is the host name; on read, such references turn back into host names.
 * RegisterIfRequired adds the converter only for a non-null compatibility version older than the
 * Adaxes20262 constant.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	public class LegacyAccessControlForServersSettingsDtoJsonConverter : JsonConverter<AccessControlForServersSettingsDto>
	{
		public override AccessControlForServersSettingsDto Read(
			ref Utf8JsonReader reader,
			Type typeToConvert,
			JsonSerializerOptions options)
		{
			// Reads the whole legacy object with the normal serializer and then rebuilds the item
			// arrays; null arrays stay null.
			AccessControlSettingsDto legacyValue = JsonSerializer.Deserialize<AccessControlSettingsDto>(ref reader, options);

			return new AccessControlForServersSettingsDto
			{
				Type = legacyValue.Type,
				AllowedSpecificItems = this.ConvertFromLegacyItems(legacyValue.AllowedSpecificItems),
				DeniedSpecificItems = this.ConvertFromLegacyItems(legacyValue.DeniedSpecificItems),
			};
		}

		public override void Write(
			Utf8JsonWriter writer,
			AccessControlForServersSettingsDto value,
			JsonSerializerOptions options)
		{
			AccessControlSettingsDto legacyValue = new AccessControlSettingsDto
			{
				Type = value.Type,
				AllowedSpecificItems = this.ConvertToLegacyItems(value.AllowedSpecificItems),
				DeniedSpecificItems = this.ConvertToLegacyItems(value.DeniedSpecificItems),
			};

			JsonSerializer.Serialize(writer, legacyValue, options);
		}

		public static void RegisterIfRequired(Version compatibilityVersion, System.Collections.Generic.IList<JsonConverter> container)
		{
			ExceptionHelper.ThrowIfNull(container, nameof(container));

			// With a null compatibility version, nothing is added.
			if (compatibilityVersion != null && compatibilityVersion < AdaxesVersions.Adaxes20262)
			{
				container.Add(new LegacyAccessControlForServersSettingsDtoJsonConverter());
			}
		}

		private DirectoryObjectReferenceDto[] ConvertToLegacyItems(AccessControlForServersItemDto[] items)
		{
			if (items == null)
			{
				return null;
			}

			return Array.ConvertAll(items, x =>
			{
				// A non-empty host name takes priority. An empty host name makes Object return
				// null, so such an entry is written as null.
				if (!string.IsNullOrEmpty(x.ServerHostName))
				{
					return new UnknownDirectoryObjectReferenceDto(x.ServerHostName, null, null);
				}

				return x.Object;
			});
		}

		private AccessControlForServersItemDto[] ConvertFromLegacyItems(DirectoryObjectReferenceDto[] items) =>
			items == null
				? null
				: Array.ConvertAll(items, x =>
				{
					// Any unknown reference is taken to be a host name and read back from its
					// Identifier; every other reference becomes an object entry.
					if (x is UnknownDirectoryObjectReferenceDto unknown)
					{
						return new AccessControlForServersItemDto { ServerHostName = unknown.Identifier };
					}

					return new AccessControlForServersItemDto { Object = x };
				});
	}
}
