using System;
using System.Globalization;
using System.Linq;
using Daldalio.Adaxes.Utils; 

namespace Daldalio.Adaxes.Ldap.Filter
{
    /// <summary>
    /// Represents LDAP filter item. See http://www.ietf.org/rfc/rfc4515.txt for LDAP filter RFC.
    /// </summary>
    internal class LdapFilterComponent
    {
        private readonly LdapFilterComponentType componentType;
        private readonly LdapMatchingType? matchingType;
        private readonly string attributeName;
        private readonly bool dn;
        private readonly string matchingRule;
        private readonly string[] values;

        /// <summary>
        /// Present filters are stored without values; this literal is reported in their place.
        /// </summary>
        private const string presentValue = "*";
        
        internal LdapFilterComponent(LdapFilterComponentType componentType, LdapMatchingType? matchingType, 
            string attributeName, bool dn, string matchingRule, string[] values)
        {
            this.componentType = componentType;
            this.matchingType = matchingType;
            this.attributeName = attributeName;
            this.dn = dn;
            this.matchingRule = matchingRule;
            this.values = values;
        }

        /// <summary>
        /// Gets type of the LDAP filter component.
        /// </summary>
        public LdapFilterComponentType ComponentType
        {
            get { return componentType; }
        }

        /// <summary>
        /// Gets type of the LDAP filter component matching.
        /// </summary>
        public LdapMatchingType? MatchingType
        {
            get { return matchingType; }
        }

        /// <summary>
        /// Gets name of the attribute, taken in account LDAP filter property.
        /// </summary>
        public string AttributeName
        {
            get { return attributeName; }
        }

        /// <summary>
        /// Gets Dn property value.
        /// </summary>
        public bool Dn
        {
            get { return dn; }
        }

        /// <summary>
        /// Gets matching rule assigned to the LDAP filter component.
        /// </summary>
        public string MatchingRule
        {
            get { return matchingRule; }
        }

        /// <summary>
        /// Gets first value specified in the LDAP filter
        /// If matching type is Present, returns wildcard (*).
        /// If values is null or empty, returns null.
        /// </summary>
        public string Value
        {
            get
            {
                if (matchingType == LdapMatchingType.Present)
                {
                    return presentValue;
                }
                // For And, Or, Not and Present nodes the values array is null, so null is returned
                // instead of throwing.
                if (values.IsNullOrEmpty())
                {
                    return null;
                }
                return values[0];
            }
        }

        /// <summary>
        /// Gets values specified in the LDAP filter
        /// If matching type is Present, returns array with wildcard (*).
        /// </summary>
        public string[] Values
        {
            get
            {
                if (matchingType == LdapMatchingType.Present)
                {
                    return new[] { presentValue };
                }
                return values;
            }
        }

        /// <summary>
        /// Determines whether the specified System.Object is equal to the current
        /// System.Object.
        /// </summary>
        /// <returns>
        /// true if the specified System.Object is equal to the current System.Object;
        /// otherwise, false.
        /// </returns>
        public override bool Equals(object other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            LdapFilterComponent otherComponent = other as LdapFilterComponent;
            return otherComponent != null && Equals(otherComponent);
        }
        
        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for the current System.Object.
        /// </returns>
        public override int GetHashCode()
        {
            // The hash is built from the same members Equals compares, hashing the attribute name
            // and each value case-insensitively, so components equal by content hash alike.
            StringComparer c = StringComparer.OrdinalIgnoreCase;
            int valuesHash = values != null ? values.Aggregate(0, (h, v) => h * 397 ^ (v != null ? c.GetHashCode(v) : 0)) : 0;
            return (((((int)componentType * 397 ^ matchingType.GetHashCode()) * 397 ^ (attributeName != null ? c.GetHashCode(attributeName) : 0)) * 397 ^ dn.GetHashCode()) * 397 ^ (matchingRule != null ? matchingRule.GetHashCode() : 0)) * 397 ^ valuesHash;
        }

        /// <summary>
        /// Determines whether the component has the attribute with given name.
        /// </summary>
        /// <param name="name">The name of LDAP filter component attribute.</param>
        /// <returns><c>True</c> if the component has the attribute with <paramref name="name"/>.</returns>
        public bool HasAttribute(string name)
        {
            return StringComparer.OrdinalIgnoreCase.Equals(name, attributeName);
        }

        /// <summary>
        /// Determines whether the component includes extensible match.
        /// </summary>
        /// <param name="allowedMatchIds">Supported MatchIds.</param>
        /// <returns><c>True</c> if the component use extensible match.</returns>
        public bool IsExtensibleMatch(params string[] allowedMatchIds)
        {
            if (componentType != LdapFilterComponentType.Match || matchingType != LdapMatchingType.ExtensibleMatch)
            {
                return false;
            }

            // if no match ids were passed, we don't validate it
            if (allowedMatchIds != null && allowedMatchIds.Length > 0
                && !allowedMatchIds.Contains(matchingRule, StringComparer.OrdinalIgnoreCase))
            {
                return false;
            }

            return true;
        }

