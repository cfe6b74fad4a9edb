/*
 * Holds named values in a dictionary whose keys ignore case, filled and read by subclasses through
 * SetPropertyValue and GetPropertyValue. GetProperties returns a new dictionary built by passing
 * each pair through the overridable AddItemToProperties, which turns empty strings into null.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    public class PropertyParameterSet
    {
        #region Fields

        /// <summary>
        /// OrdinalIgnoreCase makes "City" and "city" the same entry, so the later set overwrites
        /// the earlier one.
        /// </summary>
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        #endregion

        #region Methods

        internal virtual Dictionary<string, object> GetProperties()
        {
            // The copy uses the same comparer as the source, so Add cannot meet a duplicate key
            // while copying from it.
            var propertiesCopy = new Dictionary<string, object>(properties.Count, StringComparer.OrdinalIgnoreCase);
            foreach (KeyValuePair<string, object> pair in properties)
            {
                AddItemToProperties(pair.Key, pair.Value, propertiesCopy);
            }
            return propertiesCopy;
        }

        protected virtual void AddItemToProperties(string propertyName, object value, IDictionary<string, object> dictionary)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");
            if (dictionary == null) throw new ArgumentNullException("dictionary");

            var valueAsString = value as string;
            // Example: "" is stored in the copy as null, while " " and any value that is not a
            // string pass through unchanged.
            if (valueAsString != null && string.IsNullOrEmpty(valueAsString))
            {
                value = null;
            }

            dictionary.Add(propertyName, value);
        }

        protected T GetPropertyValue<T>(string propertyName)
        {
            object value;
            // A missing key gives default(T), for example null for string or bool?. A stored value
            // that is not a T throws InvalidCastException.
            return properties.TryGetValue(propertyName, out value) ? (T)value : default(T);
        }

        protected void SetPropertyValue(string propertyName, object propertyValue)
        {
            properties[propertyName] = propertyValue;
        }

        #endregion
    }
}
