/*
 * Formats a DateTime for display with a per-culture pattern. A fixed table covers common cultures;
 * any other culture gets a pattern derived from its own date patterns, which is then cached in the
 * same table. The derived pattern is a day, abbreviated-month, four-digit-year date followed by
 * the culture's short time pattern.
 */
namespace Daldalio.Adaxes.Utils
{
	using System;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.Globalization;

	internal static class DateTimeExtensions
    {
		/// <summary>
		/// Keyed by CultureInfo.Name; the concurrent dictionary lets lookups and inserts run on
		/// several threads.
		/// </summary>
		private static readonly ConcurrentDictionary<string, string> cultureDisplayDatePairs = new ConcurrentDictionary<string, string>(new Dictionary<string, string>
		{
			{ "en-US", "MMM d, yyyy h:mm tt" },
			{ "en-UK", "d MMM yyyy h:mm tt" },
			{ "en-GB", "d MMM yyyy h:mm tt" },
			{ "en-CA", "MMM d, yyyy h:mm tt" },
			{ "en-AU", "d MMM yyyy h:mm tt" },
			{ "fr-FR", "d MMM yyyy HH:mm" },
			{ "fr-CA", "d MMM yyyy HH:mm" },
			{ "de-DE", "d. MMM yyyy HH:mm" },
			{ "de-AT", "d. MMM yyyy HH:mm" },
			{ "es-ES", "d MMM yyyy H:mm" },
			{ "es-MX", "d MMM yyyy hh:mm tt" }
		});

		public static string ToDisplayString(this DateTime dateTime, CultureInfo cultureInfo)
		{
			if (!cultureDisplayDatePairs.TryGetValue(cultureInfo.Name, out string dateFormat))
			{
				dateFormat = GetDisplayDateTimeFormat(cultureInfo);
				// If two threads derive a format at once, TryAdd keeps whichever was stored first.
				cultureDisplayDatePairs.TryAdd(cultureInfo.Name, dateFormat);
			}

			return dateTime.ToString(dateFormat, cultureInfo);
		}

		private static string GetDisplayDateTimeFormat(CultureInfo culture)
		{
			var allDatePatterns = culture.DateTimeFormat.GetAllDateTimePatterns();
			var displayDatePattern = string.Empty;
			
			foreach (var datePattern in allDatePatterns)
			{
				if (datePattern.Contains("dd") || datePattern.Contains("d"))
				{
					// Takes the first pattern with a day, an abbreviated month and a four-digit
					// year but no weekday name or time parts, for example "d MMM yyyy".
					if (!datePattern.Contains("ddd") && !datePattern.Contains("dddd") &&
						datePattern.Contains("MMM") && !datePattern.Contains("MMMM") &&
						datePattern.Contains("yyyy") &&
						!datePattern.Contains("s") && !datePattern.Contains("H") && !datePattern.Contains("m"))
					{
						displayDatePattern = datePattern;
						break;
					}
				}
			}

			if (string.IsNullOrEmpty(displayDatePattern))
			{
				displayDatePattern = culture.DateTimeFormat.ShortDatePattern;
			}

			return string.Format(culture, "{0} {1}", displayDatePattern, culture.DateTimeFormat.ShortTimePattern);
		}
	}
}