        protected bool Equals(LdapFilterComponent other)
        {
            StringComparer c = StringComparer.OrdinalIgnoreCase;
            return componentType == other.componentType
                   && matchingType == other.matchingType
                   && c.Equals(attributeName, other.attributeName)
                   && dn == other.dn
                   && matchingRule == other.matchingRule
                   && values.SequenceEquals(other.values, c);
        }

        /// <summary>
        /// Creates "and" filter component.
        /// </summary>
        public static LdapFilterComponent CreateAndComponent()
        {
            return new LdapFilterComponent(LdapFilterComponentType.And, null, null, false, null, null);
        }

        /// <summary>
        /// Creates "or" filter component.
        /// </summary>
        public static LdapFilterComponent CreateOrComponent()
        {
            return new LdapFilterComponent(LdapFilterComponentType.Or, null, null, false, null, null);
        }

        /// <summary>
        /// Creates "not" filter component.
        /// </summary>
        public static LdapFilterComponent CreateNotComponent()
        {
            return new LdapFilterComponent(LdapFilterComponentType.Not, null, null, false, null, null);
        }

        /// <summary>
        /// Creates filter component with given type.
        /// </summary>
        public static LdapFilterComponent CreateMatchingComponent(string attributeName, LdapMatchingType type, string value)
        {
            return new LdapFilterComponent(LdapFilterComponentType.Match, type, attributeName, false, null, new[] { value });
        }

        /// <summary>
        /// Creates filter component with EqualityMatch matching rule.
        /// </summary>
        public static LdapFilterComponent CreateEqualComponent(string attributeName, string value)
        {
            return CreateMatchingComponent(attributeName, LdapMatchingType.EqualityMatch, value);
        }

        /// <summary>
        /// Creates filter component with EqualityMatch matching rule.
        /// </summary>
        public static LdapFilterComponent CreateEqualComponent(string attributeName, long value)
        {
            return CreateEqualComponent(attributeName, value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Creates filter component with EqualityMatch matching rule.
        /// </summary>
        public static LdapFilterComponent CreateEqualComponent(string attributeName, uint value)
        {
            return CreateEqualComponent(attributeName, value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Creates filter component with Present matching rule.
        /// </summary>
        public static LdapFilterComponent CreatePresentComponent(string attributeName)
        {
            return new LdapFilterComponent(LdapFilterComponentType.Match, LdapMatchingType.Present, attributeName, false, null, null);
        }

        /// <summary>
        /// Creates filter component with Substring matching rule.
        /// </summary>
        public static LdapFilterComponent CreateSubstringComponent(string attributeName, string[] values)
        {
            return new LdapFilterComponent(LdapFilterComponentType.Match, LdapMatchingType.Substring, attributeName, false, null, values);
        }

        /// <summary>
        /// Creates filter component with ExtensibleMatch matching rule.
        /// </summary>
        public static LdapFilterComponent CreateExtensibleMatchComponent(string attributeName, bool dn, string matchingRule, string value)
        {
            return new LdapFilterComponent(LdapFilterComponentType.Match, LdapMatchingType.ExtensibleMatch, attributeName, dn, matchingRule, new[] { value });
        }

        /// <summary>
        /// Creates filter component with bit-or matching rule.
        /// </summary>
        public static LdapFilterComponent CreateBitOrMatchComponent(string attributeName, int value)
        {
            // Matching rule OID for bitwise OR. Numbers are written in invariant culture so no
            // group separators or local signs appear in the filter.
            return CreateExtensibleMatchComponent(attributeName, false, "1.2.840.113556.1.4.804", value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Creates filter component with bit-or matching rule.
        /// </summary>
        public static LdapFilterComponent CreateBitOrMatchComponent(string attributeName, uint value)
        {
            return CreateExtensibleMatchComponent(attributeName, false, "1.2.840.113556.1.4.804", value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Creates filter component with bit-or matching rule.
        /// </summary>
        public static LdapFilterComponent CreateBitOrMatchComponent(string attributeName, long value)
        {
            return CreateExtensibleMatchComponent(attributeName, false, "1.2.840.113556.1.4.804", value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Creates filter component with bit-and matching rule.
        /// </summary>
        public static LdapFilterComponent CreateBitAndMatchComponent(string attributeName, int value)
        {
            // Matching rule OID for bitwise AND.
            return CreateExtensibleMatchComponent(attributeName, false, "1.2.840.113556.1.4.803", value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Creates filter component with bit-and matching rule.
        /// </summary>
        public static LdapFilterComponent CreateBitAndMatchComponent(string attributeName, uint value)
        {
            return CreateExtensibleMatchComponent(attributeName, false, "1.2.840.113556.1.4.803", value.ToString(CultureInfo.InvariantCulture));
        }
    }
}
