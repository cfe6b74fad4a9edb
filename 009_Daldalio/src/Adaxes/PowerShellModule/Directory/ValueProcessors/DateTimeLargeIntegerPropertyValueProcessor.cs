/*
 * Reads file-time attributes into local DateTime values and writes DateTime values back as UTC
 * file times. Reading accepts an IADsLargeInteger or anything convertible to a long, and returns
 * null for the two sentinel values. User input may be a DateTime or any value Convert.ToDateTime
 * can parse under the current culture.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;

namespace Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors
{
    /// <summary>
    /// Represents a handler for a date kept as a large integer file time (lockoutTime,
    /// pwdLastSet, lastLogonTimestamp). 0 and the largest value mean no date.
    /// </summary>
    internal class DateTimeLargeIntegerPropertyValueProcessor : SingleDirectoryAttributePropertyValueProcessor
    {
        public DateTimeLargeIntegerPropertyValueProcessor(string directoryAttribute)
            : base(directoryAttribute)
        { }

        protected override object ConvertFromArbitraryValueCore(object arbitraryValue)
        {
            if (arbitraryValue is DateTime)
                return (DateTime)arbitraryValue;

            // Text is parsed with the current culture, so the same day-and-month text can give
            // different dates under cultures that order these fields differently.
            return Convert.ToDateTime(arbitraryValue, CultureInfo.CurrentCulture);
        }

        protected override object ConvertFromDirectoryValue(object directoryValue, AdsConnection connection)
        {
            if (directoryValue == null)
                return null;

            long fileTime;
            var largeInteger = directoryValue as IADsLargeInteger;
            if (largeInteger != null)
                fileTime = AdsLargeInteger.ToInt64(largeInteger);
            else
                fileTime = Convert.ToInt64(directoryValue, CultureInfo.InvariantCulture);

            // The sentinel values become null before FromFileTime runs, so an unset or never value
            // is not shown as a date.
            if (AdsLargeInteger.IsUnspecified(fileTime) || AdsLargeInteger.IsNever(fileTime))
                return null;

            // FromFileTime gives local time, and ToFileTimeUtc turns the date back to UTC on
            // writing, so a read-then-write keeps the same instant.
            return DateTime.FromFileTime(fileTime);
        }

        protected override object ConvertToDirectoryValue(object propertyValue, AdsConnection connection)
        {
            return ((DateTime)ConvertFromArbitraryValueCore(propertyValue)).ToFileTimeUtc();
        }
    }
}
