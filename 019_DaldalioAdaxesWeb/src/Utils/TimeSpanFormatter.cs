/*
 * Formats a TimeSpan as H:mm:ss by adding it to DateTime.MinValue. Whole days are dropped, so
 * 1.02:03:04 gives "2:03:04".
 */
#region Directives
using System;
using System.Globalization;

#endregion

namespace Daldalio.Adaxes.Web.Utils
{
    public static class TimeSpanFormatter
    {
        #region Public methods

        public static string ConvertToString(TimeSpan timeSpan)
        {
			return DateTime.MinValue.Add(timeSpan).ToString("H:mm:ss", CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
