/*
 * Immutable time of day as an hour from 0 to 23 and a minute from 0 to 59. The constructor rejects
 * values outside either range, so (24, 0) or (9, 60) throws ArgumentOutOfRangeException;
 * default(TimeData) is 00:00.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Daldalio.Adaxes.Web.Core.Directory
{
	[Serializable]
	public struct TimeData
	{
		private readonly int hour;
		private readonly int minute;

		private const int maxHour = 23;
		private const int maxMinute = 59;

		public TimeData(int hour, int minute)
		{
			if (hour < 0 || hour > maxHour)
				throw new ArgumentOutOfRangeException("hour");

			this.hour = hour;

			if (minute < 0 || minute > maxMinute)
				throw new ArgumentOutOfRangeException("minute");

			this.minute = minute;
		}

		/// <summary>	
		/// 24 hour
		/// </summary>
		public int Hour
		{
			get { return hour; }
		}

		public int Minute
		{
			get { return minute; }
		}
	}
}
