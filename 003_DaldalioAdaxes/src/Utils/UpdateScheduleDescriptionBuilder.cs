/*
 * Turns a recurrence pattern from the scheduled-task interop layer into one localized sentence for
 * display. BuildScheduleDescription first shifts the pattern's start into the time zone of the
 * current LocalizationContext, then branches on the recurrence type and fills a format resource
 * with pieces made by the private helpers: a clock time, a long date, a relative day count, a
 * joined weekday list or an ordinal day of month. Day arithmetic compares calendar dates only, so
 * the time of day never changes which relative phrase is picked.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Daldalio.Adaxes.Interop.Adsi.ScheduledTasks;

namespace Daldalio.Adaxes.Utils
{
    internal static class UpdateScheduleDescriptionBuilder
    {
        internal static string BuildScheduleDescription(IAdmRecurrencePattern updateSchedule)
        {
            LocalizationContext localizationContext = LocalizationContext.Current;

            DateTime patternStartTime = updateSchedule.PatternStartDateTime;
            // ToUniversalTime yields a Utc-kind value, which ConvertTimeFromUtc accepts (it
            // rejects Local-kind input); a Local or Unspecified start is first read as
            // machine-local time, then shown in the context's zone.
            patternStartTime = TimeZoneInfo.ConvertTimeFromUtc(patternStartTime.ToUniversalTime(), localizationContext.TimeZone);

            switch (updateSchedule.RecurrenceType)
            {
                case ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_NONE:
                    return localizationContext.GetString(InjectableResourceId.Never);
                case ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_ONCE:
                    // Today is taken in the same zone as the start time so both sides of each
                    // calendar comparison share the same day boundaries.
                    DateTime todayTime = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, localizationContext.TimeZone);
                    // Order matters: the exact checks for 0, plus or minus 1 and plus or minus 2
                    // days run before the 30-day ranges, which would also match them, so the
                    // ranges in effect cover 3 to 30 days away.
                    if (IsSameDay(patternStartTime, todayTime))
                    {
                        return string.Format(CultureInfo.CurrentCulture,
                            localizationContext.GetString(InjectableResourceId.UpdateScheduleToday), BuildDisplayTime(patternStartTime));
                    }
                    if (IsSameDay(patternStartTime, todayTime.AddDays(-1)))
                    {
                        return string.Format(CultureInfo.CurrentCulture,
                            localizationContext.GetString(InjectableResourceId.UpdateScheduleYesterday), BuildDisplayTime(patternStartTime));
                    }
                    if (IsSameDay(patternStartTime, todayTime.AddDays(1)))
                    {
                        return string.Format(CultureInfo.CurrentCulture,
                            localizationContext.GetString(InjectableResourceId.UpdateScheduleTomorrow), BuildDisplayTime(patternStartTime));
                    }
                    if (IsSameDay(patternStartTime, todayTime.AddDays(-2)))
                    {
                        return string.Format(CultureInfo.CurrentCulture,
                            localizationContext.GetString(InjectableResourceId.UpdateScheduleTheDayBeforeYesterday), BuildDisplayTime(patternStartTime));
                    }
                    if (IsSameDay(patternStartTime, todayTime.AddDays(2)))
                    {
                        return string.Format(CultureInfo.CurrentCulture,
                            localizationContext.GetString(InjectableResourceId.UpdateScheduleTheDayAfterTomorrow), BuildDisplayTime(patternStartTime));
                    }
                    if (IsDuringLastDays(30, patternStartTime, todayTime))
                    {
                        // With a start on the 5th and today the 10th, GetDaysBetween gives -5, so
                        // the negated value reads as 5 days ago.
                        int days = -GetDaysBetween(patternStartTime, todayTime);
                        return string.Format(CultureInfo.CurrentCulture,
                            localizationContext.GetString(InjectableResourceId.UpdateScheduleDaysAgo), days, BuildDisplayTime(patternStartTime));
                    }
                    if (IsDuringNextDays(30, patternStartTime, todayTime))
                    {
                        // With a start on the 20th and today the 10th, GetDaysBetween gives 10,
                        // passed on as a positive count.
                        int days = GetDaysBetween(patternStartTime, todayTime);
                        return string.Format(CultureInfo.CurrentCulture,
                            localizationContext.GetString(InjectableResourceId.UpdateScheduleInDays), days, BuildDisplayTime(patternStartTime));
                    }
                    // Reached only when the start is more than 30 calendar days away in either
                    // direction.
                    return string.Format(CultureInfo.CurrentCulture,
                        localizationContext.GetString(InjectableResourceId.UpdateScheduleSpecificDate),
                        BuildDisplayDate(patternStartTime), BuildDisplayTime(patternStartTime));
                case ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_MINUTELY:
                    // Interval 1 picks the singular resource with no number; every other value,
                    // including 0, is formatted into the plural resource.
                    if (updateSchedule.Interval == 1)
                    {
                        return localizationContext.GetString(InjectableResourceId.UpdateScheduleEveryMinute);
                    }
                    return string.Format(CultureInfo.CurrentCulture,
                        localizationContext.GetString(InjectableResourceId.UpdateScheduleEveryMinutes), updateSchedule.Interval);
                case ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_HOURLY:
                    if (updateSchedule.Interval == 1)
                    {
                        return localizationContext.GetString(InjectableResourceId.UpdateScheduleEveryHour);
                    }
                    return string.Format(CultureInfo.CurrentCulture,
                        localizationContext.GetString(InjectableResourceId.UpdateScheduleEveryHours), updateSchedule.Interval);
                case ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_DAILY:
                    if (updateSchedule.Interval == 1)
                    {
                        // Unlike the minutely and hourly cases, the daily, weekly and monthly
                        // texts also carry the start's clock time.
                        return string.Format(CultureInfo.CurrentCulture,
                            localizationContext.GetString(InjectableResourceId.UpdateScheduleEveryDay),
                            BuildDisplayTime(patternStartTime));
                    }
                    return string.Format(CultureInfo.CurrentCulture,
                        localizationContext.GetString(InjectableResourceId.UpdateScheduleEveryDays),
                        updateSchedule.Interval, BuildDisplayTime(patternStartTime));
                case ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_WEEKLY:
                    // The pattern's Interval is not read here; only the selected weekdays and the
                    // start time go into the text.
                    string days1 = BuildWeekDays(updateSchedule.DayOfWeekMask);
                    return string.Format(CultureInfo.CurrentCulture,
                        localizationContext.GetString(InjectableResourceId.UpdateScheduleEveryWeek), days1, BuildDisplayTime(patternStartTime));
                case ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_MONTHLY:
                    // DayOfMonth -1 is mapped to the last-day resource by GetMonthDayName.
                    string days2 = GetMonthDayName(updateSchedule.DayOfMonth);
                    return string.Format(CultureInfo.CurrentCulture,
                        localizationContext.GetString(InjectableResourceId.UpdateScheduleEveryMonth), days2, BuildDisplayTime(patternStartTime));
                default:
                    // Any recurrence type not listed above, including values outside the enum,
                    // gets the NotAvailable text.
                    return localizationContext.GetString(InjectableResourceId.NotAvailable);
            }
        }

        private static string BuildDisplayDate(DateTime time)
        {
            // Formats with the thread's current culture, whereas BuildDisplayTime uses the
            // localization context's culture.
            return time.ToLongDateString();
        }

        private static string BuildDisplayTime(DateTime time)
        {
            CultureInfo culture = LocalizationContext.Current.CultureInfo;
            // Cultures with an empty AM designator get 24-hour H:mm; others get 12-hour h:mm tt,
            // e.g. 14:05 in en-US becomes 2:05 PM.
            string format = string.IsNullOrEmpty(culture.DateTimeFormat.AMDesignator) ? "H:mm" : "h:mm tt";
            return time.ToString(format, culture);
        }

        private static bool IsSameDay(DateTime dateTime1, DateTime dateTime2)
        {
            // Only calendar dates are compared, so 00:01 and 23:59 on the same date count as the
            // same day.
            return (GetDaysBetween(dateTime1, dateTime2) == 0);
        }

        private static bool IsDuringLastDays(int days, DateTime dateTime, DateTime now)
        {
            int daysBetween = GetDaysBetween(dateTime, now);
            // True for 1 up to days calendar days in the past; today (0) and any future date are
            // excluded.
            return daysBetween < 0 && daysBetween >= -days;
        }

        private static bool IsDuringNextDays(int days, DateTime dateTime, DateTime now)
        {
            int daysBetween = GetDaysBetween(dateTime, now);
            // True for 1 up to days calendar days ahead; today and past dates are excluded.
            return daysBetween > 0 && daysBetween <= days;
        }

        private static int GetDaysBetween(DateTime dateTime1, DateTime dateTime2)
        {
            // Positive when dateTime1 falls on a later date than dateTime2: the 12th against the
            // 10th gives 2, whatever the times of day.
            return (dateTime1.Date - dateTime2.Date).Days;
        }

        private static string BuildWeekDays(ADM_DAYSOFWEEK_ENUM weekMask)
        {
            LocalizationContext localizationContext = LocalizationContext.Current;
            List<ADM_DAYSOFWEEK_ENUM> days = GetDays(weekMask);
            // GetDays gives null rather than an empty list when no weekday bit is set, which is
            // the case this check is there to catch.
            if (days.IsNullOrEmpty())
            {
                return localizationContext.GetString(InjectableResourceId.NotAvailable);
            }

            // Three or more days switch every name to its short form; one or two days use full
            // names.
            bool useShortVersion = days.Count > 2;
            var result = new StringBuilder();
            for (int i = 0; i < days.Count; i++)
            {
                ADM_DAYSOFWEEK_ENUM day = days[i];

                // Separators go before each name after the first: ", " before middle names and the
                // localized And word with spaces before the last. Monday, Wednesday and Friday
                // give short Monday, ", ", short Wednesday, " And ", short Friday; a single day is
                // just its name.
                if (i != 0)
                {
                    if (i != days.Count - 1)
                    {
                        result.Append(", ");
                    }
                    else
                    {
                        result.Append(' ');
                        result.Append(localizationContext.GetString(InjectableResourceId.And));
                        result.Append(' ');
                    }
                }

                string weekDayName = GetWeekDayName(day, useShortVersion);
                result.Append(weekDayName);
            }
            return result.ToString();
        }

        /// <summary>
        /// Collects the set days in fixed Monday-to-Sunday order, so the joined text follows that
        /// order whatever the mask's bit layout.
        /// </summary>
        private static List<ADM_DAYSOFWEEK_ENUM> GetDays(ADM_DAYSOFWEEK_ENUM weekMask)
        {
            var result = new List<ADM_DAYSOFWEEK_ENUM>();
            if (IsHasDay(weekMask, ADM_DAYSOFWEEK_ENUM.ADM_DAYSOFWEEK_MONDAY))
            {
                result.Add(ADM_DAYSOFWEEK_ENUM.ADM_DAYSOFWEEK_MONDAY);
            }
            if (IsHasDay(weekMask, ADM_DAYSOFWEEK_ENUM.ADM_DAYSOFWEEK_TUESDAY))
            {
                result.Add(ADM_DAYSOFWEEK_ENUM.ADM_DAYSOFWEEK_TUESDAY);
            }
            if (IsHasDay(weekMask, ADM_DAYSOFWEEK_ENUM.ADM_DAYSOFWEEK_WEDNESDAY))
            {
                result.Add(ADM_DAYSOFWEEK_ENUM.ADM_DAYSOFWEEK_WEDNESDAY);
            }
            if (IsHasDay(weekMask, ADM_DAYSOFWEEK_ENUM.ADM_DAYSOFWEEK_THURSDAY))
            {
                result.Add(ADM_DAYSOFWEEK_ENUM.ADM_DAYSOFWEEK_THURSDAY);
            }
            if (IsHasDay(weekMask, ADM_DAYSOFWEEK_ENUM.ADM_DAYSOFWEEK_FRIDAY))
            {
                result.Add(ADM_DAYSOFWEEK_ENUM.ADM_DAYSOFWEEK_FRIDAY);
            }
            if (IsHasDay(weekMask, ADM_DAYSOFWEEK_ENUM.ADM_DAYSOFWEEK_SATURDAY))
            {
                result.Add(ADM_DAYSOFWEEK_ENUM.ADM_DAYSOFWEEK_SATURDAY);
            }
            if (IsHasDay(weekMask, ADM_DAYSOFWEEK_ENUM.ADM_DAYSOFWEEK_SUNDAY))
            {
                result.Add(ADM_DAYSOFWEEK_ENUM.ADM_DAYSOFWEEK_SUNDAY);
            }

            if (result.IsNullOrEmpty())
            {
                return null;
            }

            return result;
        }

        private static bool IsHasDay(ADM_DAYSOFWEEK_ENUM weekMask, ADM_DAYSOFWEEK_ENUM dayOfWeek)
        {
            // True only when every bit of dayOfWeek is present in weekMask.
            return ((weekMask & dayOfWeek) == dayOfWeek);
        }

        /// <summary>
        /// Gives null for any value other than the seven single days; GetDays only ever adds those
        /// seven.
        /// </summary>
        private static string GetWeekDayName(ADM_DAYSOFWEEK_ENUM dayOfWeek, bool useShortVersion)
        {
            LocalizationContext localizationContext = LocalizationContext.Current;
            switch (dayOfWeek)
            {
                case ADM_DAYSOFWEEK_ENUM.ADM_DAYSOFWEEK_MONDAY:
                    return useShortVersion
                        ? localizationContext.GetString(InjectableResourceId.MondayShort)
                        : localizationContext.GetString(InjectableResourceId.Monday);
                case ADM_DAYSOFWEEK_ENUM.ADM_DAYSOFWEEK_TUESDAY:
                    return useShortVersion
                        ? localizationContext.GetString(InjectableResourceId.TuesdayShort)
                        : localizationContext.GetString(InjectableResourceId.Tuesday);
                case ADM_DAYSOFWEEK_ENUM.ADM_DAYSOFWEEK_WEDNESDAY:
                    return useShortVersion
                        ? localizationContext.GetString(InjectableResourceId.WednesdayShort)
                        : localizationContext.GetString(InjectableResourceId.Wednesday);
                case ADM_DAYSOFWEEK_ENUM.ADM_DAYSOFWEEK_THURSDAY:
                    return useShortVersion
                        ? localizationContext.GetString(InjectableResourceId.ThursdayShort)
                        : localizationContext.GetString(InjectableResourceId.Thursday);
                case ADM_DAYSOFWEEK_ENUM.ADM_DAYSOFWEEK_FRIDAY:
                    return useShortVersion
                        ? localizationContext.GetString(InjectableResourceId.FridayShort)
                        : localizationContext.GetString(InjectableResourceId.Friday);
                case ADM_DAYSOFWEEK_ENUM.ADM_DAYSOFWEEK_SATURDAY:
                    return useShortVersion
                        ? localizationContext.GetString(InjectableResourceId.SaturdayShort)
                        : localizationContext.GetString(InjectableResourceId.Saturday);
                case ADM_DAYSOFWEEK_ENUM.ADM_DAYSOFWEEK_SUNDAY:
                    return useShortVersion
                        ? localizationContext.GetString(InjectableResourceId.SundayShort)
                        : localizationContext.GetString(InjectableResourceId.Sunday);
            }
            return null;
        }

        private static string GetMonthDayName(int dayOfMonth)
        {
            LocalizationContext localizationContext = LocalizationContext.Current;

            // -1 is handled before the switch and maps to the last-day resource.
            if (dayOfMonth == -1)
            {
                return localizationContext.GetString(InjectableResourceId.DayOfMonthLastDay);
            }

            switch (dayOfMonth)
            {
                case 1:
                    return localizationContext.GetString(InjectableResourceId.DayOfMonth1);
                case 2:
                    return localizationContext.GetString(InjectableResourceId.DayOfMonth2);
                case 3:
                    return localizationContext.GetString(InjectableResourceId.DayOfMonth3);
                case 4:
                    return localizationContext.GetString(InjectableResourceId.DayOfMonth4);
                case 5:
                    return localizationContext.GetString(InjectableResourceId.DayOfMonth5);
                case 6:
                    return localizationContext.GetString(InjectableResourceId.DayOfMonth6);
                case 7:
                    return localizationContext.GetString(InjectableResourceId.DayOfMonth7);
                case 8:
                    return localizationContext.GetString(InjectableResourceId.DayOfMonth8);
                case 9:
                    return localizationContext.GetString(InjectableResourceId.DayOfMonth9);
                case 10:
                    return localizationContext.GetString(InjectableResourceId.DayOfMonth10);
                case 11:
                    return localizationContext.GetString(InjectableResourceId.DayOfMonth11);
                case 12:
                    return localizationContext.GetString(InjectableResourceId.DayOfMonth12);
                case 13:
                    return localizationContext.GetString(InjectableResourceId.DayOfMonth13);
                case 14:
                    return localizationContext.GetString(InjectableResourceId.DayOfMonth14);
                case 15:
                    return localizationContext.GetString(InjectableResourceId.DayOfMonth15);
                case 16:
                    return localizationContext.GetString(InjectableResourceId.DayOfMonth16);
                case 17:
                    return localizationContext.GetString(InjectableResourceId.DayOfMonth17);
                case 18:
                    return localizationContext.GetString(InjectableResourceId.DayOfMonth18);
                case 19:
                    return localizationContext.GetString(InjectableResourceId.DayOfMonth19);
                case 20:
                    return localizationContext.GetString(InjectableResourceId.DayOfMonth20);
                case 21:
                    return localizationContext.GetString(InjectableResourceId.DayOfMonth21);
                case 22:
                    return localizationContext.GetString(InjectableResourceId.DayOfMonth22);
                case 23:
                    return localizationContext.GetString(InjectableResourceId.DayOfMonth23);
                case 24:
                    return localizationContext.GetString(InjectableResourceId.DayOfMonth24);
                case 25:
                    return localizationContext.GetString(InjectableResourceId.DayOfMonth25);
                case 26:
                    return localizationContext.GetString(InjectableResourceId.DayOfMonth26);
                case 27:
                    return localizationContext.GetString(InjectableResourceId.DayOfMonth27);
                case 28:
                    return localizationContext.GetString(InjectableResourceId.DayOfMonth28);
                case 29:
                    return localizationContext.GetString(InjectableResourceId.DayOfMonth29);
                case 30:
                    return localizationContext.GetString(InjectableResourceId.DayOfMonth30);
                case 31:
                    return localizationContext.GetString(InjectableResourceId.DayOfMonth31);
                default:
                    // Values outside 1 to 31 other than -1, such as 0 or 32, fall back to the bare
                    // number in invariant digits, e.g. 32.
                    return dayOfMonth.ToString(CultureInfo.InvariantCulture);
            }
        }
    }
}
