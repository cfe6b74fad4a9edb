/*
 * Normalizes message text to end in one period: trailing newlines, spaces and dots are cut, then a
 * period is added, so "Done..\r\n" becomes "Done.".
 */
using System;


namespace Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions
{
	static class StringExtensions
	{
		#region Methods (1)

		internal static string EnsureAccuracy(this string self)
		{
			if (self == null)
			{
				throw new ArgumentNullException("self");
			}

			var eatEnding = new[] { '\n', '\r', ' ', '.' };

			string cleaned = self.TrimEnd(eatEnding);
			// Input made only of those characters comes back empty.
			if (cleaned.Length > 0 && cleaned[cleaned.Length - 1] != '.')
			{
				cleaned += '.';
			}

			return cleaned;
		}

        #endregion Methods
	}
}
