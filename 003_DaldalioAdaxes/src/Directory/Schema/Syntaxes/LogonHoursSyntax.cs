/*
 * Turns a logon-hours bitmap into a readable weekly schedule. Each bit is one hour of the week in
 * UTC, with bit 0 at Sunday 00:00. ToDisplayStringCore finds each local day's UTC start,
 * LogonHoursDay collects that day's runs of allowed hours as LogonHoursInterval values, and the
 * result is either a single phrase for the whole week or days grouped by equal intervals.
 * FormatDays and FormatDay name the days in the context culture.
 */
using Daldalio.Adaxes.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Daldalio.Adaxes.Directory.Schema.Syntaxes;

internal class LogonHoursSyntax : BinarySyntax
{
    /// <summary>
    /// 21 bytes hold 168 bits, one for each hour of a 7-day week.
    /// </summary>
    private const int valueSize = 21;

    private const int daysPerWeek = 7;

    private const int hoursPerDay = 24;

    private const int hoursPerWeek = daysPerWeek * hoursPerDay;

    private const string separator = ", ";

    private const string dayHoursFormat = "{0} {1}";

    public override SyntaxType Type => SyntaxType.LogonHours;

    protected override string ToDisplayStringCore(byte[] value, LocalizationContext context)
    {
        // Any other length cannot be mapped to hours and reads as not available.
        if (value.Length != valueSize)
        {
            return context.GetString(InjectableResourceId.NotAvailable);
        }

        var bitValues = new BitArray(value);

        int utcOffset = GetTimeZoneOffset(context);

        // Days are visited starting from the culture's first day of the week, which fixes both the
        // output order and which days count as neighbours.
        int firstDayOfWeek = (int)context.CultureInfo.DateTimeFormat.FirstDayOfWeek;

        var daysIntervals = new List<LogonHoursDay>(daysPerWeek);
        // For each local day, the UTC start bit is (day * 24 - offset + 168) % 168; with UTC+2,
        // Monday gives 22 (Sunday 22:00 UTC) and Sunday wraps round to 166.
        for (int i = 0; i < daysPerWeek; i++)
        {
            // Week day number (0 = sunday, 1 = monday...).
            int dayOfWeek = (i + firstDayOfWeek) % daysPerWeek;

            // Day time start (in local time).
            int localTimeStartIndex = dayOfWeek * hoursPerDay;

            // Day time interval in UTC.
            int utcTimeStart = (localTimeStartIndex - utcOffset + hoursPerWeek) % hoursPerWeek;
            
            var logonHoursDay = new LogonHoursDay((DayOfWeek)dayOfWeek, bitValues, utcTimeStart, context);
            // Days with no allowed hour are dropped, so later steps treat the remaining days as
            // adjacent in list order.
            if (logonHoursDay.Intervals.Count > 0)
            {
                daysIntervals.Add(logonHoursDay);
            }
        }
        // A bitmap with no allowed hours leaves no days and reads as never.
        if (daysIntervals.Count == 0)
        {
            return context.GetString(InjectableResourceId.Never);
        }
        // When every listed day has exactly one interval and each equals the first day's, one
        // phrase in the long format covers the schedule; seven whole days read as anytime.
        if (daysIntervals[0].Intervals.Count == 1)
        {
            var commonInterval = daysIntervals[0].Intervals[0];
            bool equals = daysIntervals.All(day =>
                day.Intervals.Count == 1 && commonInterval.Equals(day.Intervals[0]));

            if (equals)
            {
                if (commonInterval.IsWholeDay && daysIntervals.Count == daysPerWeek)
                {
                    return context.GetString(InjectableResourceId.Anytime);
                }

                string dateStr = FormatDays(
                    daysIntervals.Select(day => day.DayOfWeek).ToArray(),
                    false,
                    context);
                string hoursStr = commonInterval.ToString(false);
                return string.Format(context.CultureInfo, dayHoursFormat, dateStr, hoursStr);
            }
        }
        // Otherwise each interval is carried in intervalsToDaysMap while the next listed day has
        // the same interval, and it is written in the short format when its run ends, so entries
        // appear in the order in which their runs end.
        var intervalsToDaysMap = new Dictionary<LogonHoursInterval, List<DayOfWeek>>();
        var sb = new StringBuilder();

        for (int i = 0; i < daysIntervals.Count; i++)
        {
            var currentDay = daysIntervals[i];

            LogonHoursDay nextDay = null;
            if (i < daysIntervals.Count - 1)
            {
                nextDay = daysIntervals[i + 1];
            }

            foreach (var interval in currentDay.Intervals)
            {
                List<DayOfWeek> intervalDays;
                // An existing list is extended in place, so the map entry already holds the added
                // day.
                if (!intervalsToDaysMap.TryGetValue(interval, out intervalDays))
                {
                    intervalDays = new List<DayOfWeek>(daysPerWeek);
                }
                intervalDays.Add(currentDay.DayOfWeek);

                // Example: Mon 8-12 and 13-17 with Tue 8-12 first emits "Mon 13-17", then "Mon -
                // Tue 8-12" once Tuesday ends the 8-12 run; the entry is then removed so that a
                // later day can start a new run.
                if (ReferenceEquals(nextDay, null) || nextDay.Intervals.Contains(interval) == false)
                {
                    intervalsToDaysMap.Remove(interval);

                    if (sb.Length > 0)
                    {
                        sb.Append(separator);
                    }
                    sb.AppendFormat(
                        context.CultureInfo,
                        dayHoursFormat,
                        FormatDays(intervalDays, true, context),
                        interval.ToString(true));
                }
                else if (intervalsToDaysMap.ContainsKey(interval) == false)
                {
                    intervalsToDaysMap.Add(interval, intervalDays);
                }
            }
        }

        return sb.ToString();
    }

