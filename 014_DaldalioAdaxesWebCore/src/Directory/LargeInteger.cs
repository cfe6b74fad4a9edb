/*
 * Stores a 64-bit integer as two signed 32-bit halves, the form Json.NET reads back through the
 * (high, low) constructor, with value equality over both halves.
 */
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Core.Directory
{
    public sealed class LargeInteger
    {
        private readonly int high;
        private readonly int low;

        [JsonConstructor]
        public LargeInteger(int high, int low)
        {
            this.high = high;
            this.low = low;
        }

        public LargeInteger(long longValue)
        {
            // Low takes the bottom 32 bits by truncation, and high takes the arithmetic-shifted
            // top bits; for -1, both halves become -1.
            low = (int)longValue;
            longValue = longValue >> 32;
            high = (int)longValue;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            LargeInteger largeInteger = obj as LargeInteger;
            if(largeInteger == null)
                return false;

            return high == largeInteger.high && low == largeInteger.low;
        }

        public override int GetHashCode()
        {
            return high * 397 ^ low;
        }

        public int High
        {
            get { return high; }
        }

        public int Low
        {
            get { return low; }
        }

        public long ToLong()
        {
            // Casting each half to uint first stops sign extension; for example, high=0 and low=-1
            // give 4294967295, not -1.
            return ((long)((uint)high) << 32) + (uint)low;
        }
    }
}
