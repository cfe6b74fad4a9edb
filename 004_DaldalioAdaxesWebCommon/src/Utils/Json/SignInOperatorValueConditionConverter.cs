/*
 * Newtonsoft read-only converter that builds a sign-in condition comparing a directory attribute
 * with a value. ReadJson loads the JSON object and reads six parts. The id, comparison operator
 * and case flag are read by local helpers. The attribute name and the value type go through
 * base-class helpers, and the value is read through the base value reader according to its type.
 * The AddValues override adds the value token as a single entry, and only that first entry reaches
 * the condition. Writing is unsupported.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Conditions;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils.Json;

namespace Daldalio.Adaxes.Web.Common.Utils.Json
{
	public class SignInOperatorValueConditionConverter : DirectoryPropertyBaseConverter<WebUISignInAttrOperatorValueCondition>
	{
		public override void WriteJson(JsonWriter writer, WebUISignInAttrOperatorValueCondition value, JsonSerializer serializer)
		{
			throw new NotSupportedException();
		}

		public override WebUISignInAttrOperatorValueCondition ReadJson(JsonReader reader, Type objectType, WebUISignInAttrOperatorValueCondition existingValue, bool hasExistingValue, JsonSerializer serializer)
		{
			if (reader == null)
				throw new ArgumentNullException("reader");

			if (reader.TokenType == JsonToken.Null)
				return null;

			var jObject = JObject.Load(reader);

			// A missing "id" key gives an empty string rather than null.
			string id = GetId(jObject);
			string attributeName = GetPropertyName(jObject, "attributeName");
			var comparisonOperator = GetComparisonOperator(jObject);
			var valueType = GetPropertyType(jObject, "valueType");
			// The value is converted according to the valueType read just before, so "valueType"
			// must be present for "value" to be typed correctly.
			List<object> valueSet = GetPropertyValues(jObject, valueType, "value");
			var caseSensitive = GetCaseSensitive(jObject);
			return new WebUISignInAttrOperatorValueCondition(id, attributeName, comparisonOperator, valueSet[0], valueType, caseSensitive);
		}

		public override bool CanWrite => false;

		/// <summary>
		/// Adds the whole token as one converted value, which is why valueSet[0] above holds the
		/// complete condition value.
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

		private static string GetId(JObject jObject)
		{
			JToken idToken = jObject.GetValue("id", StringComparison.OrdinalIgnoreCase);
			if (idToken == null)
			{
				return "";
			}
			return idToken.ToObject<string>();
		}

		private static ADM_COMPARISONOPERATOR_ENUM GetComparisonOperator(JObject jObject)
		{
			JToken comparisonToken = jObject.GetValue("comparisonOperator", StringComparison.OrdinalIgnoreCase);
			// The enum is read from whatever JSON value Newtonsoft accepts for
			// ADM_COMPARISONOPERATOR_ENUM, whether a name or a number.
			return comparisonToken.ToObject<ADM_COMPARISONOPERATOR_ENUM>();
		}

		/// <summary>
		/// A missing "caseSensitive" key means a case-insensitive comparison.
		/// </summary>
		private static bool GetCaseSensitive(JObject jObject)
		{
			JToken caseSensitiveToken = jObject.GetValue("caseSensitive", StringComparison.OrdinalIgnoreCase);
			if (caseSensitiveToken == null)
			{
				return false;
			}
			return caseSensitiveToken.ToObject<bool>();
		}
	}
}
