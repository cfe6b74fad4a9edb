/*
 * Writes any exception to JSON as the data of its error result, and supports no reading back.
 */
using System;
using Newtonsoft.Json;
using Daldalio.Adaxes.Web.Core.Http;

namespace Daldalio.Adaxes.Web.Common.Http
{
    /// <remarks>
    /// Only one-way conversion is supported.
    /// </remarks>
    public class ExceptionJsonConverter : JsonConverter
    {
        /// <summary>
        /// Returning false means the serializer does not route deserialization through ReadJson.
        /// </summary>
        public override bool CanRead
        {
            get { return false; }
        }

        public override void WriteJson(
            JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (serializer == null)
            {
                throw new ArgumentNullException("serializer");
            }

            // A null value becomes a JSON null instead of being converted.
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            // The exception is turned into an error result, and only that result's Data is
            // serialized, never the exception object itself.
            var result = ((Exception)value).ToErrorResult();
            serializer.Serialize(writer, result.Data);
        }

        public override object ReadJson(
            JsonReader reader, Type objectType,
            object existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Any Exception subclass qualifies, for example ArgumentException.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return typeof(Exception).IsAssignableFrom(objectType);
        }
    }
}
