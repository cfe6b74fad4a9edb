using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Daldalio.Adaxes.Web.App.Directory.Api;
using Daldalio.Adaxes.Web.Common.Resources;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory.Api;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers
{
    /// <summary>
    /// Provides JSON deserialization of <see cref="CreateDirectoryObjectRequest"/> instances.
    /// </summary>
    public class CreateDirectoryObjectRequestJsonConverter : JsonConverter
    {
        /// <summary>
        /// Determines whether this instance can convert the specified object type.
        /// </summary>
        /// <param name="objectType">Type of the object.</param>
        /// <returns>
        /// <see langword="true" /> if the converter can convert the specified object type; otherwise, <see langword="false" />.
        /// </returns>
        public override bool CanConvert(Type objectType)
        {
            // Only the exact request type is claimed; derived types are not handled by this
            // converter.
            return objectType == typeof(CreateDirectoryObjectRequest);
        }

        /// <summary>
        /// Gets a value indicating whether this instance can write.
        /// </summary>
        /// <value><see langword="true" /> if this instance can write; otherwise, <see langword="false" />.</value>
        public override bool CanWrite => false;

        /// <summary>
        /// Reads the JSON.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="existingValue">The existing value.</param>
        /// <param name="serializer">The serializer.</param>
        /// <returns>The object value.</returns>
        /// <exception cref="System.ArgumentNullException">reader, serializer.</exception>
        /// <exception cref="WebApiException"></exception>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader == null) throw new ArgumentNullException(nameof(reader));
            if (serializer == null) throw new ArgumentNullException(nameof(serializer));

            const string typeFieldName = "objectType";
            // Loading the whole object first lets the type field be checked before any binding and
            // keeps line info for the error message.
            JObject jObject = JObject.Load(reader);
            // The field name is matched case-insensitively, so "ObjectType" and "objecttype" both
            // count.
            JToken typeField = jObject.GetValue(typeFieldName, StringComparison.OrdinalIgnoreCase);
            // Type field is required
            if (typeField == null)
            {
                IJsonLineInfo lineInfo = jObject;
                string errorMsg = string.Format(
                                      CultureInfo.CurrentCulture,
                                      Strings.ErrorRequiredPropertyNotSpecifiedTemplate,
                                      typeFieldName,
                                      lineInfo.LineNumber,
                                      lineInfo.LinePosition);
                // A missing type field is reported as 400 Bad Request with its line and position.
                throw new WebApiException(errorMsg, System.Net.HttpStatusCode.BadRequest);
            }

            // Remove this converter from serializer, since we delegate generalized deserialization to embedded objects
            foreach (JsonConverter converter in serializer.Converters)
            {
                // Without this removal, ToObject would call back into ReadJson for the same type
                // and recurse without end.
                if (converter is CreateDirectoryObjectRequestJsonConverter)
                {
                    serializer.Converters.Remove(converter);
                    // Only the first matching converter is removed, and leaving the loop here
                    // stops the enumeration right after the collection is modified.
                    break;
                }
            }

            // Create polymorphic object
            object retVal = jObject.ToObject(typeof(CreateDirectoryObjectRequest), serializer);

            return retVal;
        }

        /// <summary>
        /// Writes the JSON.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="value">The value.</param>
        /// <param name="serializer">The serializer.</param>
        /// <exception cref="System.NotSupportedException">Writing is not supported.</exception>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // CanWrite is false, so the serializer does not call this converter for writing.
            throw new NotSupportedException();
        }
    }
}
