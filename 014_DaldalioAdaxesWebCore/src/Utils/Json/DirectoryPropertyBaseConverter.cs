/*
 * Base for Json.NET converters that read directory property objects out of request JSON. The
 * static helpers find the name and type fields by case-insensitive lookup. GetPropertyValues then
 * takes the type that GetPropertyType returned and builds a List<object> of values. It does this
 * by calling the subclass's AddValues with a CLR type chosen for each DirectoryPropertyType.
 * LogonHours is the exception: it is decoded here and never reaches AddValues. A missing name or
 * type field becomes a WebApiException with HTTP 400, while a missing values field gives null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Resources;

namespace Daldalio.Adaxes.Web.Core.Utils.Json
{
	/// <summary>
	/// Directory property base converter.
	/// </summary>
	/// <typeparam name="T">Converted type.</typeparam>
	public abstract class DirectoryPropertyBaseConverter<T> : JsonConverter<T>
	{
		/// <summary>
		/// Adds property values to collection.
		/// </summary>
		/// <param name="values">Collection of values.</param>
		/// <param name="valuesToken">Values.</param>
		protected abstract void AddValues<TValue>(List<object> values, JToken valuesToken);

		#region Protected methods
		/// <summary>
		/// Gets the property name from json structure.
		/// </summary>
		/// <param name="jObject">Json.</param>
		/// <param name="propertyName">Property name.</param>
		/// <returns>The property name.</returns>
		protected static string GetPropertyName(JObject jObject, string propertyName)
		{
			if (jObject == null)
			{
				throw new ArgumentNullException(nameof(jObject));
			}

			// The lookup ignores case, so both "name" and "Name" satisfy the field requested by
			// the caller.
			JToken nameToken = jObject.GetValue(propertyName, StringComparison.OrdinalIgnoreCase);

			if (nameToken == null)
			{
				// The error message carries the line number and position of the enclosing object,
				// so the client can find where the field was missing.
				IJsonLineInfo info = jObject;

				throw new WebApiException(
					string.Format(
						CultureInfo.CurrentCulture, Strings.ErrorRequiredPropertyNotSpecifiedTemplate, propertyName, info.LineNumber, info.LinePosition), HttpStatusCode.BadRequest);
			}

			// Json.NET converts a token of any kind to string here; the helper does not check the
			// token's JSON type.
			return nameToken.ToObject<string>();
		}

		/// <summary>
		/// Gets the property type from json structure.
		/// </summary>
		/// <param name="jObject">Json.</param>
		/// <param name="propertyTypeName">Property type name.</param>
		/// <returns>The property type.</returns>
		protected static DirectoryPropertyType GetPropertyType(JObject jObject, string propertyTypeName)
		{
			if (jObject == null)
			{
				throw new ArgumentNullException(nameof(jObject));
			}

			JToken nameToken = jObject.GetValue(propertyTypeName, StringComparison.OrdinalIgnoreCase);

			if (nameToken == null)
			{
				IJsonLineInfo info = jObject;

				throw new WebApiException(
					string.Format(
						CultureInfo.CurrentCulture, Strings.ErrorRequiredPropertyNotSpecifiedTemplate, propertyTypeName, info.LineNumber, info.LinePosition), HttpStatusCode.BadRequest);
			}

			// The token is converted to the enum by Json.NET. An unrecognised value throws from
			// that conversion, not as the 400 WebApiException above.
			return nameToken.ToObject<DirectoryPropertyType>();
		}

		/// <summary>
		/// Gets the property values from json structure.
		/// </summary>
		/// <param name="jObject">Json.</param>
		/// <param name="propertyType">Property type.</param>
		/// <param name="valueField">Value.</param>
		/// <returns>List of values.</returns>
		protected List<object> GetPropertyValues(JObject jObject, DirectoryPropertyType propertyType, string valueField)
		{
			if (jObject == null)
			{
				throw new ArgumentNullException(nameof(jObject));
			}

			JToken values = jObject.GetValue(valueField, StringComparison.OrdinalIgnoreCase);

			// An absent values field returns null, so callers can tell it apart from a field that
			// is present, which always returns a list.
			if (values == null)
			{
				return null;
			}

			List<object> valuesToSet = new List<object>();

			// The switch only chooses the generic argument for AddValues. All string-like
			// syntaxes, octet strings, images and SIDs share the string path.
			switch (propertyType)
			{
				case DirectoryPropertyType.DnString:
				case DirectoryPropertyType.CaseExactString:
				case DirectoryPropertyType.CaseIgnoreString:
				case DirectoryPropertyType.PrintableString:
				case DirectoryPropertyType.NumericString:
				case DirectoryPropertyType.DnWithBinary:
				case DirectoryPropertyType.DnWithString:
					AddValues<string>(valuesToSet, values);
					break;
				case DirectoryPropertyType.Boolean:
					AddValues<bool?>(valuesToSet, values);
					break;
				case DirectoryPropertyType.Integer:
					AddValues<int?>(valuesToSet, values);
					break;
				case DirectoryPropertyType.OctetString:
				case DirectoryPropertyType.Image:
					AddValues<string>(valuesToSet, values);
					break;
				case DirectoryPropertyType.SecuritySensitive:
					AddValues<SecuritySensitiveData>(valuesToSet, values);
					break;
				case DirectoryPropertyType.UtcTime:
					AddValues<DateTime?>(valuesToSet, values);
					break;
				case DirectoryPropertyType.LargeInteger:
					AddValues<LargeInteger>(valuesToSet, values);
					break;
				case DirectoryPropertyType.Timestamp:
					AddValues<Timestamp?>(valuesToSet, values);
					break;
				case DirectoryPropertyType.Guid:
					AddValues<Guid?>(valuesToSet, values);
					break;
				case DirectoryPropertyType.Sid:
					AddValues<string>(valuesToSet, values);
					break;
				case DirectoryPropertyType.UserParameters:
					AddValues<UserParametersValue>(valuesToSet, values);
					break;
				case DirectoryPropertyType.LogonHours:
					// Each LogonHours value must be a Base64 string and is stored as the decoded
					// byte array. Text that is not valid Base64 throws FormatException.
					foreach (string value in values.Values<string>())
					{
						valuesToSet.Add(Convert.FromBase64String(value));
					}

					break;
				// Any property type not listed above, including enum members added later, fails
				// with a JsonSerializationException that names the type.
				default:
					throw new JsonSerializationException(
						string.Format(CultureInfo.CurrentCulture, Strings.ErrorPropertyTypeNotSupportedTemplate, propertyType));
			}

			// The entries are whatever AddValues produced for the chosen type, or byte arrays in
			// the LogonHours case.
			return valuesToSet;
		}
		#endregion
	}
}
