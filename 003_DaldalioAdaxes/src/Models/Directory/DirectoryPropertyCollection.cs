/*
 * A directory object's attributes, held as a map from property name to an array of values, with
 * its own System.Text.Json converter. Writing turns each value into a DirectoryValueDto via
 * DirectoryValueDto.Create and emits one JSON array per property. Reading deserializes each array
 * element as a DirectoryValueDto and keeps only its Value, so the collection holds whatever that
 * DTO's deserialization produced. A null value array is written as an empty JSON array and
 * therefore reads back as an empty array.
 */
using Daldalio.Adaxes.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.Directory
{
    [JsonConverter(typeof(DirectoryPropertyCollectionJsonConverter))]
    public class DirectoryPropertyCollection : Dictionary<string, object[]>
    {
        /// <summary>
        /// Keys compare with OrdinalIgnoreCase, so "mail" and "Mail" address the same entry.
        /// </summary>
        public DirectoryPropertyCollection()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        public void SetValue(string propertyName, object value)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");
            // A null value stores an empty array rather than removing the key, so the property
            // stays present but TryGetFirstValue reports false for it.
            if (value == null)
                this[propertyName] = Array.Empty<object>();
            else
                this[propertyName] = new[] { value };
        }

        public bool TryGetFirstValue<T>(string propertyName, out T value)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

            object[] values;
            // A missing key, a null array and an empty array all count as having no value.
            if (!TryGetValue(propertyName, out values) || (values == null) || (values.Length == 0))
            {
                value = default(T);
                return false;
            }
            // Only the first element is returned, and the direct cast does no conversion, so an
            // element that is not a T throws InvalidCastException.
            value = (T)values[0];
            return true;
        }
    }

    public class DirectoryPropertyCollectionJsonConverter : JsonConverter<DirectoryPropertyCollection>
    {
        /// <exception cref="JsonException"/>
        public override DirectoryPropertyCollection Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // The reader must sit on the opening brace, so any other token, including a JSON null,
            // is rejected.
            if (reader.TokenType != JsonTokenType.StartObject)
                throw new JsonException();

            var properties = new DirectoryPropertyCollection();

            while (reader.Read())
            {
                // Tokens other than property names and the closing brace fall through the loop and
                // are skipped.
                if (reader.TokenType == JsonTokenType.EndObject)
                {
                    break;
                }
                else if (reader.TokenType == JsonTokenType.PropertyName)
                {
                    string propertyName = reader.GetString()!;
                    reader.Read();
                    // Each property value must be a JSON array; a scalar or object raises a
                    // JsonException naming the property.
                    if (reader.TokenType != JsonTokenType.StartArray)
                    {
                        throw new JsonException(string.Format(CultureInfo.CurrentCulture, Daldalio.Adaxes.Adsi.Resources.Strings.ErrorPropertyTypeNotSupportedTemplate, propertyName));
                    }

                    //read values
                    var values = new List<object>();
                    while (reader.Read())
                    {
                        if (reader.TokenType == JsonTokenType.EndArray)
                            break;
                        // Deserializing leaves the reader on the last token of the element, so the
                        // next Read moves to the following element or to the closing bracket.
                        var obj = JsonSerializer.Deserialize<DirectoryValueDto>(ref reader, options);
                        // A null element is dropped, but a non-null DTO adds its Value even when
                        // that Value is null.
                        if (obj != null)
                            values.Add(obj.Value!);
                    }

                    // A repeated name, compared case-insensitively, replaces the earlier array, so
                    // the last one in the JSON wins.
                    properties[propertyName] = values.ToArray();
                    continue;
                }
            }

            return properties;
        }

        public override void Write(Utf8JsonWriter writer, DirectoryPropertyCollection value, JsonSerializerOptions options)
        {
            if (writer == null)
            {
                throw new ArgumentNullException(nameof(writer));
            }

            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            foreach (KeyValuePair<string, object[]> property in value)
            {
                writer.WritePropertyName(property.Key);

                writer.WriteStartArray();
                // A null array still produces an empty JSON array, so every key appears in the
                // output.
                if (property.Value != null)
                {
                    foreach (object propertyValue in property.Value)
                    {
                        DirectoryValueDto dto = DirectoryValueDto.Create(propertyValue);
                        JsonSerializer.Serialize(writer, dto, options);
                    }
                }
                writer.WriteEndArray();
            }

            writer.WriteEndObject();
        }
    }
}
