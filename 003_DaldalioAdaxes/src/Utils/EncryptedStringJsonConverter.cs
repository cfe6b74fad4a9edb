/*
 * Converts EncryptedString to and from JSON: plain values as a bare string, and encrypted values
 * as an object with "value" and "publicKeyHash". When built with a decrypt callback, Read decrypts
 * each encrypted object at once and returns a plain value. Without the callback, Read keeps the
 * value encrypted with its hash.
 */
using System;

using System.Text.Json;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Utils
{
	public class EncryptedStringJsonConverter : JsonConverter<EncryptedString>
    {

        private const string nameValue = "value";
        private const string namePublicKeyHash = "publicKeyHash";

		private readonly Func<string, int, string> decryptFn;

        /// <summary>
        /// The attribute on EncryptedString uses this constructor, so default deserialization
        /// leaves values encrypted.
        /// </summary>
        public EncryptedStringJsonConverter() : base() { }

        public EncryptedStringJsonConverter(Func<string, int, string> decryptFn)
            : base()
        {
            this.decryptFn = decryptFn;
        }

        public override EncryptedString Read(
            ref Utf8JsonReader reader,
            Type typeToConvert,
            JsonSerializerOptions options)
        {
            // A bare JSON string is taken as already plain text.
            if (reader.TokenType == JsonTokenType.String)
            {
                return new EncryptedString(reader.GetString());
            }

            if (reader.TokenType != JsonTokenType.StartObject)
            {
                throw new JsonException();
            }

            string value = null;
            // A missing publicKeyHash leaves 0, which still produces an encrypted value, because
            // any non-null hash counts.
            int publicKeyHash = 0;


            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.EndObject)
                {
                    break;
                }

                // Get the key.
                if (reader.TokenType == JsonTokenType.PropertyName)
                {
                    string propertyName = reader.GetString();

                    // Get the value.
                    reader.Read();

                    // Property names are matched exactly, including case; unknown properties are
                    // skipped together with any nested content.
                    switch (propertyName)
                    {
                        case nameValue:
                            value = reader.GetString();
                            break;
                        case namePublicKeyHash:
                            publicKeyHash = reader.GetInt32();
                            break;
                        default:
                            reader.Skip();
                            break;
                    }
                }
            }

            if (this.decryptFn == null)
            {
                return new EncryptedString(value, publicKeyHash);
            }

            // The callback gets the ciphertext and the key hash and must return plain text; the
            // result is wrapped without a hash.
            return new EncryptedString(this.decryptFn(value, publicKeyHash));
        }

        public override void Write(Utf8JsonWriter writer, EncryptedString value, JsonSerializerOptions options)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            // The output shape mirrors Read: a plain value becomes a bare string, so a round trip
            // keeps each value's state.
            if (value.isDecrypted)
            {
                writer.WriteStringValue(value.GetDecryptedValue());
                return;
            }

            writer.WriteStartObject();
            writer.WriteString(nameValue, value.Value);
            writer.WriteNumber(namePublicKeyHash, value.PublicKeyHash.Value);
            writer.WriteEndObject();
        }
    }
}
