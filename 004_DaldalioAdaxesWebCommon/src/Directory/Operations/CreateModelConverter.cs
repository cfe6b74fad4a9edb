/*
 * Json.NET converter that picks the concrete create model from the objectType property. "computer"
 * yields CreateComputerModel; any other value yields the base CreateDirectoryObjectModel. The
 * converter only reads; writing throws NotSupportedException.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Operations
{
    using System;
    using System.Globalization;
    using System.Net;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    using Daldalio.Adaxes.Web.Common.Resources;
    using Daldalio.Adaxes.Web.Common.Utils.Http;

    public class CreateModelConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(CreateDirectoryObjectModel);
        }

        public override bool CanWrite { get { return false; } }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            const string objectTypePropertyName = "objectType";

            JObject jObject = JObject.Load(reader);

            // The lookup ignores case, so "ObjectType" or "OBJECTTYPE" is also accepted.
            JToken objTypeToken = jObject.GetValue(objectTypePropertyName, StringComparison.OrdinalIgnoreCase);
            if (objTypeToken == null)
            {
                IJsonLineInfo lineInfo = jObject;
                // A missing property becomes a 400 Bad Request that reports the property name and
                // the object's line and position.
                throw new WebApiException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Strings.ErrorRequiredPropertyNotSpecifiedTemplate,
                        objectTypePropertyName,
                        lineInfo.LineNumber,
                        lineInfo.LinePosition),
                    HttpStatusCode.BadRequest);
            }

            string objType = objTypeToken.ToObject<string>();
            // Compared ignoring case. CanConvert is false for CreateComputerModel, so its
            // deserialization does not come back into this converter.
            if (StringComparer.OrdinalIgnoreCase.Equals(objType, "computer"))
            {
                return jObject.ToObject(typeof(CreateComputerModel), serializer);
            }

            // Deserializing into CreateDirectoryObjectModel with this converter still registered
            // would call ReadJson again on the same object. Removing the first instance from the
            // serializer's list prevents that, and the removal remains for any later use of the
            // same serializer.
            foreach (JsonConverter converter in serializer.Converters)
            {
                if (converter is CreateModelConverter)
                {
                    serializer.Converters.Remove(converter);
                    break;
                }
            }

            return jObject.ToObject(typeof(CreateDirectoryObjectModel), serializer);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
