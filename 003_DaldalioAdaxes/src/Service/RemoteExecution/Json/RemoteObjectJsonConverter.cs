/*
 * Writes a remote object as a single GUID string and reads it back, leaving storage and lookup to
 * the context the provider returns. In JsonServiceApiSerializer the provider reads an AsyncLocal
 * that is set only while Serialize or Deserialize runs. The converter therefore has a context only
 * inside those calls.
 */
using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Service.RemoteExecution.Json
{
    /// <summary>
    /// Implements a base converter for remote objects.
    /// </summary>
    /// <typeparam name="T">Remote object type to be serialized or deserialized.</typeparam>
    public class RemoteObjectJsonConverter<T> : JsonConverter<T>
    {
        private readonly Func<IJsonSerializationContext> contextProvider;

        internal RemoteObjectJsonConverter(Func<IJsonSerializationContext> contextProvider)
        {
            this.contextProvider = contextProvider;
        }

        /// <inheritdoc/>
        public override T? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            string? guidString = reader.GetString();
            if (guidString == null)
            {
                // A JSON null yields default(T) without touching the context.
                return default;
            }

            // The Guid constructor throws FormatException for text that is not a GUID.
            Guid id = new Guid(guidString);
            return (T)this.contextProvider().GetRegisteredObject(id, typeToConvert);
        }

        /// <inheritdoc/>
        public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
        {
            ExceptionHelper.ThrowIfNull(writer, nameof(writer));

            Guid id = this.contextProvider().RegisterRemoteObject(value, typeof(T));
            // The "D" format writes 32 hex digits in hyphenated groups with no braces, which the
            // Guid string constructor in Read accepts.
            writer.WriteStringValue(id.ToString("D", CultureInfo.InvariantCulture));
        }
    }
}