    private static string FormatDays(IList<DayOfWeek> days, bool isShortFormat, LocalizationContext context)
    {
        var format = new StringBuilder();
        // All seven days collapse to the everyday string before any grouping.
        if (days.Count == daysPerWeek)
        {
            return context.GetString(InjectableResourceId.Everyday);
        }
        var daysIntervals = new List<string>();

        int start = 0;
        // Days in a row form one range, and Saturday followed by Sunday also counts through the
        // modulo; a break closes the range from days[start] to the current day.
        for (int i = 0; i < days.Count; i++)
        {
            DayOfWeek day = days[i];

            bool breakNeeded = false;
            if (i == days.Count - 1)
            {
                breakNeeded = true;
            }
            else
            {
                var nextDay = days[i + 1];
                // In a Sunday-first order, Saturday and Sunday arrive as Sunday then Saturday,
                // which do not follow each other, so they stay separate.
                if (((int)day + 1) % daysPerWeek != (int)nextDay)
                {
                    breakNeeded = true;
                }
            }

            if (breakNeeded)
            {
                DayOfWeek startDay = days[start];
                if (startDay == day)
                {
                    daysIntervals.Add(FormatDay(day, isShortFormat, context));
                }
                else
                {
                    string metaDaysInterval =
                        isShortFormat
                        ? "{0} - {1}"
                        : context.GetString(InjectableResourceId.ThroughTemplate);
                    daysIntervals.Add(string.Format(
                        context.CultureInfo,
                        metaDaysInterval,
                        FormatDay(startDay, isShortFormat, context),
                        FormatDay(day, isShortFormat, context)));
                }
                start = i + 1;
            }
        }
        // A single range is returned as it is; several ranges are joined with commas, and the last
        // one is attached through the localized and-template.
        if (daysIntervals.Count == 1)
        {
            return daysIntervals[0];
        }
        for (int i = 0; i < daysIntervals.Count - 1; i++)
        {
            if (format.Length != 0)
            {
                format.Append(separator);
            }
            format.Append(daysIntervals[i]);
        }
        string and = context.GetString(InjectableResourceId.AndTemplate);
        return string.Format(
            context.CultureInfo,
            and,
            format,
            daysIntervals[daysIntervals.Count - 1]);
    }

