/*
 * Normalises Int32 attribute values: input of any convertible type and values read from the
 * directory are converted to int, while outgoing values pass through unchanged.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.PowerShellModule.Resources;

namespace Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors
{
    internal class Int32PropertyValueProcessor : SingleDirectoryAttributePropertyValueProcessor
    {
        public Int32PropertyValueProcessor(string directoryAttribute)
            : base(directoryAttribute)
        {
        }

        protected override object ConvertFromArbitraryValueCore(object arbitraryValue)
        {
            return ConvertToInt32(arbitraryValue);
        }

        protected override object ConvertFromDirectoryValue(object directoryValue, AdsConnection connection)
        {
            return ConvertToInt32(directoryValue);
        }

        protected override object ConvertToDirectoryValue(object propertyValue, AdsConnection connection)
        {
            return propertyValue;
        }

        /// <summary>
        /// An exact Int32 is returned as is. Other IConvertible values go through ToInt32 with the
        /// current culture, so "42" gives 42, badly formatted text throws FormatException and
        /// values beyond the Int32 range throw OverflowException; non-convertible types throw
        /// NotSupportedException.
        /// </summary>
        private static Int32 ConvertToInt32(object value)
        {
            if (value.GetType() == typeof(Int32))
            {
                return (int)value;
            }
            IConvertible convertible = value as IConvertible;
            if (convertible != null)
            {
                return convertible.ToInt32(CultureInfo.CurrentCulture);
            }

            throw new NotSupportedException(
                string.Format(
                    CultureInfo.CurrentCulture,
                    Strings.ErrorConvertToTypeTemplate,
                    value.GetType().FullName,
                    typeof(Int32).FullName));
        }
    }
}
