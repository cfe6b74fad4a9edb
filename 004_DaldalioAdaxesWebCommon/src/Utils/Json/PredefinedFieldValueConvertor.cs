/*
 * Newtonsoft read-only converter that builds a PredefinedFieldValue from a JSON object's "type"
 * and "value" properties. Phone and Binary types are read as a BinaryClientValue and unwrapped to
 * its byte array. Every other type goes through the base value reader, whose AddValues override
 * here adds the whole token as one value. Only the first resulting value is used.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.ListView.Columns;
using Daldalio.Adaxes.Web.Core.Utils.Json;

namespace Daldalio.Adaxes.Web.Common.Utils.Json
{
	public class PredefinedFieldValueConvertor : DirectoryPropertyBaseConverter<PredefinedFieldValue>
	{
		public override void WriteJson(JsonWriter writer, PredefinedFieldValue value, JsonSerializer serializer)
		{
			throw new NotSupportedException();
		}

		public override PredefinedFieldValue ReadJson(JsonReader reader, Type objectType, PredefinedFieldValue existingValue, bool hasExistingValue, JsonSerializer serializer)
		{
			if (reader == null)
				throw new ArgumentNullException("reader");

			if (reader.TokenType == JsonToken.Null)
				return null;

			var jObject = JObject.Load(reader);

			var valueType = GetPropertyType(jObject, "type");

			IList<object> valueSet;
			const string ValuePropertyName = "value";

			if (valueType == DirectoryPropertyType.Phone || valueType == DirectoryPropertyType.Binary)
			{
				JToken valueToken = jObject.GetValue(ValuePropertyName, StringComparison.OrdinalIgnoreCase);
				BinaryClientValue binaryValue = valueToken.ToObject<BinaryClientValue>();
				// A JSON null value gives an empty byte array, so Phone and Binary fields never
				// carry a null data array.
				byte[] data = binaryValue == null ? new byte[0] : binaryValue.Data;
				valueSet = new List<object> { data };
			}
			else
			{
				valueSet = GetPropertyValues(jObject, valueType, ValuePropertyName);
			}

			// Only the first element is kept. Both branches put a single entry in the list.
			return new PredefinedFieldValue(valueType, valueSet[0]);
		}

		public override bool CanWrite => false;

		/// <summary>
		/// Converts the whole token as one value instead of iterating its children, so a scalar
		/// "value" yields exactly one list entry.
		/// </summary>
		protected override void AddValues<TValue>(List<object> values, JToken valueToken)
		{
			if (values == null)
			{
				throw new ArgumentNullException("values");
			}
			if (valueToken == null)
			{
				throw new ArgumentNullException("valueToken");
			}

			values.Add(valueToken.ToObject<TValue>());
		}
	}
}
