/*
 * Base for read-only JSON.NET converters that turn JSON tokens into directory values; writing is
 * switched off and throws NotSupportedException. ToDirectoryValue and ToDirectoryValues first map
 * a DirectoryValueType to a CLR type through GetValueType, then convert each token through
 * ToDirectoryValueCore, and derived converters can override both steps. ReadPropertyValue is a
 * helper for pulling typed properties from an already loaded JObject.
 */
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Mime;

namespace Daldalio.Adaxes.Models.Directory
{
	public abstract class DirectoryPropertyValueJsonConverterBase<T>
		: JsonConverter<T>
	{
		public override bool CanWrite
		{
			get { return false; }
		}

		public override void WriteJson(JsonWriter writer, T value, JsonSerializer serializer)
		{
			throw new NotSupportedException();
		}

		protected object ToDirectoryValue(JToken token, DirectoryValueType valueType)
		{
			if (token == null)
				throw new ArgumentNullException(nameof(token));

			var valueTypeAsType = GetValueType(valueType);

			return ToDirectoryValueCore(token, valueTypeAsType);
		}

		protected object[] ToDirectoryValues(JArray token, DirectoryValueType valueType)
		{
			if (token == null)
				throw new ArgumentNullException(nameof(token));

			// An empty array yields null rather than an empty array, so callers get the same
			// result for no values as for an absent value.
			if (token.Count == 0)
				return null;

			var valueTypeAsType = GetValueType(valueType);

			// NOTE: token.Values() is not suitable because token.Value<byte[]>() does not properly handle values with escaped slashes
			var values = token
				.Select(itemToken => ToDirectoryValueCore(itemToken, valueTypeAsType))
				.ToArray();

			return values;
		}

		protected virtual object ToDirectoryValueCore(JToken token, Type valueType)
		{
			ExceptionHelper.ThrowIfNull(token, nameof(token));
			ExceptionHelper.ThrowIfNull(valueType, nameof(valueType));

			// A blob sent as a JSON string is converted to bytes by JSON.NET (base64), then
			// wrapped with its byte count as Size and a MIME type detected from the content.
			if (valueType == typeof(BinaryBlobDto) && token.Type == JTokenType.String)
			{
				var tokenValue = token.ToObject<byte[]>();

				if (tokenValue == null)
					return null;

				return new BinaryBlobDto
				{
					Data = tokenValue,
					Size = tokenValue.Length,
					Type = MimeTypes.ConvertToString(MimeParser.Detect(tokenValue))
				};
			}

			// Every other type, and blobs sent as non-string tokens such as objects, go through
			// plain JSON.NET conversion.
			var value = token.ToObject(valueType);

			return value;
		}

		protected static TValue ReadPropertyValue<TValue>(JObject jObject, string propertyName, bool required = false, TValue defaultValue = default(TValue))
		{
			if (jObject == null)
				throw new ArgumentNullException(nameof(jObject));

			ExceptionHelper.ThrowIfNullOrEmpty(propertyName, nameof(propertyName));

			// The lookup ignores case, so "objectType" and "ObjectType" both match.
			var jValue = jObject.GetValue(propertyName, StringComparison.OrdinalIgnoreCase);

			// Only an absent property lands here; a property present with JSON null is a non-null
			// token and goes to ToObject instead of returning defaultValue.
			if (jValue == null)
			{
				if (required)
				{
					// JObject exposes its source line and position, so the error can point at the
					// object that lacks the property.
					var lineInfo = (IJsonLineInfo)jObject;
					throw new JsonException(string.Format(CultureInfo.CurrentCulture,
						Strings.ErrorRequiredPropertyNotSpecifiedTemplate, propertyName, lineInfo.LineNumber, lineInfo.LinePosition));
				}

				return defaultValue;
			}

			var value = jValue.ToObject<TValue>();

			return value;
		}

		protected virtual Type GetValueType(DirectoryValueType valueType)
		{
			switch (valueType)
			{
				case DirectoryValueType.DN:
					return typeof(DirectoryObjectKey);
				case DirectoryValueType.String:
					return typeof(string);
				case DirectoryValueType.Boolean:
					return typeof(bool);
				case DirectoryValueType.Integer:
					return typeof(int);
				case DirectoryValueType.Binary:
					return typeof(byte[]);
				case DirectoryValueType.BinaryBlob:
					return typeof(BinaryBlobDto);
				case DirectoryValueType.DateTime:
					return typeof(DateTime);
				case DirectoryValueType.LargeInteger:
					return typeof(LargeIntegerDto);
				case DirectoryValueType.Timestamp:
					return typeof(TimestampDto);
				case DirectoryValueType.Guid:
					return typeof(Guid);
				// SIDs are read as plain strings, the same as String values.
				case DirectoryValueType.Sid:
					return typeof(string);
				case DirectoryValueType.UserParameters:
					return typeof(UserParametersDto);
				case DirectoryValueType.M365Licenses:
					return typeof(M365LicensesValueDto);
				case DirectoryValueType.MembershipRules:
					return typeof(MembershipRulesValueDto);
				case DirectoryValueType.RecurrencePattern:
					return typeof(RecurrencePatternDto);
				default:
					// Any value type without a mapping fails the whole conversion rather than
					// falling back to a default type.
					throw new JsonSerializationException(string.Format(CultureInfo.CurrentCulture,
						Strings.ErrorPropertyTypeNotSupportedTemplate, valueType));
			}
		}
	}
}
