/*
 * Reads and writes one property modification as JSON: a property name, a list of typed values, an
 * operation and an optional mask. The base converter gets the "propertyType" member name from
 * TypePropertyName and hands the resolved value type to Read. Read uses that type to decode each
 * element of "values". This converter also accepts extra alias names for value types, and it folds
 * several string and binary variants into the types the base converter maps to CLR types.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Json;

namespace Daldalio.Adaxes.Web.Core.Directory
{
    public class DirectoryPropertyModificationJsonConverter : DirectoryValueJsonConverterBase<DirectoryPropertyModificationDto>
    {
        private const string propertyNamePropertyType = "propertyType";
        private const string propertyNamePropertyName = "propertyName";
        private const string propertyNameValues = "values";
        private const string propertyNameOperation = "operation";
        private const string propertyNameMask = "mask";

        /// <summary>
        /// The discriminator member that selects the value type. Read never matches it itself, so
        /// if it appears inside the object it falls through to TrySkip.
        /// </summary>
        protected override string TypePropertyName => propertyNamePropertyType;

        protected override DirectoryValueType ExtractValueType(DirectoryPropertyModificationDto value)
        {
            ExceptionHelper.ThrowIfNull(value);
            return value.PropertyType;
        }

        protected override DirectoryPropertyModificationDto Read(
            ref Utf8JsonReader reader,
            Type typeToConvert,
            DirectoryValueType valueType,
            JsonSerializerOptions options)
        {
            // The reader must sit on the object's opening brace; any other token is rejected with
            // a JsonException.
            if (reader.TokenType != JsonTokenType.StartObject)
            {
                throw new JsonException();
            }

            var value = new DirectoryPropertyModificationDto
            {
                PropertyType = valueType,
            };

            while (reader.Read())
            {
                // Nested arrays are consumed by ReadValues and unknown members are skipped whole,
                // so the first EndObject seen here closes this modification.
                if (reader.TokenType == JsonTokenType.EndObject)
                {
                    break;
                }

                if (reader.TokenType == JsonTokenType.PropertyName)
                {
                    // Member names match regardless of case, so "PropertyName" and "propertyname"
                    // both fill PropertyName.
                    var comparer = StringComparer.OrdinalIgnoreCase;
                    var propertyName = reader.GetString();
                    // Advances from the member name to its value token, which each branch below
                    // reads.
                    reader.Read();

                    if (comparer.Equals(propertyName, propertyNamePropertyName))
                    {
                        value.PropertyName = reader.GetString();
                    }
                    else if (comparer.Equals(propertyName, propertyNameValues))
                    {
                        // The value type passed in decides how every element is decoded, so all
                        // values of one modification share a single type.
                        value.Values = ReadValues(ref reader, valueType, options);
                    }
                    else if (comparer.Equals(propertyName, propertyNameOperation))
                    {
                        value.Operation = reader.GetEnumValue<DirectoryPropertyOperationType>();
                    }
                    else if (comparer.Equals(propertyName, propertyNameMask))
                    {
                        // GetInt32 requires a JSON number that fits in an int. A mask given as a
                        // string or null is not accepted.
                        value.Mask = reader.GetInt32();
                    }
                    else
                    {
                        // Unknown members are skipped, including any nested object or array they
                        // hold, so extra client fields do not break parsing.
                        reader.TrySkip();
                    }
                }
            }

            return value;
        }

        protected override void WriteProperties(Utf8JsonWriter writer, DirectoryPropertyModificationDto value, JsonSerializerOptions options)
        {
            writer.WriteString(propertyNamePropertyName, value.PropertyName);

            // A null Values array is left out of the output entirely, while an empty array is
            // written as [].
            if (value.Values != null)
            {
                writer.WritePropertyName(propertyNameValues);
                writer.WriteStartArray();

                foreach (var singleValue in value.Values)
                {
                    if (singleValue == null)
                    {
                        writer.WriteNullValue();
                    }
                    else
                    {
                        // Each element is serialized by its runtime type with the caller's
                        // options, so converters registered for that type apply. A null element is
                        // written as a JSON null instead.
                        JsonSerializer.Serialize(writer, singleValue, singleValue.GetType(), options);
                    }
                }

                writer.WriteEndArray();
            }

            if (value.Mask.HasValue)
            {
                writer.WriteNumber(propertyNameMask, value.Mask.Value);
            }

            // The operation is written as its numeric enum value. Mask is written only when it has
            // a value.
            writer.WriteNumber(propertyNameOperation, (int)value.Operation);
        }

        /// <summary>
        /// Maps alias names for value types, compared without regard to case: "DnString" to DN,
        /// "CaseExactString" to String, "OctetString" to Binary and "UtcTime" to DateTime. For
        /// example, "octetstring" yields Binary. A non-string token or an unmatched name falls
        /// through to the base resolution.
        /// </summary>
        protected override DirectoryValueType ReadValueTypeCore(ref Utf8JsonReader reader)
        {
            if (reader.TokenType == JsonTokenType.String)
            {
                var value = reader.GetString();

                if (StringComparer.OrdinalIgnoreCase.Equals(value, "DnString"))
                {
                    return DirectoryValueType.DN;
                }

                if (StringComparer.OrdinalIgnoreCase.Equals(value, "CaseExactString"))
                {
                    return DirectoryValueType.String;
                }

                if (StringComparer.OrdinalIgnoreCase.Equals(value, "OctetString"))
                {
                    return DirectoryValueType.Binary;
                }

                if (StringComparer.OrdinalIgnoreCase.Equals(value, "UtcTime"))
                {
                    return DirectoryValueType.DateTime;
                }
            }

            return base.ReadValueTypeCore(ref reader);
        }

        /// <summary>
        /// Before the base converter picks a CLR type, SecurityDescriptor is read as Binary, and
        /// the case-ignore and brief-octet string variants are read as String. For example,
        /// CaseIgnoreString yields the same CLR type as String.
        /// </summary>
        protected override Type ConvertToType(DirectoryValueType valueType)
        {
            if (valueType == DirectoryValueType.SecurityDescriptor)
            {
                valueType = DirectoryValueType.Binary;
            }

            if (valueType == DirectoryValueType.CaseIgnoreString ||
                valueType == DirectoryValueType.CaseExactStringWithBriefOctets ||
                valueType == DirectoryValueType.CaseIgnoreStringWithBriefOctets)
            {
                valueType = DirectoryValueType.String;
            }

            return base.ConvertToType(valueType);
        }

        /// <summary>
        /// Decodes the "values" member. A JSON null gives a null array, and [] gives an empty
        /// array, so callers can tell a missing list from an empty one.
        /// </summary>
        private object[] ReadValues(ref Utf8JsonReader reader, DirectoryValueType valueType, JsonSerializerOptions options)
        {
            if (reader.TokenType == JsonTokenType.Null)
            {
                return null;
            }

            if (reader.TokenType != JsonTokenType.StartArray)
            {
                // Any token other than null or an array start is rejected with a JsonException.
                throw new JsonException();
            }

            var values = new List<object>();
            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.EndArray)
                {
                    break;
                }

                // Each element is decoded by the base ReadValue with the modification's value
                // type. The reader sits on the element's first token when the call starts.
                values.Add(ReadValue(ref reader, valueType, options));
            }

            return values.ToArray();
        }
    }
}
