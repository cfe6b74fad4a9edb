/*
 * Reads a string that is stored either as a plain JSON string or as an EncryptedString object,
 * which is decrypted on read. Writing always emits the plain string value.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Utils.Json;

public class PossiblyEncryptedStringJsonConverter : JsonConverter<string>
{
	public override string Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
	{
		if (reader.TokenType == JsonTokenType.StartObject)
		{
			var encryptedString = JsonSerializer.Deserialize<EncryptedString>(ref reader, options);
			return encryptedString.GetDecryptedValue();
		}
		else // if JsonTokenType.String
		{
			return reader.GetString();
		}
	}

	public override void Write(Utf8JsonWriter writer, string value, JsonSerializerOptions options)
	{
		writer.WriteStringValue(value);
	}
}
