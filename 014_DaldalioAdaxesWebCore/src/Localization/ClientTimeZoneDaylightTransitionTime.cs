/*
 * Month-and-day point that validates its input, orders by month and then by day, and compares by
 * value. CompareTo subtracts the fields, so the sign of the result gives the order.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.Localization
{
    public class ClientTimeZoneDaylightTransitionTime : IComparable<ClientTimeZoneDaylightTransitionTime>
    {
        private readonly int month;
        private readonly int day;

        private const int MaxMonthIndex = 12;
        private const int MaxDayIndex = 31;

        public ClientTimeZoneDaylightTransitionTime(int month, int day)
        {
            // Zero and any month above 12 are rejected here.
            if (month == 0 || month > MaxMonthIndex)
            {
                throw new ArgumentOutOfRangeException("month");
            }

            // Zero and any day above 31 are rejected; the day is not checked against its month, so
            // month 2 with day 31 is accepted.
            if (day == 0 || day > MaxDayIndex)
            {
                throw new ArgumentOutOfRangeException("day");
            }

            this.month = month;
            this.day = day;
        }

        public int CompareTo(ClientTimeZoneDaylightTransitionTime other)
        {
            // Null sorts before every instance.
            if (other == null)
            {
                return 1;
            }

            if (month != other.month)
            {
                // The month decides first: (3, 10) compared with (5, 1) returns 3 - 5 = -2, and
                // the days are never looked at.
                return month - other.month;
            }

            if (day != other.day)
            {
                return day - other.day;
            }

            return 0;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            return obj is ClientTimeZoneDaylightTransitionTime && Equals((ClientTimeZoneDaylightTransitionTime)obj);
        }

        public override int GetHashCode()
        {
            return (month.GetHashCode() * 397) ^ day.GetHashCode();
        }

        public int Month
        {
            get { return this.month; }
        }

        public int Day
        {
            get { return this.day; }
        }

        /// <summary>
        /// Only called after a type check, so other is never null here.
        /// </summary>
        private bool Equals(ClientTimeZoneDaylightTransitionTime other)
        {
            return this.month == other.month && this.day == other.day;
        }
    }
}
