using System;

namespace Daldalio.Adaxes.Directory.Criteria
{
    /// <summary>
    /// Criteria operators. Operator names are compared case-insensitively using <see cref="Comparer"/>.
    /// </summary>
    public static class CriteriaOperators
    {
        /// <summary>
        /// Attribute is equal to a string, which must not contain wildcards.
        /// </summary>
        /// <seealso cref="CriteriaOperators"/>
        public const string Equal = "eq";

        /// <summary>
        /// Attribute is not equal to a string, which must not contain wildcards.
        /// </summary>
        /// <seealso cref="CriteriaOperators"/>
        public const string NotEqual = "ne";

        /// <summary>
        /// Attribute is empty.
        /// </summary>
        /// <seealso cref="CriteriaOperators"/>
        public const string Empty = "empty";

        /// <summary>
        /// Attribute begins with a given string.
        /// </summary>
        /// <seealso cref="CriteriaOperators"/>
        public const string StartsWith = "startsWith";

        /// <summary>
        /// Attribute does not begin with a given string.
        /// </summary>
        /// <seealso cref="CriteriaOperators"/>
        public const string NotStartsWith = "notStartsWith";

        /// <summary>
        /// Attribute ends with a given string.
        /// </summary>
        /// <seealso cref="CriteriaOperators"/>
        public const string EndsWith = "endsWith";

        /// <summary>
        /// Attribute does not end with a given string.
        /// </summary>
        /// <seealso cref="CriteriaOperators"/>
        public const string NotEndsWith = "notEndsWith";

        /// <summary>
        /// Attribute contains a given string.
        /// </summary>
        /// <seealso cref="CriteriaOperators"/>
        public const string Contains = "contains";

        /// <summary>
        /// Attribute does not contain a given string.
        /// </summary>
        /// <seealso cref="CriteriaOperators"/>
        public const string NotContains = "notContains";

        /// <summary>
        /// Attribute value is less than the specified one. No wildcards allowed.
        /// </summary>
        /// <seealso cref="CriteriaOperators"/>
        public const string Less = "lt";

        /// <summary>
        /// Attribute value is less than or equal to the specified one. No wildcards allowed.
        /// </summary>
        /// <seealso cref="CriteriaOperators"/>
        public const string LessOrEqual = "le";

        /// <summary>
        /// Attribute value is greater than specified one. No wildcards allowed.
        /// </summary>
        /// <seealso cref="CriteriaOperators"/>
        public const string Greater = "gt";

        /// <summary>
        /// Attribute value is greater than or equal to the specified one. No wildcards allowed.
        /// </summary>
        /// <seealso cref="CriteriaOperators"/>
        public const string GreaterOrEqual = "ge";

        /// <summary>
        /// Attribute value denotes date and time in future: less than the current server-side moment
        /// plus a time span, which is given in milliseconds. An attribute value is considered empty if it denotes
        /// the past.
        /// </summary>
        /// <seealso cref="CriteriaOperators"/>
        public const string WillOccurInLessThan = "willOccurInLessThan";

        /// <summary>
        /// Attribute value denotes date and time in future: more than the current server-side moment
        /// plus a time span, which is given in milliseconds. An attribute value is considered empty if it denotes
        /// the past.
        /// </summary>
        /// <seealso cref="CriteriaOperators"/>
        public const string WillOccurInMoreThan = "willOccurInMoreThan";

        /// <summary>
        /// Attribute value denotes date and time, which are in future and in the specified range.
        /// An attribute value is considered empty if it denotes the past.
        /// </summary>
        /// <seealso cref="CriteriaOperators"/>
        public const string WillOccurIn = "willOccurIn";

        /// <summary>
        /// Attribute value denotes date and time in past: less than the current server-side moment
        /// plus a time span, which is given in milliseconds. An attribute value is considered empty if it denotes
        /// the future.
        /// </summary>
        /// <seealso cref="CriteriaOperators"/>
        public const string OccurredLessThan = "occurredLessThan";

        /// <summary>
        /// Attribute value denotes date and time in past: more than the current server-side moment
        /// plus a time span, which is given in milliseconds. An attribute value is considered empty if it denotes
        /// the future.
        /// </summary>
        /// <seealso cref="CriteriaOperators"/>
        public const string OccurredMoreThan = "occurredMoreThan";

        /// <summary>
        /// Attribute value denotes date and time, which are in past and in the specified range.
        /// An attribute value is considered empty if it denotes the future.
        /// </summary>
        /// <seealso cref="CriteriaOperators"/>
        public const string OccurredAgo = "occurredAgo";

        /// <summary>
        /// Attribute value denotes date and time in past. An attribute value is considered empty if it denotes the future.
        /// </summary>
        /// <seealso cref="CriteriaOperators"/>
        public const string Expired = "expired";

        /// <summary>
        /// Criteria operators comparer. Allows you to make a string comparison in the criteria-related context.
        /// </summary>
        public static readonly StringComparer Comparer = StringComparer.OrdinalIgnoreCase;
    }
}
