using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
	/// <summary>
	/// Allows to get a value equal to property value
	/// from map of properties values filled by <c>AddCustomValue</c>.
	/// </summary>
	public class CustomPropertyValueRetriever : PropertyValueRetriever
	{
		/// <summary>
		/// Keys are compared ordinally and ignoring case, so "Mail" and "mail" name the same entry.
		/// </summary>
		private readonly Dictionary<string, object> valuesMap = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

		#region PropertyValueRetriever Members

		/// <summary>
		/// Gets array of property values (multivalued).
		/// </summary>
		/// <param name="propertyName">Property name.</param>
		/// <returns>Array of property values or <b>null</b> if property with specified name cannot be found.</returns>
		/// <exception cref="System.ArgumentNullException">If <paramref name="propertyName" />  is <b>null</b>.</exception>
		/// <exception cref="System.ArgumentException">If <paramref name="propertyName" /> is empty string.</exception>
		public override object[] GetPropertyValues(string propertyName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

			object value;
			// A stored value, even null, comes back wrapped in a one-element array. A key mapped
			// to null therefore yields { null }, not null, and a composite retriever stops at it.
			if (valuesMap.TryGetValue(propertyName, out value))
				return new object[] { value };

			return null;
		}

		#endregion

		/// <summary>
		/// Adds or replaces the value of the property with the specified name.
		/// </summary>
		/// <param name="key">Property name.</param>
		/// <param name="value">Property value.</param>
		public void AddCustomValue(string key, object value)
		{
			if (valuesMap.ContainsKey(key))
				valuesMap.Remove(key);

			// The indexer alone adds or replaces, so the last value written for a key wins. A null
			// key throws from the dictionary.
			valuesMap[key] = value;
		}
	}
}
