/*
 * Converts date-time strings between the stored form and the forms the editors use.
 * TryConvertAsUtc tries generalized-time syntax first, then general DateTime parsing, and
 * normalizes the result to UTC. Each path ends in IsValid, which accepts only values inside the
 * DateTimePicker range. ConvertValueToDisplayString builds the local display text from a value,
 * and GetSerializedValue turns a UTC DateTime into the round-trip string.
 */
using Daldalio.Adaxes.Interop.Adsi.Schema;
using System;
using System.Globalization;
using System.Windows.Forms;

using Daldalio.Adaxes.Utils;
using BaseHelper = Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.BaseControls.Helper;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.UtcTime
{
    static class Helper
    {
        internal static bool CanConvert(string data)
        {
            // Empty counts as convertible, so editors accept an empty value without error.
            if (string.IsNullOrEmpty(data))
            {
                return true;
            }

            DateTime result;
            bool res = TryConvertAsUtc(data, out result);
            return res;
        }

        internal static bool TryConvertAsUtc(string data, out DateTime result)
        {
            // An empty value parses as the current UTC time, so callers that reach this with empty
            // text get now instead of a failure.
            if (string.IsNullOrEmpty(data))
            {
                result = DateTime.UtcNow;
                return IsValid(result);
            }

            if (Transform.TryParseGeneralizedTime(data, out result))
            {
                // UTC results are kept, Local results are shifted to UTC, and Unspecified results
                // are relabelled as UTC without shifting the clock time.
                if (DateTimeKind.Utc == result.Kind)
                {
                    return IsValid(result);
                }

                if (DateTimeKind.Local == result.Kind)
                {
                    result = result.ToUniversalTime();
                    return IsValid(result);
                }

                result = result.AsUtc();
                return IsValid(result);
            }

            if (DateTime.TryParse(data, out result))
            {
                if (DateTimeKind.Utc == result.Kind)
                {
                    return IsValid(result);
                }

                // Fallback parse: a non-UTC result is read as local wall-clock time and converted.
                // For example, 10:00 at offset +03:00 becomes 07:00 UTC.
                result = result.AsLocal().ToUniversalTime();
                return IsValid(result);
            }

            // Reached only when both parses fail. DateTime.TryParse leaves result at
            // DateTime.MinValue, which is below DateTimePicker.MinimumDateTime, so this returns
            // false.
            return IsValid(result);
        }

        private static bool IsValid(DateTime dateTime)
        {
            DateTime localTime;

            // For a UTC value ToUniversalTime changes nothing, so UTC values are compared as they
            // are and other kinds are compared as local time.
            if (DateTimeKind.Utc == dateTime.Kind)
            {
                localTime = dateTime.ToUniversalTime();
            }
            else
            {
                localTime = dateTime.ToLocalTime();
            }

            // Valid values lie strictly after the picker minimum, and their date is on or before
            // the maximum date; the same bounds are set on the panel controls.
            if (localTime <= DateTimePicker.MinimumDateTime)
            {
                return false;
            }

            if (localTime.Date > DateTimePicker.MaximumDateTime.Date)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Changes only Kind and keeps the clock fields, so 14:30 Unspecified becomes 14:30 UTC.
        /// Ticks below a millisecond are dropped.
        /// </summary>
        internal static DateTime AsUtc(this DateTime dateTime)
        {
            var result = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day,
                dateTime.Hour, dateTime.Minute, dateTime.Second, dateTime.Millisecond,
                DateTimeKind.Utc);

            return result;
        }

        /// <summary>
        /// Same relabelling as AsUtc, to Local; no time-zone shift happens here.
        /// </summary>
        internal static DateTime AsLocal(this DateTime dateTime)
        {
            var result = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day,
                dateTime.Hour, dateTime.Minute, dateTime.Second, dateTime.Millisecond,
                DateTimeKind.Local);

            return result;
        }

        internal static string ConvertValueToDisplayString(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return string.Empty;
            }

            DateTime utcTime;
            if (!TryConvertAsUtc(data, out utcTime))
            {
                // Unparsable text, such as value references, is shown as it stands.
                return data;
            }

            var localTime = utcTime.ToLocalTime();
            string format = "g";
            // A local time of exactly hh:mm 00:00 shows the date only ("d"). For example, 00:30
            // still shows date and time ("g").
            if (localTime.Hour == 0 && localTime.Minute == 0)
            {
                format = "d";
            }        
            CultureInfo culture = BaseHelper.GetSystemCultureInfo();
            string result = localTime.ToString(format, culture);

            return result;
        }

        internal static string GetSerializedValue(IAdmServiceSchema schema,
            string propertyName, DateTime utcValue)
        {
            // "O" is the round-trip ISO 8601 format. For a UTC value it ends in "Z" and includes
            // seven fractional-second digits.
            string result = utcValue.ToString("O", CultureInfo.InvariantCulture);

            return result;
        }
    }
}
