/*
 * Converts timestamp values between three text forms: the stored form (a decimal count of Windows
 * file-time ticks), user input (that number, a date in the system culture, or a special word), and
 * a localized display string. Two integers are reserved: 0 for unspecified and long.MaxValue for
 * never. TryConvert is the one parser, and CanConvert and ConvertValueToDisplayString build on it.
 * GetSerializedValue writes the exact text that TryConvert reads back, so a value round-trips.
 * Dates are accepted only inside the DateTimePicker range, so the editor controls can show every
 * accepted value.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.BaseControls;
using Daldalio.Adaxes.WinForms.Common.MVP;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.Timestamp
{
    internal static class Helper
    {
        // english values for xml
        private const string neverValue = "never";
        private const string unspecifiedValue = "unspecified";


        /// <summary>
        /// Validation-only wrapper over TryConvert; empty text is valid and returns before any
        /// parsing.
        /// </summary>
        internal static bool CanConvert(string data)
        {
            if (string.IsNullOrEmpty(data))
                return true;

            long temp;
            var res = TryConvert(data, out temp);

            return res;
        }

        /// <summary>
        /// Tries, in order: empty text, the invariant words, the localized resource words, an
        /// integer, then a date; the first match wins. Words compare case-insensitively, so "NEVER"
        /// yields long.MaxValue. When false is returned, result has no meaning.
        /// </summary>
        internal static bool TryConvert(string data, out long result)
        {
            if (string.IsNullOrEmpty(data))
            {
                result = 0;
                return true;
            }

            if (unspecifiedValue.Equals(data, StringComparison.OrdinalIgnoreCase))
            {
                result = 0;
                return true;
            }

            if (neverValue.Equals(data, StringComparison.OrdinalIgnoreCase))
            {
                result = long.MaxValue;
                return true;
            }

            if (Strings.TimestampUnspecified.Equals(data, StringComparison.OrdinalIgnoreCase))
            {
                result = 0;
                return true;
            }

            if (Strings.TimestampNever.Equals(data, StringComparison.OrdinalIgnoreCase))
            {
                result = long.MaxValue;
                return true;
            }

            // The reserved 0 and long.MaxValue pass without a range check, and any other number
            // must fall inside the picker range. Text that is not an integer falls through to the
            // date parse below.
            if (long.TryParse(data, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
            {
                if (0 == result)
                    return true;
                if (long.MaxValue == result)
                    return true;
                if (IsValidFileTime(result))
                    return true;

                return false;
            }

            var provider = Controls.PropertyEditors.BaseControls.Helper.GetSystemCultureInfo();
            DateTime dt;

            if (DateTime.TryParse(data, provider, DateTimeStyles.AssumeLocal, out dt))
            {
                // validate against invalid values of DateTimePicker

                if (dt <= DateTimePicker.MinimumDateTime)
                    return false;
                if (dt.Date > DateTimePicker.MaximumDateTime.Date)
                    return false;

                // ToFileTimeUtc throws for instants it cannot represent; that case is reported as
                // false rather than as an exception.
                try
                {
                    result = dt.ToFileTimeUtc();
                }
                catch
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// FromFileTimeUtc throws for negative or oversized tick counts, and the catch turns that
        /// into false. The bounds match those used for parsed dates.
        /// </summary>
        private static bool IsValidFileTime(long fileTime)
        {
            try
            {
                var ft = DateTime.FromFileTimeUtc(fileTime);

                if (ft <= DateTimePicker.MinimumDateTime)
                    return false;
                if (ft.Date > DateTimePicker.MaximumDateTime.Date)
                    return false;

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Empty text becomes the localized unspecified word. Unparseable text comes back
        /// unchanged, so the user still sees what was stored. Special values get localized words,
        /// and every other value becomes local date text in the system culture.
        /// </summary>
        internal static string ConvertValueToDisplayString(string data)
        {
            if (string.IsNullOrEmpty(data))
                return Strings.TimestampUnspecified;

            long val;

            if (!TryConvert(data, out val))
                return data;

            if (AdsLargeInteger.IsUnspecified(val))
                return Strings.TimestampUnspecified;
            if (AdsLargeInteger.IsNever(val))
                return Strings.TimestampNever;

            var tsData = ToUtcDateTime(val).ToLocalTime();
            // "g" is short date plus short time; a value that falls on local 00:00 switches to
            // "d", so only the date shows.
            var timeFormat = "g";
            // show short format without time
            if (tsData.Hour == 0 && tsData.Minute == 0)
                timeFormat = "d";

            var provider = Controls.PropertyEditors.BaseControls.Helper.GetSystemCultureInfo();
            var res = tsData.ToString(timeFormat, provider);

            return res;
        }

        /// <summary>
        /// Invariant digits, the form that TryConvert's integer branch reads back; for example,
        /// long.MaxValue becomes "9223372036854775807".
        /// </summary>
        internal static string GetSerializedValue(long value)
        {
            var result = value.ToString(CultureInfo.InvariantCulture);
            return result;
        }

        internal static DateTime ToUtcDateTime(long tsData)
        {
            var res = DateTime.FromFileTimeUtc(tsData);
            return res;
        }
    }
}
