/*
 * Converts T to and from JSON strings through the TypeConverter registered for T, both for values
 * and for dictionary keys. The converter is resolved once for each closed generic type, and
 * conversions use the invariant culture.
 */
using System.ComponentModel;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models;

/// <summary>
/// JSON converter that can read/write a string type using a type converter.
/// </summary>
public class TypeDescriptorAdapterJsonConverter<T> : JsonConverter<T>
{
	private static readonly TypeConverter typeConverter = TypeDescriptor.GetConverter(typeof(T));

	public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
	{
		if (reader.TokenType != JsonTokenType.String)
		{
			throw new JsonException();
		}

		var str = reader.GetString();
		// Any token other than a string throws. An empty string reads as default(T), which is null
		// for a class type.
		return string.IsNullOrEmpty(str) ? default! : ConvertFromString(str);
	}

	public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
	{
		var str = ConvertToString(value);
		writer.WriteStringValue(str);
	}

	public override T ReadAsPropertyName(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
	{
		var str = reader.GetString();
		// There is no token check here, because property names are always strings.
		return string.IsNullOrEmpty(str) ? default! : ConvertFromString(str);
	}

	public override void WriteAsPropertyName(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
	{
		var str = ConvertToString(value);
		writer.WritePropertyName(str);
	}

	private static string ConvertToString(T value)
	{
		// The result of ConvertToInvariantString is assumed to be non-null and is written as is.
		return typeConverter.ConvertToInvariantString(value!)!;
	}

	private static T ConvertFromString(string str)
	{
		return (T)typeConverter.ConvertFromInvariantString(str)!;
	}
}
