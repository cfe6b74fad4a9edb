/*
 * Writes a ValueReferenceExpression as an object with an "items" array and an "expression" string
 * taken from ToString. Each item is serialized by the caller's serializer. Reading is not
 * supported, so CanRead is false.
 */
using System;
using Newtonsoft.Json;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Web.Common.Utils.Json
{
	public class ValueReferenceExpressionConverter : JsonConverter
	{
		public override void WriteJson(JsonWriter writer, Object value, JsonSerializer serializer)
		{
			if (value == null)
				return;
			var source = (ValueReferenceExpression) value;
			writer.WriteStartObject();
			writer.WritePropertyName("items");
			writer.WriteStartArray();
			// Items go through the serializer, so any converters registered for the item type
			// apply to them.
			foreach (ValueReferenceExpressionItem item in source.Items)
				serializer.Serialize(writer, item);
			writer.WriteEndArray();
			writer.WritePropertyName("expression");
			writer.WriteValue(source.ToString());
			writer.WriteEndObject();
		}

		public override Object ReadJson(JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer)
		{
			throw new NotSupportedException();
		}

		public override Boolean CanConvert(Type objectType)
		{
			return objectType == typeof (ValueReferenceExpression);
		}

		public override Boolean CanRead
		{
			get { return false; }
		}

		public override Boolean CanWrite
		{
			get { return true; }
		}
	}
}
