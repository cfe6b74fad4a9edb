/*
 * Converts dates between the string forms of GeneralizedTime or UTCTime attributes and local
 * DateTime values. The syntax given to the constructor chooses which Transform parser and
 * formatter are used. Reading treats parsed text as UTC and shows it in local time, and writing
 * turns any date into UTC before formatting it.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors
{
    /// <summary>
    /// Represents a handler for a date kept in an attribute of GeneralizedTime or UTCTime syntax.
    /// Dates are shown in local time and written in UTC.
    /// </summary>
    internal class DateTimePropertyValueProcessor : SingleDirectoryAttributePropertyValueProcessor
    {
        private readonly DateTimeSyntax syntax;

        public DateTimePropertyValueProcessor(DateTimeSyntax syntax, string directoryAttribute)
            : base(directoryAttribute)
        {
            this.syntax = syntax;
        }

        protected override object ConvertFromArbitraryValueCore(object arbitraryValue)
        {
            if (arbitraryValue is DateTime)
                return (DateTime)arbitraryValue;

            return Convert.ToDateTime(arbitraryValue, CultureInfo.CurrentCulture);
        }

        protected override object ConvertFromDirectoryValue(object directoryValue, AdsConnection connection)
        {
            if (directoryValue == null)
                return null;

            // A value already typed as DateTime is only shifted to local time, and its Kind
            // decides how ToLocalTime treats it.
            if (directoryValue is DateTime)
                return ((DateTime)directoryValue).ToLocalTime();

            string text = directoryValue as string;
            if (text != null)
            {
                DateTime date = this.syntax == DateTimeSyntax.GeneralizedTime
                    ? Transform.ParseGeneralizedTime(text)
                    : Transform.ParseUtcTime(text);
                // The parsed value's Kind is set to Utc so that ToLocalTime shifts it. For
                // example, 12:00 UTC reads as 14:00 where the local offset is +2.
                return DateTime.SpecifyKind(date, DateTimeKind.Utc).ToLocalTime();
            }

            // A value of any other type passes through unchanged.
            return directoryValue;
        }

        protected override object ConvertToDirectoryValue(object propertyValue, AdsConnection connection)
        {
            // ToUniversalTime treats a date of Unspecified kind as local time, so a date typed
            // without a zone is taken as local.
            DateTime utc = ((DateTime)ConvertFromArbitraryValueCore(propertyValue)).ToUniversalTime();
            return this.syntax == DateTimeSyntax.GeneralizedTime
                ? Transform.ToGeneralizedTime(utc)
                : Transform.ToUtcTime(utc);
        }
    }
}
