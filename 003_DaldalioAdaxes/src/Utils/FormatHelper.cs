/*
 * Turns time values into short localized phrases. AsDaysLeft describes how long remains until a
 * deadline: today, tomorrow, one day or N days. AsDuration shows only the largest nonzero unit of
 * a span, except that minutes and seconds may appear together. Its texts come from a
 * LocalizationContext, while AsDaysLeft uses fixed resource strings.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Utils
{
    public static class FormatHelper
    {
        public static string AsDaysLeft(DateTime now, DateTime endDate)
        {
            // A deadline at or before now has no remaining time, so the not-available text is
            // returned instead of a zero or negative count.
            if (endDate <= now)
            {
                return Strings.NotAvailable;
            }
            TimeSpan left = endDate - now;
            // Days truncates: a span of 3 days 5 hours gives 3, and anything under 2 days lands in
            // the branch below.
            int daysLeft = left.Days;
            if (daysLeft <= 1)
            {
                // Only day-of-month numbers are compared, which works because the end lies less
                // than two days ahead; e.g. now on the 5th at 10:00 and end on the 5th at 20:00
                // gives the today text, while an end on the 6th gives tomorrow.
                if (now.Day == endDate.Day)
                {
                    return Strings.SpanLeftToday;
                }
                DateTime tomorrow = now.AddDays(1);
                if (endDate.Day == tomorrow.Day)
                {
                    return Strings.SpanLeftTomorrow;
                }
                // Reached when the end is under two days away but on a later day than tomorrow,
                // e.g. from the 1st at 23:00 to the 3rd at 01:00 (1 day 2 hours).
                return Strings.SpanLeftOneDay;
            }
            return string.Format(CultureInfo.CurrentCulture, Strings.SpanLeftNDaysTemplate, daysLeft);
        }

        public static string AsDuration(TimeSpan value, LocalizationContext localizationContext)
        {
            // Duration drops the sign, so -90 seconds formats the same as 90 seconds.
            var duration = value.Duration();
            // Once days or hours are present, only that unit is shown: 1 day 5 hours yields just
            // the one-day text.
            if (duration.Days != 0)
            {
                return FormatSingularOrPlural(duration.Days,
                                              localizationContext.GetString(InjectableResourceId.OneDay),
                                              localizationContext.GetString(InjectableResourceId.DaysTemplate));
            }
            if (duration.Hours != 0)
            {
                return FormatSingularOrPlural(duration.Hours,
                                              localizationContext.GetString(InjectableResourceId.OneHour),
                                              localizationContext.GetString(InjectableResourceId.HoursTemplate));
            }
            string minutes = null;
            if (duration.Minutes != 0)
            {
                minutes = FormatSingularOrPlural(duration.Minutes,
                                                 localizationContext.GetString(InjectableResourceId.OneMinute),
                                                 localizationContext.GetString(InjectableResourceId.MinutesTemplate));
            }
            string seconds = null;
            if (duration.Seconds != 0)
            {
                seconds = FormatSingularOrPlural(duration.Seconds,
                                                 localizationContext.GetString(InjectableResourceId.OneSecond),
                                                 localizationContext.GetString(InjectableResourceId.SecondsTemplate));
            }
            // Minutes and seconds are the only units combined; 90 seconds gives the and-template
            // filled with the one-minute text and the 30-seconds text.
            if (minutes != null && seconds != null)
            {
                return String.Format(CultureInfo.CurrentCulture,
                                     localizationContext.GetString(InjectableResourceId.AndTemplate),
                                     minutes, seconds);
            }
            if (minutes != null)
            {
                return minutes;
            }
            if (seconds != null)
            {
                return seconds;
            }
            // Spans under one second, including zero, end here.
            return localizationContext.GetString(InjectableResourceId.LessThanSecondLower);
        }

        static string FormatSingularOrPlural(int count, string singular, string pluralTemplate)
        {
            // count is never 0 when called from AsDuration, because every call there is guarded by
            // a nonzero check.
            if (count == 1)
            {
                return singular;
            }

            return string.Format(CultureInfo.CurrentCulture, pluralTemplate, count);
        }
    }
}
