/*
 * Converts Timestamp values to and from JSON for Newtonsoft.Json. The Unspecified and Never kinds
 * are written as the strings "unspecified" and "never", and any other timestamp is written as its
 * DateTime. Reading checks the token text for those two words before handing the reader to the
 * serializer for a date, and writing does the reverse.
 */
using TimestampKind = Daldalio.Adaxes.Models.Directory.TimestampKind;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Daldalio.Adaxes.Utils;
using System;

namespace Daldalio.Adaxes.Web.Core.Directory
{
	public class TimestampJsonConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			return (objectType == typeof(Timestamp));
		}

		public override object ReadJson(JsonReader reader, Type objectType,
			object existingValue, JsonSerializer serializer)
		{
			ExceptionHelper.ThrowIfNull(reader, nameof(reader));
			ExceptionHelper.ThrowIfNull(serializer, nameof(serializer));

			string valueText = reader.Value.ToString();

			// The comparison ignores case, so "Never" or "UNSPECIFIED" map to the same kinds.
			if (String.Equals(valueText, "unspecified", StringComparison.OrdinalIgnoreCase)) {
				return new Timestamp(TimestampKind.Unspecified);
			}
			else if (String.Equals(valueText, "never", StringComparison.OrdinalIgnoreCase)) {
				return new Timestamp(TimestampKind.Never);
			}

			// Any other token is read by the serializer as a DateTime from the current reader
			// position.
			return new Timestamp(serializer.Deserialize<DateTime>(reader));
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			ExceptionHelper.ThrowIfNull(serializer, nameof(serializer));

			if ((value == null)) {
				return;
			}

			Timestamp valueTimestamp = (Timestamp)value;

			if (valueTimestamp.Kind == TimestampKind.Unspecified) {
				JToken.FromObject("unspecified").WriteTo(writer);
				return;
			}
			else if (valueTimestamp.Kind == TimestampKind.Never) {
				JToken.FromObject("never").WriteTo(writer);
				return;
			}

			// Only specific timestamps reach this line, and their DateTime follows the
			// serializer's date settings.
			serializer.Serialize(writer, valueTimestamp.SpecificValue);
		}
	}
}
