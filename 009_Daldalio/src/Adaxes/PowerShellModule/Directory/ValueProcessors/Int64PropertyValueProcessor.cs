/*
 * Normalises 64-bit attribute values to long from plain numbers, strings and ADSI large-integer
 * objects, and wraps outgoing longs in AdsLargeInteger for the directory.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.PowerShellModule.Resources;

namespace Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors
{
    internal class Int64PropertyValueProcessor : SingleDirectoryAttributePropertyValueProcessor
    {
        public Int64PropertyValueProcessor(string directoryAttribute)
            : base(directoryAttribute)
        {
        }

        protected override object ConvertFromArbitraryValueCore(object arbitraryValue)
        {
            return ConvertToInt64(arbitraryValue);
        }

        protected override object ConvertFromDirectoryValue(object directoryValue, AdsConnection connection)
        {
            return ConvertToInt64(directoryValue);
        }

        protected override object ConvertToDirectoryValue(object propertyValue, AdsConnection connection)
        {
            // Unboxes propertyValue as long before wrapping it, so the value must already be a
            // boxed long.
            return new AdsLargeInteger((long)propertyValue);
        }

        /// <summary>
        /// IConvertible is tried first, so numbers and strings such as "-1" convert with the
        /// current culture. An IADsLargeInteger object is not convertible and is combined into a
        /// long by AdsLargeInteger.ToInt64; anything else throws NotSupportedException.
        /// </summary>
        private static long ConvertToInt64(object value)
        {
            if (value.GetType() == typeof(long))
            {
                return (long)value;
            }
            IConvertible convertible = value as IConvertible;
            if (convertible != null)
            {
                return convertible.ToInt64(CultureInfo.CurrentCulture);
            }

            IADsLargeInteger v = value as IADsLargeInteger;
            if (v != null)
            {
                return AdsLargeInteger.ToInt64(v);
            }
            throw new NotSupportedException(
                string.Format(
                    CultureInfo.CurrentCulture,
                    Strings.ErrorConvertToTypeTemplate,
                    value.GetType().FullName,
                    typeof(long).FullName));
        }
    }
}
