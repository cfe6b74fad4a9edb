/*
 * String and object extensions that round-trip values through JSON, using one lazily built
 * serializer configured by JsonSerializerInitializer.
 */
using System.IO;

using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Core.Utils.Json
{
	public static class JsonExtensions
		{
		public static T FromJson<T>(this string json)
		{
			using var reader = new StringReader(json);

			return (T)serializer.Value.Deserialize(reader, typeof(T));
		}

		public static string ToJson<T>(this T obj)
		{
			using var writer = new StringWriter();

			serializer.Value.Serialize(writer, obj);

			return writer.ToString();
		}

			/// <summary>
			/// Lazy builds the serializer once, on first use; no converter providers are passed, so
			/// only the contract resolver is configured.
			/// </summary>
			private static readonly System.Lazy<JsonSerializer> serializer = new System.Lazy<JsonSerializer>(() =>
		{
			var s = new JsonSerializerSettings();

			JsonSerializerInitializer.Init(s);

			return JsonSerializer.Create(s);
		});
		}
}
