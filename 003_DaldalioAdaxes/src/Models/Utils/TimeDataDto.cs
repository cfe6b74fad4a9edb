/*
 * A time of day in hours and minutes, held as an immutable value type that compares equal when
 * both fields match; default(TimeDataDto) is 00:00.
 */
using System;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.Utils
{
	[Serializable]
	public struct TimeDataDto : IEquatable<TimeDataDto>
	{
		private const int maxHour = 23;
		private const int maxMinute = 59;

		private readonly int hour;
		private readonly int minute;

		/// <summary>
		/// Accepts hour 0 to 23 and minute 0 to 59 and throws ArgumentOutOfRangeException
		/// otherwise, checking hour before minute; JSON deserialization also goes through this
		/// constructor.
		/// </summary>
		[JsonConstructor]
		public TimeDataDto(int hour, int minute)
		{
			if (hour < 0 || hour > maxHour)
				throw new ArgumentOutOfRangeException(nameof(hour));
			this.hour = hour;

			if (minute < 0 || minute > maxMinute)
				throw new ArgumentOutOfRangeException(nameof(minute));
			this.minute = minute;
		}

		public int Hour
		{
			get { return hour; }
		}

		public int Minute
		{
			get { return minute; }
		}

		/// <summary>
		/// For example, 10:30 hashes to (10 * 397) ^ 30 = 3970 ^ 30 = 3996.
		/// </summary>
		public override int GetHashCode()
		{
			unchecked
			{
				int result = hour;
				result = (result * 397) ^ minute;
				return result;
			}
		}

		public override bool Equals(object obj)
		{
			if (obj is TimeDataDto other)
			{
				return Equals(other);
			}

			return false;
		}

		public bool Equals(TimeDataDto other)
		{
			return hour == other.hour && minute == other.minute;
		}

		public static bool operator ==(TimeDataDto lhs, TimeDataDto rhs)
		{
			return lhs.Equals(rhs);
		}

		public static bool operator !=(TimeDataDto lhs, TimeDataDto rhs)
		{
			return !lhs.Equals(rhs);
		}
	}
}
