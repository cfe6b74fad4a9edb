using System;
using System.Collections.Generic;

using Newtonsoft.Json;

using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.Utils.Json
{
	public static class JsonSerializerInitializer
	{
		public static void Init(JsonSerializerSettings serializerSettings, IList<JsonConverterProvider> converterProviders = null)
		{
			if (serializerSettings == null)
			{
				throw new ArgumentNullException(nameof(serializerSettings));
			}

			// Replaces any contract resolver already set on these settings.
			var contractResolver = new AdaxesJsonContractResolver();

			serializerSettings.ContractResolver = contractResolver;

			// By default json converters will be empty collection
			var converters = serializerSettings.Converters ?? new List<JsonConverter>();

			// Providers add in list order; Newtonsoft uses the first converter whose CanConvert
			// matches, so order decides between overlaps.
			if (converterProviders != null)
			{
				// Init converters
				foreach (var provider in converterProviders)
				{
					provider.AddConverters(converters);
				}
			}

			// Replace converters
			serializerSettings.Converters = converters;
		}
	}

	// [2024-06-27] [LTE-20370] Astra - Dynamic Tokens - Attribute Editor - Reference Editor - Form Picker
	// Raw json string converter (json fragment embedding)
	// This converter allows to insert plain natural json directly into the serialized document without additional wrapping/escapes/quotes an so on
	// To write raw string use jsonWriter.WriteRawValue(jsonString)
	public class RawJsonStringConverter : JsonConverter<string>
	{
		/// <inheritdoc/>
		public override void WriteJson(JsonWriter writer, string value, JsonSerializer serializer)
		{
			ExceptionHelper.ThrowIfNull(writer, nameof(writer));

			// An empty string is written as null, since an empty raw value would not be valid
			// JSON.
			if (string.IsNullOrEmpty(value))
			{
				writer.WriteNull();
				return;
			}

			// The value goes out unquoted and unescaped, so it must already be well-formed JSON or
			// the document breaks.
			writer.WriteRawValue(value);
		}

		/// <inheritdoc/>
		public override string ReadJson(JsonReader reader, Type objectType, string existingValue, bool hasExistingValue, JsonSerializer serializer)
		{
			ExceptionHelper.ThrowIfNull(reader, nameof(reader));

			return (string)reader.Value;
		}
	}
}
