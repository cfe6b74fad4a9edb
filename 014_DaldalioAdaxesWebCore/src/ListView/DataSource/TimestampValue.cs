using System;

namespace Daldalio.Adaxes.Web.Core.ListView.DataSource
{
    /// <summary>
    /// Change timestamp used as a sort value. Two values are reserved: Int64.MaxValue marks a
    /// deleted object and 0 marks a new object with no timestamp.
    /// </summary>
    internal struct TimestampValue : IComparable<TimestampValue>
    {
        private readonly long value;

        public TimestampValue(long value)
        {
            this.value = value;
        }

        public int CompareTo(TimestampValue other)
        {
            if (this.value == other.value)
            {
                return 0;
            }

            // MaxValue is an indicator of the deleted object's timestamp.
            // It's always bigger.
            if (this.value == Int64.MaxValue)
            {
                return 1;
            }
            if (other.value == Int64.MaxValue)
            {
                return -1;
            }

            // Zero is an indicator of the new object's timestamp (timestamp is missing).
            // Zero is always bigger than any other timestamp except MaxValue.
            // Equals comparison is processed at the method beginning.
            if (this.value == 0)
            {
                return 1;
            }
            if (other.value == 0)
            {
                return -1;
            }

            // generic comparison
            return this.value.CompareTo(other.value);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (!(obj is TimestampValue))
            {
                return false;
            }

            return this.Equals((TimestampValue)obj);
        }

        /// <summary>
        /// Equal values give equal hashes, consistent with Equals, which compares only the raw
        /// value.
        /// </summary>
        public override int GetHashCode()
        {
            return this.value.GetHashCode();
        }

        public bool Equals(TimestampValue obj)
        {
            return this.value == obj.value;
        }
    }
}
