/*
 * Holds two masks over a flag property, flags that must be set and flags that must be clear, and
 * turns them into an LDAP filter. It also converts to and from the "set:reset" text form. Parse
 * reads that text, TryParse wraps Parse without throwing, and ToString writes the same form back.
 * ToSearchFilter joins a bitwise-AND match for the set mask with a negated bitwise-OR match for
 * the clear mask.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Search
{
    /// <summary>
    /// A search value over a flag property: the flags that must be set and the flags that must be
    /// clear, written as "set:reset" (the form the flag search editor keeps as its text).
    /// </summary>
    public struct BitComparisonValue : ICustomSearchValue
    {
        private const char separator = ':';

        private readonly int setFlags;
        private readonly int resetFlags;

        public BitComparisonValue(int setFlags, int resetFlags)
        {
            this.setFlags = setFlags;
            this.resetFlags = resetFlags;
        }

        /// <summary>
        /// Gets the flags that a found object has set.
        /// </summary>
        public int SetFlags
        {
            get { return setFlags; }
        }

        /// <summary>
        /// Gets the flags that a found object has clear.
        /// </summary>
        public int ResetFlags
        {
            get { return resetFlags; }
        }

        public string ToSearchFilter(string propertyName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

            // A zero mask adds no condition, so only non-zero masks produce a sub-filter.
            string setFilter = setFlags != 0 ? FilterBuilder.CreateBitAndMatch(propertyName, setFlags) : null;
            // The cast through uint keeps the top bit as a positive number, e.g. -2147483648
            // becomes 2147483648 before it reaches the bit-or match.
            string resetFilter = resetFlags != 0
                ? FilterBuilder.CreateNegation(FilterBuilder.CreateBitOrMatch(propertyName, (long)(uint)resetFlags))
                : null;

            if (setFilter != null && resetFilter != null)
                return "(&" + setFilter + resetFilter + ")";
            if (setFilter != null)
                return setFilter;
            if (resetFilter != null)
                return resetFilter;
            // With both masks zero there is no condition, so the filter matches every object.
            return "(objectClass=*)";
        }

        public static BitComparisonValue Parse(string str)
        {
            // Null or empty text gives both masks zero.
            if (string.IsNullOrEmpty(str))
                return new BitComparisonValue();

            string[] values = str.Split(separator);
            int parsedSetFlags;
            int parsedResetFlags;
            // "4:2" parses to set 4, reset 2; "4", "4:" or "4:2:1" throw.
            if (values.Length != 2 ||
                !int.TryParse(values[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out parsedSetFlags) ||
                !int.TryParse(values[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out parsedResetFlags))
            {
                throw new FormatException(global::Resources.Strings.InvalidFormat);
            }
            return new BitComparisonValue(parsedSetFlags, parsedResetFlags);
        }

        public static bool TryParse(string str, out BitComparisonValue result)
        {
            try
            {
                result = Parse(str);
                return true;
            }
            catch (FormatException)
            {
                result = new BitComparisonValue();
                return false;
            }
        }

        public override string ToString()
        {
            // Writes the form Parse reads back, e.g. set 4 and reset 2 give "4:2".
            return setFlags.ToString(CultureInfo.InvariantCulture) + separator +
                resetFlags.ToString(CultureInfo.InvariantCulture);
        }
    }
}
