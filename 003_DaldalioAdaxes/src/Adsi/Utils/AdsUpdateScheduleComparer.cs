/*
 * Orders update schedules given as XML strings by deserializing each one into an
 * AdmRecurrencePattern and comparing the patterns. Null or empty strings sort first, then strings
 * that fail to deserialize, then valid patterns. Valid patterns are ranked by recurrence type in
 * the order none, once, minutely, hourly, daily, weekly, monthly. Within a type they are ranked by
 * a type-specific key, and time of day breaks ties for daily, weekly and monthly patterns. The
 * comparer keeps no state, so the single Instance can be shared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Daldalio.Adaxes.Interop.Adsi.ScheduledTasks;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Utils
{
    public class AdsUpdateScheduleComparer : IComparer, IComparer<string>
    {
        internal static readonly AdsUpdateScheduleComparer Instance = new AdsUpdateScheduleComparer();

        const int xLessY    = -1;
        const int xEqualY   = 0;
        const int xGreaterY = 1;

        #region IComparer Implementation

        /// <summary>
        /// An argument that is not a string becomes null through the as cast, so the string
        /// overload ranks it like an empty string.
        /// </summary>
        public int Compare(object x, object y)
        {
            if (x == null && y == null)
                return xEqualY;
            if (x == null)
                return xLessY;
            if (y == null)
                return xGreaterY;

            string xValue = x as String;
            string yValue = y as String;

            return Compare(xValue, yValue);
        }

        public int Compare(string x, string y)
        {
            if (string.IsNullOrEmpty(x) && string.IsNullOrEmpty(y))
                return xEqualY;
            if (string.IsNullOrEmpty(x))
                return xLessY;
            if (string.IsNullOrEmpty(y))
                return xGreaterY;

            AdmRecurrencePattern xUpdateSchedule = GetUpdateSchedule(x);
            AdmRecurrencePattern yUpdateSchedule = GetUpdateSchedule(y);

            return Compare(xUpdateSchedule, yUpdateSchedule);
        }
        #endregion

        private static int Compare(AdmRecurrencePattern x, AdmRecurrencePattern y)
        {
            if (x == null && y == null)
                return xEqualY;
            if (x == null)
                return xLessY;
            if (y == null)
                return xGreaterY;

            int result;

            // A recurrence type outside the seven known ones gets weight -1 and sorts before NONE.
            // When the weights tie but no switch case matches, including two NONE patterns, the
            // patterns count as equal.
            int xType = GetRecurrenceTypeWeight(x.RecurrenceType);
            int yType = GetRecurrenceTypeWeight(y.RecurrenceType);

            if ((result = xType.CompareTo(yType)) != xEqualY)
                return result;

            // In this place data types are equal.
            // ReSharper disable once PossibleNullReferenceException

            switch (x.RecurrenceType)
            {
                // A one-time pattern compares its full start date and time, not just the time of
                // day.
                case ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_ONCE:
                    return x.PatternStartDateTime.CompareTo(y.PatternStartDateTime);
                // Minutely and hourly patterns compare only the interval; their start times are
                // ignored.
                case ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_MINUTELY:
                case ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_HOURLY:
                    return x.Interval.CompareTo(y.Interval);
                case ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_DAILY:
                    {
                        return (result = (x.Interval.CompareTo(y.Interval)))
                                != xEqualY
                                    ? result
                                    : CompareStartTime(x, y);
                    }
                case ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_WEEKLY:
                    {
                        // The weight ranks patterns by how many days are enabled first, and by the
                        // raw mask second.
                        int xValue = GetDaysOfWeekWeight(x.DayOfWeekMask);
                        int yValue = GetDaysOfWeekWeight(y.DayOfWeekMask);

                        return (result = (xValue.CompareTo(yValue)))
                               != xEqualY
                                   ? result
                                   : CompareStartTime(x, y);
                    }
                case ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_MONTHLY:
                    {
                        int xValue = GetDayOfMonthWeight(x.DayOfMonth);
                        int yValue = GetDayOfMonthWeight(y.DayOfMonth);

                        return (result = (xValue.CompareTo(yValue)))
                               != xEqualY
                                   ? result
                                   : CompareStartTime(x, y);
                    }
                default:
                    return xEqualY;
            }
        }

        private static int GetRecurrenceTypeWeight(ADM_RECURRENCEPATTERNTYPE_ENUM recurrenceType)
        {
            switch (recurrenceType)
            {
                case ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_NONE:
                    return 0;
                case ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_ONCE:
                    return 1;
                case ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_MINUTELY:
                    return 2;
                case ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_HOURLY:
                    return 3;
                case ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_DAILY:
                    return 4;
                case ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_WEEKLY:
                    return 5;
                case ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_MONTHLY:
                    return 6;
                default:
                    return -1;
            }
        }

        private static int GetDaysOfWeekWeight(ADM_DAYSOFWEEK_ENUM daysOfWeek)
        {
            int intDaysOfWeek = (int) daysOfWeek;
            // Shifting the count left by 8 lets it outweigh any 7-bit mask. For example, mask 3
            // (two days) gives 2*256+3 = 515, and mask 64 (one day) gives 256+64 = 320, so the
            // pattern with fewer days sorts first.
            return (GetEnabledDaysOfWeekCount(intDaysOfWeek) << 8) + intDaysOfWeek;
        }

        private static int GetEnabledDaysOfWeekCount(int daysOfWeek)
        {
            if (daysOfWeek == 0)
                return 0;

            int count = 0;
            // Only the lowest seven bits are counted, one per day; any higher bits affect only the
            // raw-mask tie-break.
            for (int index = 0; index < 7; index++)
            {
                if ((daysOfWeek & 1) != 0)
                    count++;

                daysOfWeek >>= 1;
            }

            return count;
        }

        private static int GetDayOfMonthWeight(int dayOfMonth)
        {
            // A day of month of -1 is mapped to 32, so it sorts after every day from 1 to 31.
            if (dayOfMonth == -1)
                return 32;
            return dayOfMonth;
        }

        private static int CompareStartTime(IAdmRecurrencePattern x, IAdmRecurrencePattern y)
        {
            // Only the time of day is compared, so patterns starting on different dates at the
            // same clock time are treated as equal here.
            return x.PatternStartDateTime.TimeOfDay.CompareTo(y.PatternStartDateTime.TimeOfDay);
        }

        private static AdmRecurrencePattern GetUpdateSchedule(string updateScheduleXml)
        {
            try
            {
                // Any decoding or deserialization exception, or a result that is not an
                // AdmRecurrencePattern (the cast throws), yields null. Compare then ranks that
                // null below every valid pattern.
                return (AdmRecurrencePattern)XmlSerializationHelper.DeserializeObject(Encoding.UTF8.GetBytes(updateScheduleXml));
            }
            catch
            {
                return null;
            }
        }
    }
}
