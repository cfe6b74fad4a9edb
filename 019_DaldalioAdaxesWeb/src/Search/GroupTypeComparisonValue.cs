using System;
using System.ComponentModel;
using System.Globalization;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.Search
{
    /// <summary>
    /// Represents a value of group type used in search.
    /// </summary>
    public struct GroupTypeComparisonValue: ICustomSearchValue
    {
        /// <summary>
        /// Parse splits on this character and ToString joins on it, so both must keep using the
        /// same one.
        /// </summary>
        private const char separator = ':';

        /// <summary>
        /// These bits match the group type attribute of the directory: 4 local, 2 global, 8
        /// universal.
        /// </summary>
        private const int localGroupFlag = 4;
        private const int globalGroupFlag = 2;
        private const int universalGroupFlag = 8;
        /// <summary>
        /// The sign bit marks a security group; unchecked lets the constant 0x80000000 sit in a
        /// signed int as -2147483648.
        /// </summary>
        private const int securityEnabledFlag = unchecked((int)0x80000000);

        private readonly SearchGroupScopes groupScope;
        private readonly SearchGroupTypes groupType;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="groupScopeFlags">Scope of group.</param>
        /// <param name="groupType">Type of group.</param>
        public GroupTypeComparisonValue(SearchGroupScopes groupScopeFlags, SearchGroupTypes groupType)
        {
            this.groupScope = groupScopeFlags;
            this.groupType = groupType;
        }

        /// <summary>
        /// Converts the value to the specific filter.
        /// </summary>
        /// <param name="propertyName">The name of the attribute, for which filter is being created.</param>
        /// <returns>Part of search filter.</returns>
        public string ToSearchFilter(string propertyName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

            // Null means "no scope condition", and the combining step at the end checks for it.
            string groupScopeFilter = null;
            if (this.GroupScope != SearchGroupScopes.None)
            {
                // Each chosen scope adds its bit, and the bitwise OR match hits groups that have
                // any of them; Local plus Universal gives 4 | 8 = 12.
                int value = 0;
                if ((this.GroupScope & SearchGroupScopes.Local) != 0)
                    value |= localGroupFlag;
                if ((this.GroupScope & SearchGroupScopes.Global) != 0)
                    value |= globalGroupFlag;
                if ((this.GroupScope & SearchGroupScopes.Universal) != 0)
                    value |= universalGroupFlag;
                groupScopeFilter = FilterBuilder.CreateBitOrMatch(propertyName, value);
            }

            string groupTypeFilter;
            // Asking for both kinds, or neither, puts no limit on the security bit, so no type
            // clause is made.
            if (this.GroupType == SearchGroupTypes.None || this.GroupType == SearchGroupTypes.Both)
            {
                groupTypeFilter = null;
            }
            else if (this.GroupType == SearchGroupTypes.Security)
            {
                groupTypeFilter = FilterBuilder.CreateBitAndMatch(propertyName, securityEnabledFlag);
            }
            else
            {
                // Distribution groups are the ones whose security bit is clear, so they are found
                // by negating the security match.
                groupTypeFilter = FilterBuilder.CreateNegation(
                    FilterBuilder.CreateBitAndMatch(propertyName, securityEnabledFlag));
            }

            // With neither part set the filter matches every object rather than none, so an empty
            // value adds no limit.
            if (groupScopeFilter != null && groupTypeFilter != null)
                return "(&" + groupScopeFilter + groupTypeFilter + ")";
            else if (groupScopeFilter != null)
                return groupScopeFilter;
            else if (groupTypeFilter != null)
                return groupTypeFilter;
            else
                return "(objectClass=*)";
        }

        #region Public properties

        /// <summary>
        /// The scope of group.
        /// </summary>
        public SearchGroupScopes GroupScope
        {
            get { return this.groupScope; }
        }

        /// <summary>
        /// The type of group.
        /// </summary>
        public SearchGroupTypes GroupType
        {
            get { return this.groupType; }
        }

        #endregion

        #region Equals and parsers

        /// <summary>
        /// Determines whether the specified <see cref="GroupTypeComparisonValue"/> is equal to this structure.
        /// </summary>
        /// <param name="obj">The <see cref="GroupTypeComparisonValue"/> to compare with this instance.</param>
        /// <returns>
        /// true if the specified <see cref="GroupTypeComparisonValue"/> is equal to this structure; otherwise, false.
        /// </returns>
        public bool Equals(GroupTypeComparisonValue obj)
        {
            return obj.groupScope == this.groupScope && obj.groupType == this.groupType;
        }

        /// <summary>
        /// Determines whether the specified <see cref="Object"/> is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="Object"/> to compare with this instance.</param>
        /// <returns>
        /// true if the specified <see cref="Object"/> is equal to this instance; otherwise, false.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (obj.GetType() != typeof (GroupTypeComparisonValue))
                return false;

            return Equals((GroupTypeComparisonValue) obj);
        }

        /// <summary>
        /// Returns the hash code for this structure.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Multiplying by 397 before the XOR keeps swapped scope and type numbers from giving
            // the same hash.
            return groupScope.GetHashCode() * 397 ^ groupType.GetHashCode();
        }

        /// <summary>
        /// Converts the specified string to <see cref="GroupTypeComparisonValue"/>.
        /// </summary>
        /// <param name="str">The string to convert.</param>
        /// <returns>The <see cref="GroupTypeComparisonValue"/> that is equivalent to the specified string.</returns>
        /// <exception cref="FormatException">If <i>str</i> does not specify a valid <see cref="GroupTypeComparisonValue"/>.</exception>
        public static GroupTypeComparisonValue Parse(string str)
        {
            // Null or empty text parses to the None/None value rather than failing, matching what
            // the converter gives for null.
            if (string.IsNullOrEmpty(str))
                return new GroupTypeComparisonValue(SearchGroupScopes.None, SearchGroupTypes.None);

            string[] values = str.Split(separator);

            // The form must be exactly "scope:type", such as "12:1"; any other number of parts
            // throws FormatException.
            if (values.Length != 2)
                throw new FormatException(Strings.InvalidStringFormat);

            int parsedGroupScopeValue;
            int parsedGroupTypeValue;

            if (!int.TryParse(values[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out parsedGroupScopeValue) ||
                !int.TryParse(values[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out parsedGroupTypeValue))
            {
                throw new FormatException(Strings.InvalidStringFormat);
            }

            // The numbers are cast without range checks, so flag bits not defined in the enums are
            // kept as they are.
            return new GroupTypeComparisonValue((SearchGroupScopes) parsedGroupScopeValue,
                (SearchGroupTypes) parsedGroupTypeValue);
        }

        /// <summary>
        /// Returns the fully assembled string from <see cref="GroupTypeComparisonValue"/>.
        /// </summary>
        /// <returns>A string that represents the <see cref="GroupTypeComparisonValue"/>.</returns>
        public override string ToString()
        {
            // Writes the "scope:type" form that Parse reads, with invariant culture so it
            // round-trips on any server culture.
            int groupScopeValue = (int)groupScope;

            return
                groupScopeValue.ToString(CultureInfo.InvariantCulture) + separator +
                ((int)groupType).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Converts the specified string to <see cref="GroupTypeComparisonValue"/>.
        /// A return value indicates whether the conversion succeeded.
        /// </summary>
        /// <param name="str">The string to convert.</param>
        /// <param name="result">The <see cref="GroupTypeComparisonValue"/> that is equivalent to the specified string.</param>
        /// <returns></returns>
        public static bool TryParse(string str, out GroupTypeComparisonValue result)
        {
            // Only FormatException is caught; other exceptions from Parse still propagate.
            try
            {
                result = Parse(str);
                return true;
            }
            catch (FormatException)
            {
                result = new GroupTypeComparisonValue(SearchGroupScopes.None, SearchGroupTypes.None);
                return false;
            }
        }

        /// <summary>
        /// Equals operator.
        /// </summary>
        public static bool operator ==(GroupTypeComparisonValue a, GroupTypeComparisonValue b)
        {
            return a.Equals(b);
        }

        /// <summary>
        /// Not equals operator.
        /// </summary>
        public static bool operator !=(GroupTypeComparisonValue a, GroupTypeComparisonValue b)
        {
            return !(a == b);
        }

        #endregion
    }

    /// <summary>
    /// Converts <see cref="GroupTypeComparisonValue"/> between different data types.
    /// </summary>
    public class GroupTypeComparisonValueConverter: TypeConverter
    {
        /// <summary>
        /// Returns whether this converter can convert an object of the given type to the type of this converter, using the specified context.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Converts the given object to the type of this converter, using the specified context and culture information.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // A null value converts to None/None, the same as Parse gives for empty text.
            if (value == null)
                return new GroupTypeComparisonValue(SearchGroupScopes.None, SearchGroupTypes.None);
            string str = value as string;
            if (str == null)
                throw new NotSupportedException();

            return GroupTypeComparisonValue.Parse(str);
        }
    }
}
