using System;
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Common.Directory
{
    /// <summary>
    /// Represents Large Integers ([MS-DTYP], [MS-ADTS]).
    /// </summary>
    public sealed class LargeInteger
    {
        private int high;
        private int low;

        /// <summary>
        /// JSON deserialization constructor.
        /// </summary>
        /// <param name="high">Higher part.</param>
        /// <param name="low">Lower part.</param>
        [JsonConstructor]
        public LargeInteger(int high, int low)
        {
            this.high = high;
            this.low = low;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LargeInteger"/> class.
        /// </summary>
        /// <param name="longValue">The long value.</param>
        public LargeInteger(long longValue)
        {
            // Splits a signed 64-bit value into two 32-bit halves. Example: 0x0000000500000007
            // gives high 5 and low 7.
            low = (int)longValue;
            longValue >>= 32;
            high = (int)longValue;
        }

        /// <summary>
        /// <see cref="Object.Equals(object)"/>
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            LargeInteger largeInteger = obj as LargeInteger;
            if (largeInteger == null)
                return false;
            return this.high == largeInteger.high
                && this.low == largeInteger.low;
        }

        /// <summary>
        /// Gets the hash code.
        /// </summary>
        /// <returns>Hash code.</returns>
        public override int GetHashCode()
        {
            // Equal values give equal hashes because only high and low take part, which keeps this
            // consistent with Equals.
            return high * 397 ^ low;
        }

        /// <summary>
        /// Gets the unspecified large integer.
        /// </summary>
        /// <value>The unspecified.</value>
        public static LargeInteger UnspecifiedValue
        {
            // A new instance on every call, so callers cannot change a shared value.
            get { return new LargeInteger(0, 0); }
        }

        /// <summary>
        /// Gets the higher part.
        /// </summary>
        public int High
        {
            get { return high; }
        }

        /// <summary>
        /// Gets the lower part.
        /// </summary>
        public int Low
        {
            get { return low; }
        }

        /// <summary>
        /// Determines whether instance is unspecified.
        /// </summary>
        public bool IsUnspecified()
        {
            return low == UnspecifiedValue.low && high == UnspecifiedValue.high;
        }

        /// <summary>
        /// Converts large integer to long (Int64).
        /// </summary>
        /// <returns>long (Int64) representation.</returns>
        public long ToLong()
        {
            // Both halves are widened as unsigned so that a negative low half does not sign-extend
            // into the high half. Example: high 0 and low -1 give 4294967295.
            return ((long)(UInt32)high << 32) + (UInt32)low;
        }
    }
}
