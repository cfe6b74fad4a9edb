/*
 * Formats a time span as zero-padded hours, minutes and seconds joined by a caller-chosen
 * separator, using the invariant culture so the digits do not depend on the user's locale.
 */
using System;
using System.Globalization;


namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.RestoreConfiguration.RestoreProgressDialog
{
	static class TimespanExtensions
	{
        #region Fields (1)

		private static CultureInfo ic = CultureInfo.InvariantCulture;
        #endregion Fields

        #region Methods (1)

		internal static string ToStringHHMMSS(this TimeSpan self, char separator)
		{
			// Only the Hours component is used, so days are dropped: 1 day 2:03:04 with ':' gives
			// "02:03:04".
			return
				self.Hours.ToString("00", ic) + separator
				+ self.Minutes.ToString("00", ic) + separator
				+ self.Seconds.ToString("00", ic);
		}

        #endregion Methods
	}
}
