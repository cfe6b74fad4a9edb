/*
 * Formats a date-time as culture text, prefixed with a relative label such as today, yesterday, a
 * weekday name, or a week or month bucket when the value is in the past. The one-argument ToString
 * measures against the local clock, and both forms fall back to the plain value when no label
 * applies.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.Utils
{
    /// <summary>
    /// Utility class providing ways for formatting DateTime objects.
    /// </summary>
    public static class DateTimeFormatter
    {
        #region Methods

        /// <summary>
        /// Converts a DateTime to its friendly string representation.
        /// </summary>
        /// <param name="value">The DateTime to convert to a string.</param>
        /// <returns>A friendly representation of the DateTime.</returns>
        public static string ToString(DateTime value)
        {
            // The reference time is DateTime.Now, so the label depends on the local clock at the
            // moment of the call.
            return ToString(DateTime.Now, value);
        }

        public static string GetPastIntervalFriendlyName(DateTime baseDate, DateTime value)
        {
            DateTime date = value.Date;
            DateTime now = baseDate.Date;

            // Full timestamps are compared here, so a value later than the reference, even on the
            // same day, gets no label and null is returned.
            if (value < baseDate)
            {
                if (date == now)
                {
                    return Strings.Today;
                }

                if (date == now.AddDays(-1))
                {
                    return Strings.Yesterday;
                }

                // Days elapsed since the start of the week, with Sunday as 0. For a Wednesday
                // reference (3) and a Monday value, the delta is 2 and 3-2=1, so the weekday name
                // is used. For the previous Saturday the delta is 4 and the result is -1, so last
                // week is used.
                int week = (int)baseDate.DayOfWeek;
                int dateDelta = now.Subtract(date).Days;
                if (week - dateDelta >= 0)
                {
                    return DateTimeFormatInfo.CurrentInfo.GetDayName(date.DayOfWeek);
                }

                if (week - dateDelta >= -7)
                {
                    return Strings.LastWeek;
                }

                if (week - dateDelta >= -14)
                {
                    return Strings.TwoWeeksAgo;
                }

                if (week - dateDelta >= -21)
                {
                    return Strings.ThreeWeeksAgo;
                }

                // Past the three week buckets, the value is checked against the same calendar
                // month, then the month before; anything older yields null.
                if (date.Year == now.Year && date.Month == now.Month)
                {
                    return Strings.ThisMoth;
                }

                if (date.AddMonths(1).Year == now.Year && date.AddMonths(1).Month == now.Month)
                {
                    return Strings.LastMonth;
                }
            }

            return null;
        }

        internal static string ToString(DateTime now, DateTime value)
        {
            var retValue = GetPastIntervalFriendlyName(now, value);

            if (retValue != null)
            {
                return String.Format(
                    CultureInfo.CurrentCulture,
                    "{0} ({1})",
                    retValue,
                    value.ToString(CultureInfo.CurrentCulture));
            }

            return value.ToString(CultureInfo.CurrentCulture);
        }

        #endregion Methods
    }
}
