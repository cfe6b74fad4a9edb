using System;

namespace Daldalio.Adaxes.Utils
{
	/// <summary>
	/// The parser of LDAP time strings that the public Parse/TryParse methods of Transform share.
	/// </summary>
	public static partial class Transform
	{
		// Indexes of the two-digit fields in the order they are written; ceiling holds the
		// bound of each.
		private const int CenturyField = 0;
		private const int YearField = 1;
		private const int MonthField = 2;
		private const int DayField = 3;
		private const int HourField = 4;
		private const int MinuteField = 5;
		private const int SecondField = 6;
		private const int ZoneHourField = 7;
		private const int ZoneMinuteField = 8;

		/// <summary>
		/// Parses a Generalized Time ("yyyyMMddHH[mm[ss]][(.|,)fraction](Z|(+|-)HH[mm])") or a UTC
		/// Time ("yyMMddHHmm[ss](Z|(+|-)HHmm)") string (RFC 4517, 3.3.13 and 3.3.34). The result is
		/// in UTC. A UTC Time year below 50 is taken as 20yy, others as 19yy.
		/// </summary>
		private static bool TryParseLdapTimeString(string source, LdapDateTimeFormat format, out DateTime result)
		{
			result = DateTime.MinValue;
			if (string.IsNullOrEmpty(source))
			{
				return false;
			}

			int[] fields = new int[ceiling.Length];
			int position = 0;
			bool generalized = format == LdapDateTimeFormat.Generalized;
			int firstField = generalized ? CenturyField : YearField;
			int lastRequired = generalized ? HourField : MinuteField;
			int lastField = firstField - 1;

			for (int field = firstField; field <= SecondField; field++)
			{
				if (!TryReadTwoDigits(source, position, out int digits))
				{
					if (field <= lastRequired)
					{
						return false;
					}
					break;
				}
				fields[field] = digits;
				position += 2;
				lastField = field;
			}

			if (!generalized)
			{
				fields[CenturyField] = fields[YearField] < 50 ? 20 : 19;
			}

			// A fraction (generalized time only) belongs to the last field written.
			long fractionTicks = 0;
			if (generalized && position < source.Length && (source[position] == '.' || source[position] == ','))
			{
				position++;
				int start = position;
				while (position < source.Length && char.IsDigit(source[position]))
				{
					position++;
				}
				if (position == start)
				{
					return false;
				}
				double fraction = double.Parse("0." + source.Substring(start, position - start), System.Globalization.CultureInfo.InvariantCulture);
				long unit = lastField == HourField ? TimeSpan.TicksPerHour
					: lastField == MinuteField ? TimeSpan.TicksPerMinute
					: TimeSpan.TicksPerSecond;
				fractionTicks = (long)Math.Round(fraction * unit);
			}

			// Time zone: 'Z' or a signed offset.
			if (position >= source.Length)
			{
				return false;
			}
			int offsetSign = 0;
			if (source[position] == 'Z')
			{
				position++;
			}
			else if (source[position] == '+' || source[position] == '-')
			{
				offsetSign = source[position] == '+' ? 1 : -1;
				position++;
				if (!TryReadTwoDigits(source, position, out fields[ZoneHourField]))
				{
					return false;
				}
				position += 2;
				if (TryReadTwoDigits(source, position, out fields[ZoneMinuteField]))
				{
					position += 2;
				}
				else if (!generalized)
				{
					return false;
				}
			}
			else
			{
				return false;
			}

			if (position != source.Length || !IsInRange(fields))
			{
				return false;
			}

			int year = fields[CenturyField] * 100 + fields[YearField];
			if (year < 1)
			{
				return false;
			}

			DateTime value = new DateTime(
				year, fields[MonthField], fields[DayField],
				fields[HourField], fields[MinuteField], fields[SecondField], DateTimeKind.Utc);
			TimeSpan offset = new TimeSpan(fields[ZoneHourField], fields[ZoneMinuteField], 0);

			try
			{
				value = value.AddTicks(fractionTicks);
				if (offsetSign != 0)
				{
					value = offsetSign > 0 ? value - offset : value + offset;
				}
			}
			catch (ArgumentOutOfRangeException)
			{
				return false;
			}

			result = value;
			return true;
		}

		private static bool TryReadTwoDigits(string source, int position, out int value)
		{
			value = 0;
			if (position + 2 > source.Length || !char.IsDigit(source[position]) || !char.IsDigit(source[position + 1]))
			{
				return false;
			}
			value = (source[position] - '0') * 10 + (source[position + 1] - '0');
			return true;
		}

		/// <summary>
		/// Month and day start at 1 and may reach their ceiling (the day's ceiling is the length of
		/// the month); the other fields run from 0 to below their ceiling.
		/// </summary>
		private static bool IsInRange(int[] fields)
		{
			for (int field = 0; field < fields.Length; field++)
			{
				if (field == MonthField || field == DayField)
				{
					continue;
				}
				if (fields[field] >= ceiling[field])
				{
					return false;
				}
			}

			int month = fields[MonthField];
			if (month < 1 || month > ceiling[MonthField])
			{
				return false;
			}

			int year = fields[CenturyField] * 100 + fields[YearField];
			bool leap = year > 0 && DateTime.IsLeapYear(year);
			int day = fields[DayField];
			return day >= 1 && day <= Math.Min(ceiling[DayField], monthDays[leap ? 1 : 0][month - 1]);
		}
	}
}
