namespace Daldalio.Adaxes.Web.Script
{
	using System;
	using System.Collections.Generic;
	using System.Web.Script.Serialization;

	using Daldalio.Adaxes.Utils;
	using Daldalio.Adaxes.Web.Resources;

	/// <summary>
	/// Provides base implementation of <see cref="JavaScriptConverter"/>. This simplifies adding new JavaScript converters. 
	/// </summary>
	public abstract class BaseScriptConverter : JavaScriptConverter
	{
		/// <summary>
		/// Helper method to simplify JSON-serialized object deserialization
		/// </summary>
		/// <typeparam name="T">The type of the object which is expected to be deserialized</typeparam>
		/// <param name="dictionary">The dictionary of serialized values</param>
		/// <param name="itemName">The name of the item to deserialize</param>
		/// <param name="isItemRequired">Value indicating whether the item is required (i.e. it must be present in the JSON object)</param>
		/// <param name="serializer">The Json serializer which actually deserializes the item</param>
		/// <returns>The deserialized object</returns>
		/// <exception cref="InvalidOperationException">The item is required but has not been found in the serialized values</exception>
		/// <exception cref="InvalidOperationException">The requested object cannot be deserialized (incorrect format/type)</exception>
		protected static T DeserializeItem<T>(IDictionary<string, object> dictionary, string itemName, bool isItemRequired, JavaScriptSerializer serializer)
		{
			if (dictionary == null)
			{
				throw new ArgumentNullException("dictionary");
			}

			ExceptionHelper.ThrowIfNullOrEmpty(itemName, "itemName");

			if (serializer == null)
			{
				throw new ArgumentNullException("serializer");
			}

			object value;
			// A key that is present with a null value is not treated as missing; it is passed on
			// to the serializer.
			if (!dictionary.TryGetValue(itemName, out value))
			{
				// Only an absent key raises the error; a required item sent as null reaches the
				// serializer and may come back as null.
				if (isItemRequired)
				{
					throw GetMissingRequiredItemException(itemName);
				}
				
				// If the item is not required - we just ignore it
				return default(T);
			}

			// A value of the wrong shape makes the serializer throw, so a bad type is reported as
			// an exception and not as a default.
			return serializer.ConvertToType<T>(value);
		}

		/// <summary>
		/// Helper method for converting the object to serialize to the expected type
		/// </summary>
		/// <typeparam name="T">The expected type</typeparam>
		/// <param name="obj">The objct to convert to the expected type</param>
		/// <returns>The converted object</returns>
		/// <exception cref="InvalidOperationException">The specified object cannot be serialized as it's of incorrect type</exception>
		protected static T ConvertObjectToSerialize<T>(object obj)
		{
			// A null object casts to any reference type without error and is returned as null, so
			// only a wrong non-null type reaches the catch.
			try
			{
				return (T)obj;
			}
			catch (InvalidCastException)
			{
				// the type of the passed object is incorrect
				var message = ExceptionHelper.FormatMessage(Strings.ErrorTypeNotSupportedTemplate, obj.GetType().FullName);
				// The cast failure is rethrown as InvalidOperationException so that callers see
				// one exception type for unsupported input.
				throw new InvalidOperationException(message);
			}
		}

		/// <summary>
		/// Returns the exception instance reporting that the requested required JSON item hasn't been found
		/// </summary>
		/// <param name="itemName">Name of the required item.</param>
		/// <returns></returns>
		protected static InvalidOperationException GetMissingRequiredItemException(string itemName)
		{
			// The item name is put into the message so the failing JSON field can be found from
			// the error alone.
			var message = ExceptionHelper.FormatMessage(Strings.ErrorObjectNotDeserializedRequiredTemplate, itemName);
			return new InvalidOperationException(message);
		}
	}
}
