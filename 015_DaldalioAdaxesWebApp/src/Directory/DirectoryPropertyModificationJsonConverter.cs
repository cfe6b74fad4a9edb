/*
 * Turns a JSON object into a DirectoryPropertyModificationDto by reading the property name, value
 * type, values, operation and an optional mask, with keys matched case-insensitively. The value
 * type is read first because ToDirectoryValues needs it to convert the "values" array. The
 * GetValueType override maps several value types onto ones the base mapping already handles.
 * Legacy string spellings of the value type are accepted, and a bad mask is dropped quietly, but a
 * bad operation fails the whole read.
 */
namespace Daldalio.Adaxes.Web.App.Directory
{
    using System;
    using System.Linq;

    using Daldalio.Adaxes.Models;
    using Models.Directory;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    using Daldalio.Adaxes.Web.Core.AccessControl;

    public class DirectoryPropertyModificationJsonConverter :
        DirectoryPropertyValueJsonConverterBase<DirectoryPropertyModificationDto>
    {
        /// <summary>
        /// A JSON null gives a null DTO, and any other token is loaded as a JObject. A mask that is
        /// 0, missing or not an integer takes the second branch, where Mask is never assigned. For
        /// example, {"mask": 4} sets Mask to 4, while {"mask": 0} or {"mask": "x"} leaves it unset.
        /// </summary>
        public override DirectoryPropertyModificationDto ReadJson(
            JsonReader reader, Type objectType, DirectoryPropertyModificationDto existingValue,
            bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            JObject jObject = JObject.Load(reader);

            DirectoryValueType valueType = ReadValueType(jObject);
            var propName = ReadPropertyValue<string>(jObject, "propertyName", true, null);

            // Get values
            object[] values = null;
            var jValues = jObject.GetValue("values", StringComparison.OrdinalIgnoreCase);
            // Values stays null when the key is missing or holds something other than an array,
            // such as a single string.
            if (jValues != null && jValues.Type == JTokenType.Array)
            {
                values = ToDirectoryValues((JArray)jValues, valueType);
            }

            var operation = GetPropertyOperation(jObject);

            var mask = GetPropertyMask(jObject);
            if (mask.HasValue && mask.Value != 0)
            {
                return
                    new DirectoryPropertyModificationDto
                        {
                            PropertyName = propName,
                            PropertyType = valueType,
                            Values = values != null ? ((System.Collections.Generic.IEnumerable<object>)values).ToArray() : null,
                            Mask = mask.Value,
                            Operation = operation
                        };
            }

            return
                new DirectoryPropertyModificationDto
                {
                    PropertyName = propName,
                    PropertyType = valueType,
                    Values = values != null ? ((System.Collections.Generic.IEnumerable<object>)values).ToArray() : null,
                    Operation = operation
                };
        }

        /// <summary>
        /// Maps a value type to the type its JSON values convert into. SecuritySensitive becomes
        /// SecuritySensitiveData, SecurityIdentifier is handled as OctetString, and SearchFilter,
        /// Url and GlobalUid are handled as CaseExactString before falling through to the base
        /// mapping.
        /// </summary>
        protected override Type GetValueType(DirectoryValueType valueType)
        {
            if (valueType == DirectoryValueType.SecuritySensitive)
            {
                return typeof(SecuritySensitiveData);
            }

            if (valueType == DirectoryValueType.SecurityIdentifier)
            {
                valueType = DirectoryValueType.OctetString;
            }

            if (valueType == DirectoryValueType.SearchFilter ||
                valueType == DirectoryValueType.Url ||
                valueType == DirectoryValueType.GlobalUid)
            {
                valueType = DirectoryValueType.CaseExactString;
            }

            return base.GetValueType(valueType);
        }

        /// <summary>
        /// First tries to read propertyType as the enum. If that throws, it re-reads the raw string
        /// and accepts only DnString (which maps to DistinguishedName), CaseExactString,
        /// OctetString and UtcTime, compared case-insensitively.
        /// </summary>
        private static DirectoryValueType ReadValueType(JObject jObject)
        {
            try
            {
                return ReadPropertyValue(jObject, "propertyType", true, DirectoryValueType.Unknown);
            }
            catch (Exception)
            {
                // we cannot simply cast in case of invalid String or Int values 
                string valueType = ReadPropertyValue<string>(jObject, "propertyType", true, null);

                // Try to handle previous incorrectly serialized enum values 
                if (StringComparer.OrdinalIgnoreCase.Equals(valueType, "DnString"))
                {
                    return DirectoryValueType.DistinguishedName;
                }

                if (StringComparer.OrdinalIgnoreCase.Equals(valueType, "CaseExactString"))
                {
                    return DirectoryValueType.CaseExactString;
                }

                if (StringComparer.OrdinalIgnoreCase.Equals(valueType, "OctetString"))
                {
                    return DirectoryValueType.OctetString;
                }

                if (StringComparer.OrdinalIgnoreCase.Equals(valueType, "UtcTime"))
                {
                    return DirectoryValueType.UtcTime;
                }

                // Any other string rethrows the original exception with its stack intact, so an
                // unknown type fails the read.
                throw;
            }
        }

        /// <summary>
        /// Returns null both when "mask" is absent and when it cannot convert to an int, so a bad
        /// mask is ignored rather than failing deserialization.
        /// </summary>
        private static int? GetPropertyMask(JObject jObject)
        {
            JToken jMask = jObject.GetValue("mask", StringComparison.OrdinalIgnoreCase);
            if (jMask == null)
            {
                return null;
            }

            try
            {
                return jMask.ToObject<int>();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// A missing or JSON-null operation defaults to Set. A value that cannot convert to the
        /// enum is rethrown as a JsonSerializationException that names the field and keeps the
        /// original as the inner exception.
        /// </summary>
        private static DirectoryPropertyOperationType GetPropertyOperation(JObject jObject)
        {
            JToken jOperation = jObject.GetValue("operation", StringComparison.OrdinalIgnoreCase);
            if (jOperation == null || jOperation.Type == JTokenType.Null)
            {
                return DirectoryPropertyOperationType.Set;
            }

            try
            {
                return jOperation.ToObject<DirectoryPropertyOperationType>();
            }
            catch (Exception ex)
            {
                throw new JsonSerializationException("Invalid value for 'operation'.", ex);
            }
        }
    }
}
