using System;
using System.Globalization;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Utils
{
    /// <summary>
    /// Formats date to string.
    /// </summary>
    [ComVisible(true), Guid("281BCFE6-05BF-4265-8437-232AD3AF01A8")]
    [Serializable]
    public class AdmDateFormatter : IAdmDateFormatter
    {
        /// <summary>
        /// Converts dateArg to string according to formatArg params.
        /// </summary>
        /// <param name="dateArg">Date to convert.</param>
        /// <param name="formatArg">Format in which to convert date. See DateTime.ToString(string) for details.</param>
        /// <returns>Date as string.</returns>
        public string ConvertToString(DateTime dateArg, string formatArg)
        {
            if (IsTimestampFormat(formatArg))
            {
                long ts;
                // MaxValue maps to long.MaxValue as an "infinite" marker and MinValue maps to 0,
                // because ToFileTimeUtc cannot represent those extremes.
                if (dateArg == DateTime.MaxValue)
                {
                    ts = 9223372036854775807; //infinite
                }
                else
                {
                    ts = dateArg == DateTime.MinValue ? 0 : dateArg.ToFileTimeUtc();
                }
                return ts.ToString(CultureInfo.InvariantCulture);
            }
            // A single character would be read as a standard format such as "d"; the "%" prefix
            // makes it a custom specifier, so "d" yields the day number.
            if (!string.IsNullOrEmpty(formatArg) && formatArg.Length == 1)
                return dateArg.ToString("%" + formatArg, CultureInfo.CurrentCulture);
            return dateArg.ToString(formatArg, CultureInfo.CurrentCulture);
        }

        internal static bool IsTimestampFormat(string format)
        {
            // Matched case-insensitively, so "Timestamp" and "TIMESTAMP" also produce FILETIME
            // ticks.
            return StringComparer.OrdinalIgnoreCase.Equals(format, "timestamp");
        }
    }
}
