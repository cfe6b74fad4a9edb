/*
 * Converts GUID-valued attributes between the directory's byte form and System.Guid, routing
 * arbitrary input, directory values and outgoing values through one shared converter.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.PowerShellModule.Resources;

namespace Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors
{
    internal class GuidValueProcessor : SingleDirectoryAttributePropertyValueProcessor
    {
        public GuidValueProcessor(string directoryAttribute)
            : base(directoryAttribute)
        {
        }

        protected override object ConvertFromArbitraryValueCore(object arbitraryValue)
        {
            return ConvertValueToGuid(arbitraryValue);
        }

        protected override object ConvertFromDirectoryValue(object directoryValue, AdsConnection connection)
        {
            return ConvertValueToGuid(directoryValue);
        }

        protected override object ConvertToDirectoryValue(object propertyValue, AdsConnection connection)
        {
            // ToByteArray yields the same byte order that Guid(byte[]) reads, so a value written
            // here reads back as the same Guid.
            return ConvertValueToGuid(propertyValue).ToByteArray();
        }

        /// <summary>
        /// Accepts only byte[], string or Guid, matched by exact runtime type. A byte array must
        /// hold 16 bytes and a string must be in a format Guid accepts, or the Guid constructor
        /// throws; other types throw NotSupportedException.
        /// </summary>
        private static Guid ConvertValueToGuid(object value)
        {
            if (value.GetType() == typeof(byte[]))
            {
                return new Guid((byte[])value);
            }
            if (value.GetType() == typeof(String))
            {
                return new Guid((string)value);
            }
            if (value.GetType() == typeof(Guid))
            {
                return (Guid)value;
            }
            throw new NotSupportedException(
                string.Format(
                    CultureInfo.CurrentCulture,
                    Strings.ErrorConvertToTypeTemplate,
                    value.GetType().FullName,
                    typeof(Guid).FullName));
        }
    }
}
