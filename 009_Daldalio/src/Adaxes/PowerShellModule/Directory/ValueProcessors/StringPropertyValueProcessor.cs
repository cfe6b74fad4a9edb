/*
 * Handles plain string attributes. Directory values pass through unchanged in both directions, and
 * only arbitrary input is coerced to a string.
 */
using System;
using System.Globalization;

namespace Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors
{
    /// <summary>
    /// Represents a value processor of string properties.
    /// </summary>
    internal class StringPropertyValueProcessor : SingleDirectoryAttributePropertyValueProcessor
    {
        public StringPropertyValueProcessor(string directoryAttribute)
            : base(directoryAttribute)
        {
        }

        /// <summary>
        /// Strings are returned as is. IConvertible values are formatted with the current culture,
        /// so 1.5 becomes "1,5" under a culture that uses a decimal comma. Other objects use
        /// ToString, and null would throw.
        /// </summary>
        protected override object ConvertFromArbitraryValueCore(object arbitraryValue)
        {
            var tmpStringValue = arbitraryValue as string;

            if (tmpStringValue != null)
                return tmpStringValue;

            var tmpConvertibleValue = arbitraryValue as IConvertible;

            return tmpConvertibleValue != null
                ? tmpConvertibleValue.ToString(CultureInfo.CurrentCulture)
                : arbitraryValue.ToString();
        }

        /// <summary>
        /// Values are returned unchanged with no type check, so whatever the search result holds
        /// becomes the property value.
        /// </summary>
        protected override object ConvertFromDirectoryValue(object directoryValue, AdsConnection connection)
        {
            return directoryValue;
        }

        protected override object ConvertToDirectoryValue(object propertyValue, AdsConnection connection)
        {
            return propertyValue;
        }
    }
}
