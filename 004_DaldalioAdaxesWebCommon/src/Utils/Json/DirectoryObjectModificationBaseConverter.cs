/*
 * Shared helpers for JSON converters that read directory object modifications. Required name and
 * type fields are read from a JObject with a case-insensitive lookup. GetPropertyValues then turns
 * the value field into a list of typed objects, choosing the element type from the property name
 * or type. Derived converters supply AddValues, which does the actual conversion for each chosen
 * type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Resources;
using Daldalio.Adaxes.Web.Common.Utils.Http;

namespace Daldalio.Adaxes.Web.Common.Utils.Json
{
	public abstract class DirectoryObjectModificationBaseConverter : JsonConverter
	{
		/// <summary>
		/// Matches the field ignoring case, so "Name" and "name" both work. When the field is
		/// absent it throws a 400 WebApiException naming the field and giving the JSON line and
		/// position of the enclosing object.
		/// </summary>
		protected string GetPropertyName(JObject jObject, string propertyName)
		{
			var name = jObject.GetValue(propertyName, StringComparison.OrdinalIgnoreCase);
			if (name == null)
			{
				IJsonLineInfo lineInfo = jObject;
				var message = string.Format(CultureInfo.CurrentCulture,
					Strings.ErrorRequiredPropertyNotSpecifiedTemplate,
					propertyName, lineInfo.LineNumber, lineInfo.LinePosition);
				throw new WebApiException(message, HttpStatusCode.BadRequest);
			}

			return name.ToObject<string>();
		}

		protected DirectoryPropertyType GetPropertyType(JObject jObject, string propertyTypeName)
		{
			var name = jObject.GetValue(propertyTypeName, StringComparison.OrdinalIgnoreCase);
			if (name == null)
			{
				IJsonLineInfo lineInfo = jObject;
				var message = string.Format(CultureInfo.CurrentCulture,
					Strings.ErrorRequiredPropertyNotSpecifiedTemplate,
					propertyTypeName, lineInfo.LineNumber, lineInfo.LinePosition);
				throw new WebApiException(message, HttpStatusCode.BadRequest);
			}

			return name.ToObject<DirectoryPropertyType>();
		}

		/// <summary>
		/// Unlike the two lookups above, the value field is matched case-sensitively. An absent
		/// field gives null, which callers can tell apart from an empty list.
		/// </summary>
		protected List<object> GetPropertyValues(JObject jObject, DirectoryPropertyType propertyType, string propertyName, string valueField)
		{
			var valuesToken = jObject.GetValue(valueField);
			if (valuesToken == null)
			{
				return null;
			}

			var values = new List<object>();

			// special cases
			if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, "objectGuid"))
			{
				AddValues<string>(values, valuesToken);
				return values;
			}

			if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, "userParameters"))
			{
				AddValues<UserParametersValue>(values, valuesToken);
				return values;
			}

			switch (propertyType)
			{
				case DirectoryPropertyType.DnString:
				case DirectoryPropertyType.CaseExactString:
				case DirectoryPropertyType.CaseIgnoreString:
				case DirectoryPropertyType.PrintableString:
				case DirectoryPropertyType.NumericString:
				case DirectoryPropertyType.DnWithBinary:
				case DirectoryPropertyType.DnWithString:
					AddValues<string>(values, valuesToken);
					break;

				case DirectoryPropertyType.Boolean:
					AddValues<bool?>(values, valuesToken);
					break;

				case DirectoryPropertyType.Integer:
					AddValues<int?>(values, valuesToken);
					break;

				// Each value must be a Base64 string and is stored as decoded bytes; malformed
				// input makes FromBase64String throw FormatException.
				case DirectoryPropertyType.OctetString:
					foreach (string value in valuesToken.Values<string>())
					{
						values.Add(Convert.FromBase64String(value));
					}
					break;

				case DirectoryPropertyType.SecuritySensitive:
					AddValues<AccessControl.SecuritySensitiveData>(values, valuesToken);
					break;

				case DirectoryPropertyType.UtcTime:
					AddValues<DateTime>(values, valuesToken);
					break;

				case DirectoryPropertyType.LargeInteger:
					AddValues<LargeInteger>(values, valuesToken);
					break;

				default:
					throw new WebApiException(string.Format("Property type '{0}' is not supported", propertyType));
			}

			return values;
		}

		/// <summary>
		/// Derived converters turn the token into items of T and append them to values; every
		/// branch except OctetString relies on this.
		/// </summary>
		protected abstract void AddValues<T>(List<object> values, JToken valuesToken);
	}
}
