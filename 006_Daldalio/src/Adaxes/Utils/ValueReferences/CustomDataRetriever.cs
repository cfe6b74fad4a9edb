using System;
using System.Collections.Generic;
using System.DirectoryServices;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
    /// <summary>
    /// Handles references of the form $customData:var-name$.
    /// </summary>
    internal class CustomDataRetriever : PropertyValueRetriever
    {
        #region Constants and Fields

        /// <summary>
        /// Keys compare ordinally and ignore case, so "Var" and "var" name the same entry.
        /// </summary>
        private Dictionary<string, object> valuesMap =
            new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        #endregion


        #region Methods

        /// <summary>
        /// Gets an array of values of the specified property.
        /// </summary>
        /// <param name="propertyName">Specifies the name of the property to get values of.</param>
        /// <returns>An <see cref="object"/> array which contains the values of
        /// the specified property.</returns>
        public override object[] GetPropertyValues(string propertyName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");
            if (valuesMap.ContainsKey(propertyName))
            {
                // Always a single-element array; an unknown name gives null, not an empty array.
                return new object[] { valuesMap[propertyName] };
            }

            return null;
        }
        /// <summary>
        /// Adds a custom value associated with a key.
        /// </summary>
        /// <param name="key">Custom data value key.</param>
        /// <param name="value">Custom data associated with a key.</param>
        public void AddCustomValue(string key, object value)
        {

            //Removes a value if a key already exists.
            if (valuesMap.ContainsKey(key)==true)
            {
                // The last value added for a key wins, whatever the case of the key. A null key
                // throws ArgumentNullException from the dictionary.
                valuesMap.Remove(key);
            }

            //Adds a value.
            valuesMap[key] = value;
            
        }
        

        #endregion
    }
}
