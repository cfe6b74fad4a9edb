/*
 * Reads enum T from the current token: numbers are cast from Int32, strings are parsed by member
 * name, and other tokens throw JsonException.
 */
using System;
using System.Text.Json;

namespace Daldalio.Adaxes.Utils.Json
{
	public static class JsonReaderExtensions
	{
		public static T GetEnumValue<T>(this ref Utf8JsonReader instance)
			where T: Enum
		{
			if (instance.TokenType == JsonTokenType.Number)
			{
				return (T)(object)instance.GetInt32();
			}
			else if (instance.TokenType == JsonTokenType.String)
			{
				return (T)Enum.Parse(typeof(T), instance.GetString());
			}
			throw new JsonException();
		}
	}
}
