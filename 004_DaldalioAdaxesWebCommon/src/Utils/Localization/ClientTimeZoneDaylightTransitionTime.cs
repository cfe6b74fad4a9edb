/*
 * A month and day pair marking a daylight-saving transition, ordered by month and then by day, and
 * compared by value.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Utils.Localization
{
    public class ClientTimeZoneDaylightTransitionTime : IComparable<ClientTimeZoneDaylightTransitionTime>
    {
        private int month;

        private int day;

        private const int MaxMonthIndex = 12;

        private const int MaxDayIndex = 31;

        public ClientTimeZoneDaylightTransitionTime(int month, int day)
        {
            // Only zero and values above 12 are rejected here; the day check likewise rejects zero
            // and values above 31, without checking the month's length.
            if (month == 0 || month > MaxMonthIndex)
            {
                throw new ArgumentOutOfRangeException("month");
            }
            if (day == 0 || day > MaxDayIndex)
            {
                throw new ArgumentOutOfRangeException("day");
            }
            this.month = month;
            this.day = day;
        }

        /// <summary>
        /// Returns the difference of the first unequal part. Example: (3, 10) against (3, 25) gives
        /// 10 - 25 = -15, and (4, 1) against (3, 31) gives 1.
        /// </summary>
        public int CompareTo(ClientTimeZoneDaylightTransitionTime other)
        {        
            if (month != other.month)
            {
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

            return (obj is ClientTimeZoneDaylightTransitionTime) && Equals((ClientTimeZoneDaylightTransitionTime) obj);
        }

        public override int GetHashCode()
        {
            // Combines the same two fields that Equals compares, so equal values produce equal
            // hashes.
            return month.GetHashCode() * 397 ^ day.GetHashCode();
        }

        public int Month
        {
            get { return month; }
        }

        public int Day
        {
            get { return day; }
        }

        private bool Equals(ClientTimeZoneDaylightTransitionTime other)
        {
            return month == other.month && day == other.day;
        }
    }
}
