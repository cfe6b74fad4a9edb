using System;
using System.Globalization;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Resources;

namespace Daldalio.Adaxes.Web.Core.Utils.Json
{
	/// <summary>
	/// Custom JSON converter for serialization and deserialization of classes containing objects of abstract class as a property.
	/// </summary>
	public abstract class AbstractClassConverter<TBase, TEnum> : JsonConverter where TEnum : struct
	{
		/// <summary>
		/// The property which determines the type of the raw json-string.
		/// </summary>
		protected abstract string PropertyName
		{
			get;
		}

		/// <summary>
		/// Returns greatly derivative type by base type and its type identifier.
		/// </summary>
		/// <param name="typeId">Identifier of type.</param>
		protected abstract Type TryDetermineType(TEnum typeId);

		#region JsonConverter

		/// <summary>
		/// Writes the JSON representation of the object.
		/// </summary>
		/// <param name="writer"><see cref="JsonWriter"/> which writes the value.</param>
		/// <param name="value">The value.</param>
		/// <param name="serializer">The calling serializer.</param>
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Determines whether this instance can convert the specified object type.
		/// </summary>
		/// <param name="objectType">Type of the object.</param>
		/// <returns>
		///   <c>true</c> if this instance can convert the specified object type; otherwise, <c>false</c>.
		/// </returns>
		public override bool CanConvert(Type objectType)
		{
			// Matches only the exact base type, so derived types are read normally without this
			// converter; this also prevents recursion in ToObject.
			return typeof(TBase) == objectType;
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="JsonConverter"/> can write JSON.
		/// </summary>
		/// <value><c>true</c> if this <see cref="JsonConverter"/> can write JSON; otherwise, <c>false</c>.</value>
		public override bool CanWrite => false;

		/// <summary>
		/// Reads the JSON representation of the object.
		/// </summary>
		/// <param name="reader"><see cref="JsonReader"/> to read from.</param>
		/// <param name="objectType">Type of the object.</param>
		/// <param name="existingValue">The existing value of object being read.</param>
		/// <param name="serializer">The calling serializer.</param>
		/// <returns>The object value.</returns>
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			if (reader == null)
			{
				throw new ArgumentNullException(nameof(reader));
			}

			// A JSON null maps to null without needing the type field.
			if (reader.TokenType == JsonToken.Null)
			{
				return null;
			}

			JObject jsonObject = JObject.Load(reader);
			Type determinedType = DetermineType(jsonObject);

			// Passing the calling serializer keeps its settings and converters for the concrete
			// type.
			var res = jsonObject.ToObject(determinedType, serializer);

			return res;
		}

		/// <summary>
		/// Determines the type of the item by the specified item type identifier.
		/// </summary>
		/// <param name="jObject">Json token.</param>
		/// <returns>The type of the item.</returns>
		protected Type DetermineType(JObject jObject)
		{
			if (jObject == null)
			{
				throw new ArgumentNullException(nameof(jObject));
			}

			JToken typeToken = jObject.GetValue(PropertyName, StringComparison.OrdinalIgnoreCase);
			if (typeToken == null)
			{
				IJsonLineInfo info = jObject;

				throw new WebApiException(
					string.Format(
						CultureInfo.CurrentCulture, Strings.ErrorRequiredPropertyNotSpecifiedTemplate, PropertyName, info.LineNumber, info.LinePosition), HttpStatusCode.BadRequest);
			}

			// Fails with a serialization error if the value cannot be converted to TEnum.
			TEnum id = typeToken.ToObject<TEnum>();
			Type determinedType = TryDetermineType(id);

			// A valid enum value with no mapped type is reported as 400 Bad Request showing the
			// received value.
			if (determinedType == null)
			{
				IJsonLineInfo info = typeToken;

				throw new WebApiException(
					string.Format(
						CultureInfo.CurrentCulture, Strings.ErrorInvalidPropertyValueTemplate, typeToken.Value<string>(), PropertyName, info.LineNumber, info.LinePosition), HttpStatusCode.BadRequest);
			}

			return determinedType;
		}
		#endregion
	}
}
