/*
 * Serializable, immutable description of a recurring schedule, using the scheduled-task interop
 * enums: a pattern type, a start time, an interval, a days-of-week bitmask and a day of month. All
 * values are fixed by the constructor and read back through get-only properties. The only value it
 * changes is the day of month.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.ScheduledTasks;

namespace Daldalio.Adaxes.Web.Core.Directory
{
    [Serializable]
    public class RecurrencePattern
    {
        private readonly ADM_RECURRENCEPATTERNTYPE_ENUM type;
        private readonly TimeData startTime;
        private readonly int interval;
        private readonly ADM_DAYSOFWEEK_ENUM dayOfWeekMask;
        private readonly int dayOfMonth;

        public RecurrencePattern(ADM_RECURRENCEPATTERNTYPE_ENUM type, TimeData startTime, int interval, ADM_DAYSOFWEEK_ENUM dayOfWeekMask, int dayOfMonth)
        {
            this.type = type;
            this.startTime = startTime;
            this.interval = interval;
            this.dayOfWeekMask = dayOfWeekMask;
            // A zero day of month is stored as -1, so passing 0 makes DayOfMonth return -1; every
            // other value, negatives included, is kept unchanged.
            this.dayOfMonth = (dayOfMonth == 0) ? -1 : dayOfMonth;
        }

        public ADM_RECURRENCEPATTERNTYPE_ENUM Type
        {
            get
            {
                return type;
            }
        }

        public TimeData StartTime
        {
            get
            {
                return startTime;
            }
        }

        public int Interval
        {
            get
            {
                return interval;
            }
        }

        public ADM_DAYSOFWEEK_ENUM DayOfWeekMask
        {
            get
            {
                return dayOfWeekMask;
            }
        }

        public int DayOfMonth
        {
            get
            {
                return dayOfMonth;
            }
        }
    }
}