    private static string FormatDay(DayOfWeek day, bool isShortFormat, LocalizationContext context)
    {
        var cultureInfo = context.CultureInfo;
        return isShortFormat
            ? cultureInfo.DateTimeFormat.GetAbbreviatedDayName(day)
            : cultureInfo.DateTimeFormat.GetDayName(day);
    }

    private static int GetTimeZoneOffset(LocalizationContext context)
    {
        // BaseUtcOffset ignores daylight saving time and the cast drops fractions, so UTC+5:30
        // gives 5.
        return (int)context.TimeZone.BaseUtcOffset.TotalHours;
    }

    /// <summary>
    /// Reads 24 bits from the day's UTC start, wrapping past bit 167 back to bit 0.
    /// </summary>
    private class LogonHoursDay
    {
        private readonly DayOfWeek dayOfWeek;

        private readonly List<LogonHoursInterval> intervals;

        public LogonHoursDay(
            DayOfWeek dayOfWeek,
            BitArray logonHours,
            int dayIndexInLogonHours,
            LocalizationContext localizationContext)
        {
            this.dayOfWeek = dayOfWeek;

            intervals = new List<LogonHoursInterval>();

            // intervalLength holds the run's exclusive end hour: it starts at i + 1, grows with
            // each set bit, and zero means no run is open; bits 9 to 16 give begin 9 and end 17.
            byte intervalBegin = 0;
            byte intervalLength = 0;

            for (int i = 0; i < hoursPerDay; i++)
            {
                if (logonHours[(dayIndexInLogonHours + i) % hoursPerWeek])
                {
                    if (intervalLength == 0)
                    {
                        intervalBegin = (byte)i;
                        intervalLength = (byte)(i + 1);
                    }
                    else
                    {
                        intervalLength++;
                    }
                }
                else if (intervalLength != 0)
                {
                    var interval = new LogonHoursInterval(intervalBegin, intervalLength, localizationContext);
                    intervals.Add(interval);
                    intervalLength = 0;
                }
            }

            // A run still open after hour 23 ends at 24, so a day with every bit set yields the
            // whole-day interval 0 to 24.
            if (intervalLength != 0)
            {
                var interval = new LogonHoursInterval(intervalBegin, intervalLength, localizationContext);
                intervals.Add(interval);
            }
        }

        public DayOfWeek DayOfWeek => dayOfWeek;

        public List<LogonHoursInterval> Intervals => intervals;
    }

    /// <summary>
    /// Equality and hashing use only the hours, so equal runs on different days match as dictionary
    /// keys and in Contains.
    /// </summary>
    private readonly struct LogonHoursInterval
    {
        private readonly byte startTime;

        private readonly byte endTime;

        private readonly LocalizationContext localizationContext;

        public LogonHoursInterval(byte startTime, byte endTime, LocalizationContext localizationContext)
        {
            this.startTime = startTime;
            this.endTime = endTime;
            this.localizationContext = localizationContext;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (obj.GetType() != typeof(LogonHoursInterval))
            {
                return false;
            }
            return Equals((LogonHoursInterval)obj);
        }

        public override int GetHashCode()
        {
            return (startTime.GetHashCode() * 397) ^ endTime.GetHashCode();
        }

        public override string ToString()
        {
            return ToString(false);
        }

        public bool IsWholeDay => (startTime == 0) && (endTime == hoursPerDay);

        public bool Equals(LogonHoursInterval other)
        {
            return (startTime == other.startTime) && (endTime == other.endTime);
        }

        public string ToString(bool isShortFormat)
        {
            if (IsWholeDay)
            {
                return localizationContext.GetString(InjectableResourceId.AnytimeLowerCase);
            }

            string start = FormatTime(startTime);
            string end = FormatTime(endTime);
            string template =
                isShortFormat
                ? "{0} - {1}"
                : localizationContext.GetString(InjectableResourceId.FromToTemplate);
            return string.Format(localizationContext.CultureInfo, template, start, end);
        }

        private string FormatTime(byte hour)
        {
            // The hour is added to today's midnight and shown with the short time pattern, so hour
            // 24 lands on the next midnight.
            var now = DateTime.Today;
            now = now.AddHours(hour);
            return now.ToString("t", localizationContext.CultureInfo);
        }
    }
}
