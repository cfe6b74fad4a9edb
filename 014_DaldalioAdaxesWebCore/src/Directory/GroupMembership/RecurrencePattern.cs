/*
 * Immutable schedule description: a pattern type, start time, interval, weekday mask and day of
 * month. The only transformation is storing a day of month of 0 as -1.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.Directory.GroupMembership
{
	[Serializable]
	public class RecurrencePattern
	{
		private readonly RecurrencePatternType type;
		private readonly TimeData startTime;
		private readonly int interval;
		private readonly DaysOfWeekType dayOfWeekMask;
		private readonly int dayOfMonth;

		public RecurrencePattern(RecurrencePatternType type, TimeData startTime, int interval,
			DaysOfWeekType dayOfWeekMask, int dayOfMonth)
		{
			this.type = type;
			this.startTime = startTime;
			this.interval = interval;
			this.dayOfWeekMask = dayOfWeekMask;
			// A zero day of month becomes -1; other values, including negatives or numbers over
			// 31, are kept, e.g. 0 gives -1 and 15 stays 15.
			this.dayOfMonth = (dayOfMonth == 0) ? -1 : dayOfMonth;
		}

		public RecurrencePatternType Type => type;
		public TimeData StartTime => startTime;
		public int Interval => interval;
		public DaysOfWeekType DayOfWeekMask => dayOfWeekMask;
		public int DayOfMonth => dayOfMonth;
	}
}
