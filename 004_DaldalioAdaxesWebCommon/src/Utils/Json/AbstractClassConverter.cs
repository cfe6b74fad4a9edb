/*
 * Reads polymorphic JSON for the base type TBase. ReadJson loads the whole object, and
 * DetermineType finds the discriminator property named by PropertyName, matching it
 * case-insensitively. It converts that value to TEnum and asks the subclass's TryDetermineType for
 * the concrete type, then deserializes the object as that type with the same serializer. A missing
 * discriminator, or one the subclass does not map, becomes a WebApiException with BadRequest.
 * Writing is not supported.
 */
using System;
using System.Globalization;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Daldalio.Adaxes.Web.Common.Resources;
using Daldalio.Adaxes.Web.Common.Utils.Http;

namespace Daldalio.Adaxes.Web.Common.Utils.Json
{
	public abstract class AbstractClassConverter<TBase, TEnum> : JsonConverter
		where TEnum : struct
	{
		protected abstract String PropertyName { get; }

		protected abstract Type TryDetermineType(TEnum typeId);

		public override void WriteJson(JsonWriter writer, Object value, JsonSerializer serializer)
		{
			throw new NotSupportedException();
		}

		public override Boolean CanConvert(Type objectType)
		{
			// Only TBase itself matches, so deserializing as the concrete subclass through
			// ToObject does not come back into this converter.
			return typeof (TBase) == objectType;
		}

		public override Boolean CanWrite
		{
			get { return false; }
		}

		public override Object ReadJson(JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer)
		{
			if (reader.TokenType == JsonToken.Null)
				return null;
			var jObject = JObject.Load(reader);
			var type = DetermineType(jObject);
			return jObject.ToObject(type, serializer);
		}

		protected Type DetermineType(JObject jObject)
		{
			var typeProp = jObject.GetValue(PropertyName, StringComparison.OrdinalIgnoreCase);
			if (typeProp == null)
				throw new WebApiException(
					String.Format(
						CultureInfo.CurrentCulture,
						Strings.ErrorRequiredPropertyNotSpecifiedTemplate,
						PropertyName,
						((IJsonLineInfo) jObject).LineNumber,
						((IJsonLineInfo) jObject).LinePosition),
					HttpStatusCode.BadRequest);
			
			var typeId = typeProp.ToObject<TEnum>();
			var type = TryDetermineType(typeId);
			if (type == null)
				throw new WebApiException(String.Format(CultureInfo.CurrentCulture,
					Strings.ErrorInvalidPropertyValueTemplate,
					typeProp.Value<String>(),
					PropertyName,
					((IJsonLineInfo) typeProp).LineNumber,
					((IJsonLineInfo) typeProp).LinePosition),
					HttpStatusCode.BadRequest);
			return type;
		}
	}
}
