/*
 * Writes any exception as JSON by turning it into an error result and serializing that result's
 * Data with the caller's options. Reading JSON back into an exception throws
 * NotSupportedException.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Web.Core.Http;

namespace Daldalio.Adaxes.Web.Core.Utils.Json
{
	/// <summary>
	/// JSON serializer for a given type of exceptions.
	/// </summary>
	public class ExceptionJsonConverter : JsonConverter<Exception>
	{
		/// <inheritdoc />
		public override bool CanConvert(Type typeToConvert)
		{
			// Matches Exception and every derived type, so one converter covers all exceptions.
			return typeof(Exception).IsAssignableFrom(typeToConvert);
		}

		/// <inheritdoc />
		public override Exception Read(
			ref Utf8JsonReader reader,
			Type typeToConvert,
			JsonSerializerOptions options)
		{
			throw new NotSupportedException();
		}

		/// <inheritdoc />
		public override void Write(
			Utf8JsonWriter writer,
			Exception value,
			JsonSerializerOptions options)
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

			var errorResult = value.ToErrorResult();
			// Data is serialized as object, so the serializer writes it by its runtime type rather
			// than a declared type.
			JsonSerializer.Serialize<object>(writer, errorResult.Data, options);
		}
	}
}
