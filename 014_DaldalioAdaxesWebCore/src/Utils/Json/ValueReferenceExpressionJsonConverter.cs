/*
 * Serializes a ValueReferenceExpression as an object holding an "items" array and, under
 * "expression", the expression's string form. Items go back through the serializer, so their own
 * converters and the contract resolver apply. Deserialization is not supported.
 */
using System;

using Newtonsoft.Json;

using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Web.Core.Utils.Json
{
	public class ValueReferenceExpressionJsonConverter : JsonConverter
	{
		/// <inheritdoc/>
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			// A null value writes nothing and returns before the argument checks run.
			if (value == null)
			{
				return;
			}

			if (writer == null)
			{
				throw new ArgumentNullException(nameof(writer));
			}

			if (serializer == null)
			{
				throw new ArgumentNullException(nameof(serializer));
			}

			// The direct cast relies on CanConvert, which accepts exactly ValueReferenceExpression
			// and no subclasses.
			var expression = (ValueReferenceExpression)value;

			// Write external container start
			writer.WriteStartObject();

			// Place items
			writer.WritePropertyName("items");
			writer.WriteStartArray();
			// An expression with no items still writes an empty array.
			foreach (var item in expression.Items)
			{
				serializer.Serialize(writer, item);
			}
			writer.WriteEndArray();

			// Place expression
			writer.WritePropertyName("expression");
			// Written after the items, so "expression" always follows "items" in the output.
			writer.WriteValue(expression.ToString());

			// Write external container end
			writer.WriteEndObject();
		}

		/// <inheritdoc/>
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			throw new NotSupportedException();
		}

		/// <inheritdoc/>
		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(ValueReferenceExpression);
		}

		/// <inheritdoc/>
		public override bool CanRead => false;

		/// <inheritdoc/>
		public override bool CanWrite => true;
	}
}
