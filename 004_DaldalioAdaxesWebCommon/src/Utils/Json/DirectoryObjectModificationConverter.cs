/*
 * Newtonsoft read-only converter that turns a JSON object into a DirectoryPropertyModification.
 * ReadJson loads the whole object, then uses base-class helpers for the property type, name and
 * values, and local helpers for the operation and the optional mask. Which constructor overload is
 * used depends on the mask. The AddValues override treats the values token as an array and
 * converts each element to the typed value. Writing is unsupported: CanWrite is false and
 * WriteJson throws.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils.Json;

namespace Daldalio.Adaxes.Web.Common.Utils.Json
{
	public class DirectoryObjectModificationConverter : DirectoryPropertyBaseConverter<DirectoryPropertyModification>
	{
		public override void WriteJson(JsonWriter writer, DirectoryPropertyModification value, JsonSerializer serializer)
		{
			throw new NotSupportedException();
		}

		public override DirectoryPropertyModification ReadJson(JsonReader reader, Type objectType, DirectoryPropertyModification existingValue, bool hasExistingValue, JsonSerializer serializer)
		{
			if (reader == null)
				throw new ArgumentNullException("reader");

			// A JSON null becomes a null modification, and no object is loaded.
			if (reader.TokenType == JsonToken.Null)
				return null;

			// Loads the complete object and advances the reader past it, so every later lookup
			// works on the in-memory JObject.
			var jObject = JObject.Load(reader);

			var propertyType = GetPropertyType(jObject, "propertyType");
			var propertyName = GetPropertyName(jObject, "propertyName");
			var values = (List<object>)GetPropertyValues(jObject, propertyType, "values");
			var operation = GetPropertyOperation(jObject);
			var mask = GetPropertyMask(jObject);

			// A mask is passed only when it is present and non-zero. "mask": 4 uses the masked
			// overload with 4. A missing mask, "mask": 0, or a value that cannot be converted
			// (which yields null) all use the overload without a mask.
			if (mask.HasValue && mask.Value != 0)
			{
				return new DirectoryPropertyModification(propertyName, propertyType, values, mask.Value, operation);
			}

			return new DirectoryPropertyModification(propertyName, propertyType, values, operation);
		}

		public override bool CanWrite => false;

		/// <summary>
		/// Appends one converted entry per child of the token. [1, 2] read as int adds 1 and 2, and
		/// an empty array adds nothing.
		/// </summary>
		protected override void AddValues<TValue>(List<object> values, JToken valuesToken)
		{
			if (values == null)
			{
				throw new ArgumentNullException("values");
			}

			if (valuesToken == null)
			{
				throw new ArgumentNullException("valuesToken");
			}

			foreach (JToken item in valuesToken.Children())
			{
				values.Add(item.ToObject<TValue>());
			}
		}

		/// <summary>
		/// Looks up the key without regard to case. Any conversion failure is swallowed and returns
		/// null, so a bad mask is ignored rather than failing the read.
		/// </summary>
		private static int? GetPropertyMask(JObject jObject)
		{
			JToken valueToken = jObject.GetValue("mask", StringComparison.OrdinalIgnoreCase);
			if (valueToken == null)
			{
				return null;
			}
			try
			{
				return valueToken.ToObject<int>();
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// A missing or null operation defaults to Replace; an unreadable operation fails the read.
		/// </summary>
		private static DirectoryPropertyModificationOperationType GetPropertyOperation(JObject jObject)
		{
			JToken operationToken = jObject.GetValue("operation", StringComparison.OrdinalIgnoreCase);
			if (operationToken == null || operationToken.Type == JTokenType.Null)
			{
				return DirectoryPropertyModificationOperationType.Replace;
			}
			try
			{
				return operationToken.ToObject<DirectoryPropertyModificationOperationType>();
			}
			catch (Exception ex)
			{
				// Wraps the conversion error in a JsonSerializationException, keeping the original
				// as the inner exception.
				throw new JsonSerializationException("Invalid value for 'operation'.", ex);
			}
		}
	}
}
