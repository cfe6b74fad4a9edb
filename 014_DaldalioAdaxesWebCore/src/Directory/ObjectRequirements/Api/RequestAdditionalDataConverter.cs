/*
 * A Json.NET converter that only reads: it turns a JSON null into null, a JSON object into a
 * string-keyed dictionary, and any other token into the reader's current scalar value.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.Directory.ObjectRequirements.Api
{
	public class RequestAdditionalDataConverter : JsonConverter
	{
		/// <summary>
		/// Returning false makes Json.NET fall back to its default writing for values this
		/// converter is attached to, so WriteJson below is not reached through the serializer.
		/// </summary>
		public override bool CanWrite
		{
			get { return false; }
		}


		public override bool CanConvert(Type objectType)
		{
			return true;
		}


		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			throw new NotSupportedException();
		}


		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			ExceptionHelper.ThrowIfNull(reader, "reader");
			ExceptionHelper.ThrowIfNull(objectType, "objectType");
			ExceptionHelper.ThrowIfNull(serializer, "serializer");

			// A JSON null becomes a null reference whatever the target type is.
			if (reader.TokenType == JsonToken.Null)
				return null;
			
			// The whole object is read into a Dictionary<string, object>, so property names become
			// keys and the serializer decides how each nested value is typed.
			if (reader.TokenType == JsonToken.StartObject)
				return serializer.Deserialize<Dictionary<string, object>>(reader);

			// Any other token yields the raw value the reader already holds, such as a string,
			// number or boolean.
			return reader.Value;
		}
	}
}
