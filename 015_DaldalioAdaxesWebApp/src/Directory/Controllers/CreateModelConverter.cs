using System;
using System.Net;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Daldalio.Adaxes.Web.App.Directory.Api;
using Daldalio.Adaxes.Web.App.Directory.Dal;
using Daldalio.Adaxes.Web.Common.Resources;
using Daldalio.Adaxes.Web.Core.Common.Errors;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers
{
    /// <summary>
    /// A converter for <see cref="CreateDirectoryObjectRequest"/>.
    /// </summary>
    public class CreateModelConverter : JsonConverter
    {
        #region JsonConverter implementation

        /// <summary>
        /// Determines whether the converter can convert the specified object type
        /// </summary>
        /// <param name="objectType">The type of the object.</param>
        /// <returns>True if the type is supported; otherwise false</returns>
        public override bool CanConvert(Type objectType)
        {
            // We only support deserializing, so we choose to handle the
            // specific model request that we need to handle, and no more.
            return (objectType == typeof(CreateDirectoryObjectRequest));
        }

        /// <summary>
        /// Returning false makes Json.NET skip this converter when serializing, so WriteJson is
        /// never reached and default serialization applies.
        /// </summary>
        public override bool CanWrite
        {
            get
            {
                // If serializing is required, the correct JsonSerializer.Serialize
                // constructor can be called, omitting this converter, then the default
                // serializer is used
                return false;
            }
        }

        /// <summary>
        /// Reads JSON representation to .NET strongly-typed object
        /// </summary>
        /// <param name="reader">JSON reader to read from</param>
        /// <param name="objectType">Type of the object</param>
        /// <param name="existingValue">Object that is already created and has values
        /// populated with current values (optional)</param>
        /// <param name="serializer">Request serializer</param>
        /// <returns>Strongly-typed converted object</returns>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            if (serializer == null)
            {
                throw new ArgumentNullException("serializer");
            }

            // The check below only tests that the property is present. Matching ignores case, so
            // "ObjectType" also passes. An explicit JSON null yields a null token rather than C#
            // null and also passes.
            const string objectTypeProperty = "objectType";

            // Parse plain JSON
            JObject plainJson = JObject.Load(reader);            
            // Perform manual validation
            if (plainJson.GetValue(objectTypeProperty, StringComparison.OrdinalIgnoreCase) == null)
            {
                // The line and position go into the error message so the client can locate the
                // object in the request body.
                IJsonLineInfo loc = plainJson;

                throw new WebApiException(
                    string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.ErrorRequiredPropertyNotSpecifiedTemplate, objectTypeProperty, loc.LineNumber, loc.LinePosition),
                    HttpStatusCode.BadRequest);
            }
            // Workaround if there is THIS converter in the request serializer
            foreach (JsonConverter converter in serializer.Converters)
            {
                // Without removing itself, ToObject below would call this converter again and
                // recurse without end. The break must follow Remove, because continuing the
                // foreach over a changed list throws.
                if (converter is CreateModelConverter)
                {
                    serializer.Converters.Remove(converter);
                    break;
                }
            }

            // Always produces CreateDirectoryObjectRequest, whatever objectType was passed in.
            return plainJson.ToObject(typeof(CreateDirectoryObjectRequest), serializer);
        }

        /// <summary>
        /// Writes the JSON representation of the object.
        /// </summary>
        /// <param name="writer">JSON writer to write to</param>
        /// <param name="value">Object</param>
        /// <param name="serializer">JSON Serializer</param>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // We don't support serializing.
            throw new NotSupportedException();
        }

        #endregion
    }
}
