using Daldalio.Adaxes.Ldap.Filter;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Ldap.Filter
{
    /// <summary>
    /// Represents the LDAP filter component.
    /// </summary>
    /// <seealso href="https://docs.microsoft.com/en-us/windows/win32/adsi/search-filter-syntax">Search Filter Syntax</seealso>
    public class FilterComponent
    {
        /// <summary>
        /// Fixed value reported for present matches, which store no values of their own.
        /// </summary>
        private const string presentValue = "*";

        private readonly FilterComponentType componentType;
        private readonly MatchingType? matchingType;
        private readonly string attributeName;
        private readonly bool dn;
        private readonly string matchingRule;
        private readonly string[] values;

        /// <summary>
        /// Private so that only the factories below build components; they set the fields that fit
        /// each component type and leave the rest null or false.
        /// </summary>
        private FilterComponent(FilterComponentType componentType, MatchingType? matchingType, string attributeName, bool dn, string matchingRule, string[] values)
        {
            this.componentType = componentType;
            this.matchingType = matchingType;
            this.attributeName = attributeName;
            this.dn = dn;
            this.matchingRule = matchingRule;
            this.values = values;
        }

        /// <summary>
        /// Gets the type of the filter component.
        /// </summary>
        /// <value>
        /// The type of the component.
        /// </value>
        public FilterComponentType ComponentType => componentType;

        /// <summary>
        /// Gets the type of the matching for matching components. Returns <c>null</c> for non-matching filter components.
        /// </summary>
        /// <value>
        /// The type of the matching.
        /// </value>
        public MatchingType? MatchingType => matchingType;

        /// <summary>
        /// Gets the name of the attribute to filter. Returns <c>null</c> for non-matching filter components.
        /// </summary>
        /// <value>
        /// The name of the attribute.
        /// </value>
        public string AttributeName => attributeName;

        /// <summary>
        /// Gets a value indicating whether the dn attribute flag is included in matching filter component.
        /// Returns <c>false</c> for non-matching filter components or matching filter components other than extensible matching type.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the dn attribute flag is included; otherwise, <c>false</c>.
        /// </value>
        public bool Dn => dn;

        /// <summary>
        /// Gets the matching rule of extensible matching filter component. Returns <c>null</c> for non-matching filter components
        /// or matching filter components other than extensible matching type.
        /// </summary>
        /// <value>
        /// The matching rule.
        /// </value>
        public string MatchingRule => matchingRule;

        /// <summary>
        /// Gets the value of comparison for the specified matching filter component.
        /// For present filter component, the value will always be <c>*</c>.
        /// For other filter components, the first value will be returned. Returns <c>null</c> for non-matching filter components.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public string Value
        {
            get
            {
                // Checked before values because a present match is created with null values yet
                // must still report the wildcard.
                if (matchingType == Ldap.Filter.MatchingType.Present)
                {
                    return presentValue;
                }

                // A substring component may be given null or an empty array, so there is no first
                // value; null is returned rather than throwing.
                if (Utils.CollectionExtensions.IsNullOrEmpty(values))
                {
                    return null;
                }

                // For substring matches only the first part is returned; e.g. values {"ab", "cd"}
                // gives "ab", and Values has the full list.
                return values[0];
            }
        }

        /// <summary>
        /// Gets the values of comparison for the specified matching filter component.
        /// For present filter component, the value will always be <c>*</c>.
        /// Multiple values are used in substring comparison to conduct a substring search.
        /// </summary>
        /// <value>
        /// The values.
        /// </value>
        /// <seealso href="https://en.wikipedia.org/wiki/Lightweight_Directory_Access_Protocol#Search_and_Compare">Search and Compare</seealso>
        public string[] Values
        {
            get
            {
                if (matchingType == Ldap.Filter.MatchingType.Present)
                {
                    // A new one-element array on each read, so callers cannot change the stored
                    // state through it.
                    return new[] { presentValue };
                }

                // The stored array itself is returned; changing its items changes this component,
                // because the readonly field only fixes the reference.
                return values;
            }
        }

        /// <summary>
        /// Creates the and component.
        /// </summary>
        /// <returns>Filter component.</returns>
        public static FilterComponent CreateAndComponent()
        {
            // Logical components carry no attribute, value or matching type; this class holds no
            // list of their operands.
            return new FilterComponent(FilterComponentType.And, null, null, false, null, null);
        }

        /// <summary>
        /// Creates the or component.
        /// </summary>
        /// <returns>Filter component.</returns>
        public static FilterComponent CreateOrComponent()
        {
            return new FilterComponent(FilterComponentType.Or, null, null, false, null, null);
        }

        /// <summary>
        /// Creates the not component.
        /// </summary>
        /// <returns>Filter component.</returns>
        public static FilterComponent CreateNotComponent()
        {
            return new FilterComponent(FilterComponentType.Not, null, null, false, null, null);
        }

        /// <summary>
        /// Creates the matching component.
        /// </summary>
        /// <param name="attributeName">Name of the attribute.</param>
        /// <param name="type">The matching type.</param>
        /// <param name="value">The comparison value.</param>
        /// <returns>Filter component.</returns>
        public static FilterComponent CreateMatchingComponent(string attributeName, MatchingType type, string value)
        {
            // A single value is wrapped in an array, so Value and Values agree; a null value
            // becomes a one-element array holding null.
            return new FilterComponent(FilterComponentType.Match, type, attributeName, false, null, new[] { value });
        }

        /// <summary>
        /// Creates the present component. The comparison value will be <c>*</c> automatically.
        /// </summary>
        /// <param name="attributeName">Name of the attribute.</param>
        /// <returns>Filter component.</returns>
        public static FilterComponent CreatePresentComponent(string attributeName)
        {
            // No values are stored; Value and Values produce the wildcard from the matching type.
            return new FilterComponent(FilterComponentType.Match, Ldap.Filter.MatchingType.Present, attributeName, false, null, null);
        }

        /// <summary>
        /// Creates the substring component.
        /// </summary>
        /// <param name="attributeName">Name of the attribute.</param>
        /// <param name="values">The comparison values. Multiple values are used to conduct a substring search.</param>
        /// <returns>Filter component.</returns>
        /// <seealso href="https://en.wikipedia.org/wiki/Lightweight_Directory_Access_Protocol#Search_and_Compare">Search and Compare</seealso>
        public static FilterComponent CreateSubstringComponent(string attributeName, string[] values)
        {
            // The caller's array is kept without copying, so later edits by the caller show up in
            // Values.
            return new FilterComponent(FilterComponentType.Match, Ldap.Filter.MatchingType.Substring, attributeName, false, null, values);
        }

        /// <summary>
        /// Creates the extensible match component.
        /// </summary>
        /// <param name="attributeName">Name of the attribute. Empty string is allowed.</param>
        /// <param name="dn">If <c>true</c>, DN comparison will be used.</param>
        /// <param name="matchingRule">The matching rule to use for value comparison. Must be a valid matching rule OID.</param>
        /// <param name="value">The comparison value.</param>
        /// <returns>Filter component.</returns>
        /// <seealso href="https://docs.microsoft.com/en-us/windows/win32/adsi/search-filter-syntax">Search Filter Syntax</seealso>
        /// <seealso href="https://web.archive.org/web/20190926144910/http://www.directoryadministrators.com/modules/Forum/index.php?topic_id=326&amp;branch_id=0">LDAP Matching Rules</seealso>
        public static FilterComponent CreateExtensibleMatchComponent(string attributeName, bool dn, string matchingRule, string value)
        {
            // Only this factory sets dn and matchingRule; all other matching types keep false and
            // null.
            return new FilterComponent(FilterComponentType.Match, Ldap.Filter.MatchingType.ExtensibleMatch, attributeName, dn, matchingRule, new[] { value });
        }
    }
}
