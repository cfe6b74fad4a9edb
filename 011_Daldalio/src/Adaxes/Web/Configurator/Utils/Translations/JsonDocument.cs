/*
 * Converts translation items to and from a JSON object that maps each key to its text. Export
 * writes indented UTF-8 JSON in which each key maps to its translation, or to its original text
 * when the translation is empty. Import walks the JSON tokens and pairs each property name with
 * the next string value, whatever the nesting. EnshureJson is a quick check of the leading bytes
 * that tells whether the content looks like a JSON object.
 */
using Daldalio.Adaxes.Models.Utils;
using Daldalio.Adaxes.Utils;

using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;

namespace Daldalio.Adaxes.Web.Configurator.Utils.Translations;

public class JsonDocument
{
	/// <summary>
	/// Cоздает json-представление переданного объекта.
	/// </summary>
	public static byte[] Export(ResourceItemDto[] translationsDto, string srcLang, string dstLang)
	{
		var serializationData = CreateSerializationData(translationsDto);

		var jsonSerializationOptions = new JsonSerializerOptions
		{
			WriteIndented = true
		};

		// A Dictionary<string, string> is serialized as a single flat JSON object.
		string jsonString = JsonSerializer.Serialize(serializationData, jsonSerializationOptions);

		return Encoding.UTF8.GetBytes(jsonString);
	}

	public static List<ResourceItemDto> Import(byte[] jsonBytes)
	{
		ExceptionHelper.ThrowIfNullOrEmpty(jsonBytes, nameof(jsonBytes));

		var kvps = new List<KeyValuePair<string, string>>();
		var reader = new Utf8JsonReader(jsonBytes);
		string? propertyName = null;

		while (reader.Read())
		{
			if (reader.TokenType == JsonTokenType.PropertyName)
			{
				// A new property name replaces any earlier one still waiting for a string. So in
				// {"a":1,"b":"x"}, the number is ignored and only b→x is kept, and in
				// {"a":{"b":"x"}} the nested b→x is taken.
				propertyName = reader.GetString();
			}
			else if (reader.TokenType == JsonTokenType.String)
			{
				if (propertyName == null)
				{
					continue;
				}

				var value = reader.GetString();
				kvps.Add(new KeyValuePair<string, string>(propertyName, value));
				// Cleared after each pair, so further strings in an array after the first one are
				// skipped.
				propertyName = null;
			}
		}

		var itemCollection = new List<ResourceItemDto>(kvps.Count);
		foreach (var kvp in kvps)
		{
			itemCollection.Add(new ResourceItemDto(kvp.Key, kvp.Value, null));
		}

		return itemCollection;
	}

	/// <summary>
	/// Skips only space bytes (value 32), then requires a '{' that is not directly followed by
	/// another '{'. For example, "  {\"a\"" passes, while "{{", "\t{" and a lone "{" fail, and
	/// empty input returns false.
	/// </summary>
	public static bool EnshureJson(byte[] value)
	{
		for (int i = 0; i < value.Length; i++)
		{
			if (value[i] == 32)
			{
				continue;
			}

			return (value[i] == '{') && ((i + 1 < value.Length) && (value[i + 1] != '{'));
		}

		return false;
	}

	private static Dictionary<string, string> CreateSerializationData(ResourceItemDto[] dto)
	{
		var serializationData = new Dictionary<string, string>(dto.Length);

		foreach (var translationDto in dto)
		{
			// An empty translation falls back to the original text; if both are empty, the key is
			// written with a null value.
			var value = string.IsNullOrEmpty(translationDto.Value) ? null : translationDto.Value;
			var defaultValue = string.IsNullOrEmpty(translationDto.DefaultValue) ? null : translationDto.DefaultValue;

			// Add throws if two items share the same key.
			serializationData.Add(translationDto.Key, value ?? defaultValue);
		}

		return serializationData;
	}
}
