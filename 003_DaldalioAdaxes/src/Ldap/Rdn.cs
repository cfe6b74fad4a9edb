using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using JetBrains.Annotations;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Ldap
{
    /// <summary>
    /// Provides access to Rdn (relative distingushed name).
    /// </summary>
    public class Rdn : IComparable<Rdn>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the Daldalio.Adaxes.Ldap.Rdn class.
        /// </summary>
        public Rdn()
        {
            parts = new List<RdnPart>();
        }

        /// <summary>
        /// Initializes a new instance of the Daldalio.Adaxes.Ldap.Rdn class with a specified prototype.
        /// </summary>
        /// <remarks>
        /// Prototype should be in format <code>Type</code>=<code>Value</code> for multi-valued parts
        /// and <code>Type1=value1[+Type2=value2[+...+Type_N=Value_N]]</code>.
        /// </remarks>
        /// <param name="prototype">Relative distinguished name.</param>
        /// <exception cref="ArgumentNullException"><paramref name="prototype"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException"><paramref name="prototype"/> was not specified in correct format.</exception>
        public Rdn([NotNull] string prototype)
        {
            if (prototype == null)
            {
                throw new ArgumentNullException("prototype");
            }

            // Parsing goes through DN so the escaping and multi-valued rules are the same as for
            // full distinguished names; an empty prototype yields an RDN with no parts.
            DN dn = new DN(prototype);
            if (dn.Rdns.Count == 0)
            {
                parts = new List<RdnPart>();
            }
            else if (dn.Rdns.Count == 1)
            {
                Rdn rdn = dn.Rdns[0];
                // The part list of the temporary parsed RDN is taken over directly; nothing else
                // holds that DN, so no copy is made.
                parts = rdn.parts;
            }
            else
            {
                // A prototype such as "CN=a,OU=b" parses to two RDNs and is rejected rather than
                // silently keeping the first one.
                throw new ArgumentException(Strings.ErrorRdnShouldHaveOneAttributeTypeAndValuePart);
            }
        }

        /// <summary>
        /// Initializes a new instance of the Daldalio.Adaxes.Ldap.Rdn class by the specified rdn.
        /// </summary>
        /// <param name="other">Relative distinguished name.</param>
        /// <exception cref="ArgumentNullException"><paramref name="other"/> is <see langword="null"/>.</exception>
        public Rdn([NotNull] Rdn other)
        {
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }

            // Each part is copied one by one so the new RDN never shares its list with the source;
            // later AddPart calls on either one do not affect the other.
            parts = new List<RdnPart>(other.parts.Count);
            for (int index = 0; index < other.parts.Count; index++)
            {
                RdnPart rdnPart = new RdnPart(other.parts[index]);
                parts.Add(rdnPart);
            }
        }

        /// <summary>
        /// Initializes a new instance of the Daldalio.Adaxes.Ldap.Rdn class by the specified rdn type and value.
        /// </summary>
        /// <param name="type">Rdn type.</param>
        /// <param name="value">Rdn value.</param>
        public Rdn(string type, string value)
        {
            parts = new List<RdnPart>(1) { new RdnPart(type, value) };
        }

        #endregion

        #region Properties

        private readonly List<RdnPart> parts;

        /// <summary>
        /// Gets the number of the RDN parts in the Daldalio.Adaxes.Ldap.Rdn.
        /// </summary>
        public int PartCount
        {
            get { return parts.Count; }
        }

        /// <summary>
        /// Gets a collection of the RDN parts in the Daldalio.Adaxes.Ldap.Rdn.
        /// </summary>
        public Collection<RdnPart> Parts
        {
            // The collection wraps the live list, so changes made through it also change this RDN.
            get { return new Collection<RdnPart>(parts); }
        }

        /// <summary>
        /// Gets the first RDN part.
        /// </summary>
        /// <remarks>For a multi-valued RDN this will be the first RDN part in the list.</remarks>
        public RdnPart RdnPart
        {
            // An empty RDN returns a new blank part with empty type and value instead of throwing,
            // and callers get a fresh object each time.
            get { return parts.Count > 0 ? parts[0] : new RdnPart(); }
        }

        /// <summary>
        /// Gets the first RDN type.
        /// </summary>
        /// <remarks>For a multi-valued RDN this will be the type of the first RDN part in the list.</remarks>
        public string Type
        {
            get { return parts.Count > 0 ? parts[0].Type : string.Empty; }
        }

        /// <summary>
        /// Gets all RDN types in a multi-valued RDN.
        /// </summary>
        public IList<string> Types
        {
            // Returns a read-only view over the live part list, so types added later through
            // AddPart show up in it.
            get { return new PartsCollection(parts, true); }
        }

        /// <summary>
        /// Gets the first RDN attribute value.
        /// </summary>
        /// <remarks>For a multi-valued RDN this will be the value of the first RDN part in the list.</remarks>
        public string Value
        {
            get { return parts.Count > 0 ? parts[0].Value : string.Empty; }
        }

        /// <summary>
        /// Gets all attribute values of a multi-valued RDN.
        /// </summary>
        public IList<string> Values
        {
            get { return new PartsCollection(parts, false); }
        }

        /// <summary>
        /// Indicates whether the RDN is multi-valued.
        /// </summary>
        public bool IsMultivalued
        {
            get { return PartCount > 1; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds an RDN part to the Daldalio.Adaxes.Ldap.Rdn.
        /// </summary>
        /// <param name="type">Attribute name of the RDN part.</param>
        /// <param name="value">Attribute value of the RDN part.</param>
        public void AddPart(string type, string value)
        {
            // RdnPart rejects a null value and a null or empty type, so this can throw
            // ArgumentNullException or ArgumentException.
            parts.Add(new RdnPart(type, value));
        }

        /// <summary>
        /// Adds an RDN part to the Daldalio.Adaxes.Ldap.Rdn.
        /// </summary>
        /// <param name="part">An RDN part to add.</param>
        public void AddPart(RdnPart part)
        {
            if (part == null)
            {
                throw new ArgumentNullException("part");
            }

            parts.Add(part);
        }
        #endregion

        #region Overridden methods

        /// <summary>
        /// The Equals method determines whether two specified Object instances are equal.
        /// </summary>
        /// <param name="obj">Object which should be compared with current one.</param>
        /// <returns>Returns a Boolean type value indicating whether objects are equal.</returns>
        public override bool Equals(object obj)
        {
            Rdn rdn = obj as Rdn;
            if (rdn == null)
            {
                return false;
            }
            if (ReferenceEquals(rdn, this))
            {
                return true;
            }

            return CompareTo(rdn) == 0;
        }

        /// <summary>
        /// Returns the hash code for the Daldalio.Adaxes.Ldap.Rdn.
        /// </summary>
        /// <returns>The hash code for the Daldalio.Adaxes.Ldap.Rdn.</returns>
        public override int GetHashCode()
        {
            // XOR makes the hash independent of part order, which keeps it consistent with
            // CompareTo, where multi-valued RDNs are compared after sorting their parts.
            const int seed = -1730552838;
            int retVal = seed;
            foreach (RdnPart part in parts)
            {
                // Two identical parts cancel out under XOR, so an RDN with a duplicated part
                // hashes the same as the seed; this is allowed but weakens the hash.
                retVal ^= part.GetHashCode();
            }

            return retVal;
        }

        /// <summary>
        /// Returns the string presentation of the Daldalio.Adaxes.Ldap.Rdn.
        /// </summary>
        /// <returns>The string presentation of the Daldalio.Adaxes.Ldap.Rdn.</returns>
        public override string ToString()
        {
            return ToString(false);
        }

        /// <summary>
        /// Returns the string presentation of the Daldalio.Adaxes.Ldap.Rdn.
        /// </summary>
        /// <param name="onlyValues">Defines whether to show only attribute values or show attribute type=value pairs.</param>
        /// <returns>The string presentation of the Daldalio.Adaxes.Ldap.Rdn.</returns>
        public string ToString(bool onlyValues)
        {
            return ToString(onlyValues, EscapeAttributeValueOptions.None);
        }

        /// <summary>
        /// Returns the string presentation of the Daldalio.Adaxes.Ldap.Rdn.
        /// </summary>
        /// <param name="onlyValues">Defines whether to show only attribute values or show attribute type=value pairs.</param>
        /// <param name="escapeValueOptions">The options for escaping attribute values.</param>
        /// <returns>The string presentation of the Daldalio.Adaxes.Ldap.Rdn.</returns>
        public string ToString(bool onlyValues, EscapeAttributeValueOptions escapeValueOptions)
        {
            // An RDN with no parts renders as an empty string and not as the quoted empty value.
            if (parts.Count == 0)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder(64);
            for (int index = 0; index < parts.Count; index++)
            {
                if (index != 0)
                {
                    sb.Append('+');
                }
                // With onlyValues the raw value is escaped; otherwise the whole "type=value" text
                // is escaped, and Escape only touches what follows the first '='.
                string value = onlyValues
                    ? EscapeAttributeValue(parts[index].ToString(true), escapeValueOptions)
                    : Escape(parts[index].ToString(false), escapeValueOptions);
                sb.Append(value);
            }

            return sb.ToString();
        }

        #endregion

        #region Static methods

        public string[] Explode(bool onlyValues)
        {
            string[] retVal = new string[parts.Count];
            for (int index = 0; index < parts.Count; index++)
            {
                // The flag here means "values only", so the static overload's noTypes parameter
                // maps straight onto it; values are returned unescaped.
                retVal[index] = parts[index].ToString(onlyValues);
            }

            return retVal;
        }

        public static string[] Explode(string rdn, bool noTypes)
        {
            Rdn rdnObj = new Rdn(rdn);
            return rdnObj.Explode(noTypes);
        }

        public static string Escape(string rdn)
        {
            return Escape(rdn, EscapeAttributeValueOptions.None);
        }

        public static string Escape(string rdn, EscapeAttributeValueOptions escapeValueOptions)
        {
            if (rdn == null)
            {
                throw new ArgumentNullException("rdn");
            }

            int index = 0;
            // The type ends at the first '=', and any later '=' in the value gets escaped as value
            // text.
            while (index < rdn.Length && rdn[index] != '=')
            {
                index++;
            }

            if (index == rdn.Length)
            {
                // Text with no '=' is returned as is, because no value part can be found to
                // escape.
                return rdn;
            }

            index++;

            return rdn.Substring(0, index)
                   + EscapeAttributeValue(rdn.Substring(index), escapeValueOptions);
        }

        public static string EscapeAttributeValue(string attributeValue)
        {
            return EscapeAttributeValue(attributeValue, EscapeAttributeValueOptions.None);
        }

        public static string EscapeAttributeValue(string attributeValue, EscapeAttributeValueOptions options)
        {
            if (attributeValue == null)
            {
                throw new ArgumentNullException("attributeValue");
            }

            if (attributeValue.Length == 0)
            {
                // An empty value becomes a pair of double quotes so that "CN=" never ends with
                // nothing after the '='.
                return "\"\"";
            }

            int index = 0;
            StringBuilder sb = new StringBuilder(attributeValue);
            // A leading space or '#' is escaped only at position 0, because it is special only at
            // the start of a value. After the insert the index moves past both the backslash and
            // the character, so that '#' is not checked again.
            if (sb[index] == ' ' || sb[index] == '#')
            {
                sb.Insert(index, '\\');
                index += 2;
            }

            for (; index < sb.Length; index++)
            {
                if (sb[index] == ','
                    || sb[index] == '+'
                    || sb[index] == '"'
                    || sb[index] == '\\' 
                    || sb[index] == '<' 
                    || sb[index] == '>'
                    || sb[index] == ';'
                    || sb[index] == '=')
                {
                    // The post-increment puts the backslash before the character and leaves the
                    // index on the original character; the loop's own increment then moves past
                    // it, so each special character is escaped exactly once.
                    sb.Insert(index++, '\\');
                }
                else if (sb[index] == '#' && (options & EscapeAttributeValueOptions.AlwaysEscapeNumberSign) != 0)
                {
                    sb.Insert(index++, '\\');
                }
                else if (char.IsControl(sb[index]))
                {
                    char controlChar = sb[index];
                    // A control character is replaced with the hex form of its UTF-8 bytes. The
                    // index is moved past the inserted text so that the new characters are not
                    // scanned again.
                    byte[] bytes = Encoding.UTF8.GetBytes(new [] { controlChar });
                    sb.Remove(index, 1);
                    string replace = Transform.ToRfc2254HexString(bytes);
                    sb.Insert(index, replace);
                    index += replace.Length - 1;
                }
            }

            // escape a trailing space
            if (attributeValue.Length > 1 && sb[sb.Length - 1] == ' ')
            {
                // A one-character value " " is skipped, because it was already escaped as a
                // leading space above; without this check it would get two backslashes.
                sb.Insert(sb.Length - 1, '\\');
            }

            return sb.ToString();
        }

        public static string Unescape(string rdn)
        {
            if (rdn == null)
            {
                throw new ArgumentNullException("rdn");
            }

            int index = 0;
            while (index < rdn.Length && rdn[index] != '=')
            {
                index++;
            }

            if (index == rdn.Length)
            {
                // Unlike Escape, input with no '=' is an error here, since no value can be
                // located.
                throw new ArgumentException(Strings.ErrorCantParseRdnUnxepectedEnd);
            }

            index++;

            return rdn.Substring(0, index)
                   + UnescapeAttributeValue(rdn.Substring(index));
        }

        public static string UnescapeAttributeValue(string attributeValue)
        {
            if (attributeValue == null)
            {
                throw new ArgumentNullException("attributeValue");
            }

            int index = 0;
            StringBuilder sb = new StringBuilder();
            // This drops the backslash before a leading escaped space or '#'. The bound "index + 1
            // < Length - 1" means at least one more character must follow, so "\ " of length 2 is
            // not treated this way.
            if (attributeValue.Length > 0
                && attributeValue[index] == '\\'
                && index + 1 < attributeValue.Length - 1
                && (attributeValue[index + 1] == ' ' || attributeValue[index + 1] == '#'))
            {
                index++;
            }

            for (; index < attributeValue.Length; index++)
            {
                // A backslash as the last character has nothing to escape and is kept as literal
                // text.
                if (attributeValue[index] == '\\' && index != attributeValue.Length - 1)
                {
                    if (attributeValue[index + 1] == ','
                         || attributeValue[index + 1] == '+'
                         || attributeValue[index + 1] == '"'
                         || attributeValue[index + 1] == '<'
                         || attributeValue[index + 1] == '>'
                         || attributeValue[index + 1] == ';'
                         || attributeValue[index + 1] == '='
                         || attributeValue[index + 1] == '\\')
                    {
                        sb.Append(attributeValue[index + 1]);
                        index++;
                        continue;
                    }
                    // In a value ending with "\ ", the backslash is dropped and the loop then
                    // appends the trailing space itself.
                    if (attributeValue[index + 1] == ' '
                        && index + 2 == attributeValue.Length)
                    {
                        // not an escape, omit
                        continue;
                    }
                }

                // Backslashes in front of other characters, such as hex pairs, are kept; hex
                // sequences are not decoded here.
                sb.Append(attributeValue[index]);
            }

            return sb.ToString();
        }

        #endregion

        #region IComparable<Rdn> Members

        /// <summary>
        /// Compares the current Daldalio.Adaxes.Ldap.Rdn with another Daldalio.Adaxes.Ldap.Rdn and returns an integer that indicates
        /// whether the current Daldalio.Adaxes.Ldap.Rdn precedes, follows, or occurs in the same position in the sort order as the 
        /// other Daldalio.Adaxes.Ldap.Rdn.
        /// </summary>
        /// <param name="other">An object to compare with this instance.</param>
        /// <returns>The return value has the following meanings: less than zero - this 
        /// Daldalio.Adaxes.Ldap.Rdn precedes the other parameter in the sort order; zero - this instance occurs 
        /// in the same position in the sort order as the other Daldalio.Adaxes.Ldap.Rdn; greater than zero - this 
        /// Daldalio.Adaxes.Ldap.Rdn follows the other Daldalio.Adaxes.Ldap.Rdn in the sort order.</returns>
        public int CompareTo(Rdn other)
        {
            if (other == null)
            {
                return 1;
            }
            // RDNs with more parts always sort after those with fewer, whatever their content.
            if (parts.Count > other.Parts.Count)
            {
                return 1;
            }
            if (parts.Count < other.Parts.Count)
            {
                return -1;
            }

            if (parts.Count == 0)
            {
                return 0;
            }

            if (parts.Count == 1)
            {
                return parts[0].CompareTo(other.Parts[0]);
            }

            // multivalue case
            RdnPart[] thisRdnParts = new RdnPart[parts.Count];
            parts.CopyTo(thisRdnParts);
            Array.Sort(thisRdnParts);

            RdnPart[] otherRdnParts = new RdnPart[parts.Count];
            // Sizing this array by this RDN's count is correct, because the counts were already
            // found equal above.
            other.Parts.CopyTo(otherRdnParts, 0);
            Array.Sort(otherRdnParts);

            for (int index = 0; index < parts.Count; index++)
            {
                int compareResult = thisRdnParts[index].CompareTo(otherRdnParts[index]);
                if (compareResult != 0)
                {
                    return compareResult;
                }
            }

            return 0;
        }

        #endregion

        /// <summary>
        /// A read-only list that projects either the types or the values of the parts. Every
        /// mutating member throws.
        /// </summary>
        private class PartsCollection : IList<string>
        {
            private readonly IList<RdnPart> parts;
            private readonly bool forTypes;

            internal PartsCollection(IList<RdnPart> parts, bool forTypes)
            {
                this.parts = parts ?? throw new ArgumentNullException("parts");
                this.forTypes = forTypes;
            }

            public int IndexOf(string item)
            {
                for (int index = 0; index < parts.Count; index++)
                {
                    // Lookup here is ordinal and case-sensitive, unlike RdnPart comparison, which
                    // ignores case.
                    if (string.Equals(forTypes ? parts[index].Type : parts[index].Value, item, StringComparison.Ordinal))
                    {
                        return index;
                    }
                }

                return -1;
            }

            public void Insert(int index, string item)
            {
                throw new NotImplementedException();
            }

            public void RemoveAt(int index)
            {
                throw new NotImplementedException();
            }

            public string this[int index]
            {
                get
                {
                    RdnPart part = parts[index];
                    return forTypes ? part.Type : part.Value;
                }
                set { throw new NotImplementedException(); }
            }

            public void Add(string item)
            {
                throw new NotImplementedException();
            }

            public void Clear()
            {
                throw new NotImplementedException();
            }

            public bool Contains(string item)
            {
                return IndexOf(item) != -1;
            }

            public void CopyTo(string[] array, int arrayIndex)
            {
                if (array == null)
                {
                    throw new ArgumentNullException("array");
                }

                for (int index = 0; index < parts.Count; index++)
                {
                    RdnPart rdnPart = parts[index];
                    // There is no bounds check; the target array must have room for Count items
                    // starting at arrayIndex, otherwise the array indexer throws.
                    array[arrayIndex + index] = forTypes ? rdnPart.Type : rdnPart.Value;
                }
            }

            public int Count
            {
                get { return parts.Count; }
            }

            public bool IsReadOnly
            {
                get { return true; }
            }

            public bool Remove(string item)
            {
                throw new NotImplementedException();
            }

            public IEnumerator<string> GetEnumerator()
            {
                return new PartsEnumerator(parts.GetEnumerator(), forTypes);
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        /// <summary>
        /// Wraps the list enumerator so that iteration follows the same rules as the underlying
        /// list, including failing when the list changes during enumeration.
        /// </summary>
        private class PartsEnumerator : IEnumerator<string>
        {
            private readonly IEnumerator<RdnPart> parts;
            private readonly bool forTypes;

            internal PartsEnumerator(IEnumerator<RdnPart> parts, bool forTypes)
            {
                this.parts = parts ?? throw new ArgumentNullException("parts");
                this.forTypes = forTypes;
            }

            public string Current
            {
                get 
                {
                    RdnPart part = parts.Current;
                    return forTypes ? part.Type : part.Value;
                }
            }

            public void Dispose()
            {
                parts.Dispose();
            }

            object IEnumerator.Current
            {
                get { return Current; }
            }

            public bool MoveNext()
            {
                return parts.MoveNext();
            }

            public void Reset()
            {
                parts.Reset();
            }
        }
    }
}
