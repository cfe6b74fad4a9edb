using System;
using JetBrains.Annotations;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Ldap
{
    /// <summary>
    /// Represents the attribute type and value of the Daldalio.Adaxes.Ldap.Rdn part.
    /// </summary>
    public class RdnPart : IComparable<RdnPart>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the Daldalio.Adaxes.Ldap.RdnPart class.
        /// </summary>
        public RdnPart()
        {
            // The parameterless constructor is the only way to get an empty type; the two-argument
            // constructor rejects one.
            rdnType = string.Empty;
            rdnValue = string.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the Daldalio.Adaxes.Ldap.RdnPart class by the given attribute type and value.
        /// </summary>
        /// <param name="type">Attribute type.</param>
        /// <param name="value">Attribute value.</param>
        /// <exception cref="ArgumentNullException"><paramref name="value"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException"><paramref name="type"/> is <see langword="null"/> or empty string.</exception>
        public RdnPart([NotNull] string type, [NotNull] string value)
        {
            // The type must be neither null nor empty, while an empty value is allowed so that an
            // empty attribute value can be expressed.
            ExceptionHelper.ThrowIfNullOrEmpty(type, "type");
            rdnType = type;
            rdnValue = value ?? throw new ArgumentNullException("value");
        }

        public RdnPart([NotNull] RdnPart other)
        {
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }

            rdnType = other.rdnType;
            rdnValue = other.rdnValue;
        }

        #endregion

        #region Properties

        private readonly string rdnType;
        private readonly string rdnValue;

        /// <summary>
        /// Gets an attribute type name.
        /// </summary>
        public string Type
        {
            get { return rdnType; }
        }

        /// <summary>
        /// Gets an attribute value.
        /// </summary>
        public string Value
        {
            get { return rdnValue; }
        }
        #endregion

        #region Overridden methods

        /// <summary>
        /// Determines whether two object instances are equal.
        /// </summary>
        /// <param name="obj">Object which should be compared with current one.</param>
        /// <returns>Returns a Boolean type value indicating whether objects are equal.</returns>
        /// <remarks>
        /// This optimized method compares object with current one. Comparison is made in case 
        /// insensitive mode.
        /// </remarks>
        public override bool Equals(object obj)
        {
            RdnPart other = obj as RdnPart;
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }

            return CompareTo(other) == 0;
        }

        public static bool operator ==(RdnPart a, RdnPart b)
        {
            // This goes through object.Equals, which checks references and nulls before calling
            // the override, so comparing null with null gives true.
            return Equals(a, b);
        }

        public static bool operator !=(RdnPart a, RdnPart b)
        {
            return !Equals(a, b);
        }

        /// <summary>
        /// Returns the hash code for the Daldalio.Adaxes.Ldap.RdnPart.
        /// </summary>
        /// <returns>A hash code for the current Daldalio.Adaxes.Ldap.RdnPart.</returns>
        public override int GetHashCode()
        {
            const int seed = -1312854019;
            // The hash uses the same comparers as CompareTo: ordinal ignore-case for the type and
            // invariant-culture ignore-case for the value. Any change to one must be made to the
            // other.
            return seed 
                ^ StringComparer.OrdinalIgnoreCase.GetHashCode(rdnType) 
                ^ StringComparer.InvariantCultureIgnoreCase.GetHashCode(rdnValue);
        }
        #endregion

        #region IComparable<RdnPart> Members

        /// <summary>
        /// Compares the current Daldalio.Adaxes.Ldap.RdnPart with another Daldalio.Adaxes.Ldap.RdnPart and returns an integer that indicates
        /// whether the current Daldalio.Adaxes.Ldap.RdnPart precedes, follows, or occurs in the same position in the sort order as the 
        /// other Daldalio.Adaxes.Ldap.RdnPart.
        /// </summary>
        /// <param name="other">An object to compare with this instance.</param>
        /// <returns>The return value has the following meanings:
        /// Value Meaning Less than zero - This <see cref="RdnPart"/> precedes the other parameter in the sort order.
        /// Zero - This instance occurs in the same position in the sort order as the other RdnPart. Greater than zero - this
        /// Daldalio.Adaxes.Ldap.RdnPart follows the other RdnPart in the sort order.</returns>
        public int CompareTo(RdnPart other)
        {
            if (ReferenceEquals(other, null))
            {
                return 1;
            }

            // Types are matched ordinally ignoring case, so "cn" and "CN" are equal. Values are
            // compared with culture rules ignoring case, so value order follows linguistic
            // sorting.
            int diff = StringComparer.OrdinalIgnoreCase.Compare(this.rdnType, other.rdnType);
            if (diff == 0)
            {
                diff = StringComparer.InvariantCultureIgnoreCase.Compare(this.rdnValue, other.rdnValue);
            }

            return diff;
        }

        #endregion

        #region Methods

        public override string ToString()
        {
            return ToString(false);
        }

        /// <summary>
        /// Returns either the attribute value alone or the type=value pair.
        /// </summary>
        /// <param name="onlyValue">Defines whether to return only the attribute value.</param>
        public string ToString(bool onlyValue)
        {
            if (onlyValue)
            {
                return rdnValue;
            }
            // The output is unescaped and is empty for a part without a type. Callers that need
            // valid DN syntax run it through Rdn escaping.
            return rdnType.Length != 0 ? rdnType + "=" + rdnValue : string.Empty;
        }
        #endregion
    }
}
