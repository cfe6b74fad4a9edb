using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Search
{
    /// <summary>Represents time stamp search value.</summary>
    public struct TimeStampSearchValue : ICustomSearchValue
    {
        #region Static fields and constants

        private const char separator = ';';

        #endregion

        #region Fields

        private bool includeNeverValues;

        private int? lowerLimitDays;

        private int? upperLimitDays;

        #endregion

        #region .ctors

        /// <summary>Constructor.</summary>
        /// <param name="includeNeverValues">Whether to include 'never' time stamps into the filter.</param>
        /// <param name="lowerLimitDays">Lower limit in days.</param>
        /// <param name="upperLimitDays">Upper limit in days.</param>
        /// <exception cref="ArgumentOutOfRangeException">When upperLimitDays is less than lowerLimitDays.</exception>
        public TimeStampSearchValue(bool includeNeverValues, int? lowerLimitDays, int? upperLimitDays)
        {
            // Either limit may be null, meaning unbounded on that side; only a pair with upper
            // below lower is rejected.
            if (upperLimitDays != null && lowerLimitDays != null && upperLimitDays.Value < lowerLimitDays.Value)
            {
                throw new ArgumentOutOfRangeException("upperLimitDays");
            }

            this.includeNeverValues = includeNeverValues;
            this.lowerLimitDays = lowerLimitDays;
            this.upperLimitDays = upperLimitDays;
        }
        #endregion

        #region Methods

        /// <summary>Converts this valeu to search expression in a specified property.</summary>
        /// <param name="propertyName">Property name.</param>
        public string ToSearchFilter(string propertyName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

            // A stored value of long.MaxValue is the marker for "never"; this filter matches
            // exactly those entries.
            var filterWhenNever = FilterBuilder.Create(propertyName, long.MaxValue.ToString(CultureInfo.InvariantCulture));
            // With no limits and never values included, the filter matches only never entries, not
            // every entry.
            if (includeNeverValues && upperLimitDays == null && lowerLimitDays == null)
            {
                return filterWhenNever;
            }

            var filter = new StringBuilder();
            filter.Append("(&");

            // Zero is excluded in every ranged filter, so entries with a zero time stamp never
            // match any range.
            filter.Append(FilterBuilder.CreateNegation(FilterBuilder.Create(propertyName, "0")));

            // Limits are day offsets from the local current time, negative meaning the past; for
            // example -30 yields now minus 30 days as a file time.
            var now = DateTime.Now;

            if (lowerLimitDays != null)
            {
                var largePwdLastSetGtMinValue = now.AddDays(lowerLimitDays.Value).ToFileTime();
                filter.Append(FilterBuilder.CreateGreater(propertyName, largePwdLastSetGtMinValue));
            }

            if (upperLimitDays != null)
            {
                var largePwdLastSetGtMaxValue = now.AddDays(upperLimitDays.Value).ToFileTime();
                filter.Append(FilterBuilder.CreateLess(propertyName, largePwdLastSetGtMaxValue));
            }

            // Without this negation the never marker would satisfy an open upper bound, since
            // long.MaxValue is greater than any lower limit.
            if (!includeNeverValues)
            {
                filter.Append(FilterBuilder.CreateNegation(filterWhenNever));
            }

            filter.Append(")");

            // The range is wrapped in an OR with the never filter, giving (|(&...)(never)).
            if (includeNeverValues)
            {
                filter.Insert(0, "(|");
                filter.Append(filterWhenNever);
                filter.Append(")");
            }

            return filter.ToString();
        }

        /// <summary>Returns a <see cref="String"/> that represents the current <see cref="Object"/>.</summary>
        /// <returns>A <see cref="String"/> that represents the current <see cref="Object"/>.</returns>
        public override string ToString()
        {
            // The format is "flag;lower;upper" with empty parts for null limits, for example
            // "True;-30;" or "False;;"; TryParse reads the same layout.
            var result = new StringBuilder();
            result.Append(includeNeverValues.ToString(CultureInfo.InvariantCulture));
            result.Append(separator);
            if (lowerLimitDays != null)
            {
                result.Append(lowerLimitDays.Value.ToString(CultureInfo.InvariantCulture));
            }
            result.Append(separator);
            if (upperLimitDays != null)
            {
                result.Append(upperLimitDays.Value.ToString(CultureInfo.InvariantCulture));
            }
            return result.ToString();
        }

        /// <summary>Serves as a hash function for a particular type.</summary>
        /// <returns>A hash code for the current <see cref="Object"/>.</returns>
        public override int GetHashCode()
        {
            // Limits are XORed in, so for example lower 5 with upper null hashes the same as lower
            // null with upper 5; Equals still separates them.
            int result = 434628456;
            result ^= includeNeverValues.GetHashCode();
            if (lowerLimitDays != null)
            {
                result ^= lowerLimitDays.Value;
            }
            if (upperLimitDays != null)
            {
                result ^= upperLimitDays.Value;
            }
            return result;
        }

        /// <summary>Determines whether the specified <see cref="Object"/> is equal to the current <see cref="Object"/>.</summary>
        /// <returns>true if the specified <see cref="Object"/> is equal to the current <see cref="Object"/>; otherwise, false.</returns>
        /// <param name="obj">The <see cref="Object"/> to compare with the current <see cref="Object"/>. </param>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            // The exact type is compared because the struct is boxed; any other type, including an
            // equal-looking one, is unequal.
            if (obj.GetType() != typeof(TimeStampSearchValue))
            {
                return false;
            }
            var value = (TimeStampSearchValue)obj;
            return Equals(value);
        }
        #endregion

        #region Properties

        /// <summary>Whether to include 'never' time stamps into the filter.</summary>
        public bool IncludeNeverValues
        {
            get { return this.includeNeverValues; }
        }

        /// <summary>Lower limit in days.</summary>
        public int? LowerLimitDays
        {
            get { return this.lowerLimitDays; }
        }

        /// <summary>Upper limit in days.</summary>
        public int? UpperLimitDays
        {
            get { return this.upperLimitDays; }
        }
        #endregion

        #region Operators

        /// <summary>Indicates whether two <see cref="TimeStampSearchValue"/> structures are equal.</summary>
        /// <param name="left">An object to compare.</param>
        /// <param name="right">An object to compare.</param>
        /// <returns>true if left is equal to right; otherwise, false.</returns>
        public static bool operator ==(TimeStampSearchValue left, TimeStampSearchValue right)
        {
            return left.Equals(right);
        }

        /// <summary>Indicates whether two <see cref="TimeStampSearchValue"/> structures are unequal.</summary>
        /// <param name="left">An object to compare.</param>
        /// <param name="right">An object to compare.</param>
        /// <returns>true if left is unequal to right; otherwise, false.</returns>
        public static bool operator !=(TimeStampSearchValue left, TimeStampSearchValue right)
        {
            return !left.Equals(right);
        }
        #endregion

        #region Equality members

        /// <summary>Determines whether the specified <see cref="Object"/> is equal to the current <see cref="TimeStampSearchValue"/> instance.</summary>
        /// <param name="other">The <see cref="Object"/> to compare with the current <see cref="TimeStampSearchValue"/> instance.</param>
        /// <returns>true if the specified <see cref="Object"/> is equal to the current <see cref="TimeStampSearchValue"/> instance; otherwise, false.</returns>
        public bool Equals(TimeStampSearchValue other)
        {
            return this.includeNeverValues == other.includeNeverValues &&
                   EqualityComparer<int?>.Default.Equals(this.lowerLimitDays, other.lowerLimitDays) &&
                   EqualityComparer<int?>.Default.Equals(this.upperLimitDays, other.upperLimitDays);
        }
        #endregion

        #region StringParsing

        /// <summary>
        /// Converts the specified string (which is a serialized instance of the <see cref="TimeStampSearchValue"/> structure) to
        /// <see cref="TimeStampSearchValue"/> structure.
        /// </summary>
        /// <param name="str">A string containing a serialized instance of the <see cref="TimeStampSearchValue"/> structure.</param>
        /// <returns>A <see cref="TimeStampSearchValue"/> structure that is equivalent to the serialized instance in <paramref name="str"/>.</returns>
        /// <exception cref="System.FormatException"><paramref name="str"/> doesn't contain a valid serialized instance.</exception>
        public static TimeStampSearchValue Parse(string str)
        {
            TimeStampSearchValue result;
            if (!TryParse(str, out result))
            {
                throw new FormatException(Resources.Strings.InvalidStringFormat);
            }
            return result;
        }

        /// <summary>
        /// Converts the specified string (which is a serialized instance of the <see cref="TimeStampSearchValue"/> structure) to
        /// <see cref="TimeStampSearchValue"/> structure.
        /// </summary>
        /// <param name="str">A string containing a serialized instance of the <see cref="TimeStampSearchValue"/> structure.</param>
        /// <param name="result">The result of the conversion.</param>
        /// <returns></returns>
        public static bool TryParse(string str, out TimeStampSearchValue result)
        {
            // Null or empty input fails; on any failure result is the default value, which has no
            // limits and never values excluded.
            if (string.IsNullOrEmpty(str))
            {
                result = new TimeStampSearchValue();
                return false;
            }

            // Exactly two separators are required, so extra separators make the string invalid.
            var parts = str.Split(separator);
            if (parts.Length != 3)
            {
                result = new TimeStampSearchValue();
                return false;
            }

            bool includeNeverValues;
            if (!bool.TryParse(parts[0], out includeNeverValues))
            {
                result = new TimeStampSearchValue();
                return false;
            }

            int? lowerLimitDays;
            if (!TryParseNullableInt(parts[1], out lowerLimitDays))
            {
                result = new TimeStampSearchValue();
                return false;
            }

            int? upperLimitDays;
            if (!TryParseNullableInt(parts[2], out upperLimitDays))
            {
                result = new TimeStampSearchValue();
                return false;
            }

            // The constructor rejects upper below lower; that case is reported as a parse failure
            // rather than an exception.
            try
            {
                result = new TimeStampSearchValue(includeNeverValues, lowerLimitDays, upperLimitDays);
            }
            catch (ArgumentException)
            {
                result = new TimeStampSearchValue();
                return false;
            }
            return true;
        }

        /// <summary>
        /// An empty string is a valid null; only non-empty text that is not an integer fails.
        /// </summary>
        private static bool TryParseNullableInt(string str, out int? result)
        {
            if (!string.IsNullOrEmpty(str))
            {
                int intValue;
                if (!int.TryParse(str, out intValue))
                {
                    result = null;
                    return false;
                }

                result = intValue;
            }
            else
            {
                result = null;
            }

            return true;
        }
        #endregion
    }
}
