/*
 * Models the attribute syntaxes of an NTDS schema on top of LdapAttributeSyntax. It adds a numeric
 * xom syntax, optional object-class bytes and an NtdsSyntax tag, and private nested subclasses
 * supply validation, normalization, comparison, equality and hashing for each syntax. A static
 * table holds one instance of each nested syntax. Acquire(NtdsSyntax) indexes that table directly,
 * while Acquire(oid, xomSyntax, bytes) returns a shared instance from a lock-guarded cache seeded
 * from the table. Serialization and Clone both resolve back through Acquire, so equal syntaxes end
 * up as one object. The DN-based syntaxes need Context to be an INtdsSchema before they can
 * compare values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using System.Security.AccessControl;
using System.Security.Permissions;
using System.Security.Principal;
using System.Text;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.ServerInfo
{
    /// <summary>
    /// Instances are shared: Acquire, Clone and deserialization all return cached objects rather
    /// than fresh copies. The fields are assigned only in constructors, so a shared instance
    /// doesn't change after it is built.
    /// </summary>
    [Serializable]
    public class NtdsAttributeSyntax : LdapAttributeSyntax
    {
        /// <summary>
        /// Internal, so only the nested syntaxes and Acquire create instances. The byte array is
        /// stored by reference, not copied, so the caller must leave it unchanged afterwards; the
        /// nested syntaxes pass static arrays that nothing in this class writes to.
        /// </summary>
        internal NtdsAttributeSyntax(string oid, string description, bool humanReadable, int xomSyntax, byte[] xomObjectClass, NtdsSyntax ntdsSyntax) : base(oid, description, humanReadable, null)
        {
            this.xomSyntax = xomSyntax;
            this.xomObjectClass = xomObjectClass;
            this.ntdsSyntax = ntdsSyntax;
        }

        /// <summary>
        /// Copy constructor for derived types. It takes the xom syntax, object-class array and tag
        /// from the source and shares the same array reference rather than duplicating its bytes.
        /// </summary>
        protected NtdsAttributeSyntax(NtdsAttributeSyntax syntax) : base(syntax)
        {
            if (syntax == null)
            {
                throw new ArgumentNullException("syntax");
            }
            // These three assignments must mirror the internal constructor; any field added to the
            // class needs copying here too, or copies made through this constructor lose it.
            xomSyntax = syntax.xomSyntax;
            xomObjectClass = syntax.xomObjectClass;
            ntdsSyntax = syntax.ntdsSyntax;
        }

        /// <summary>
        /// GetObjectData writes the base state and then records SerializationHelper as the type to
        /// build. The formatter therefore rebuilds a helper from the stream, and that helper
        /// resolves to an Acquire result. The NtdsSyntax tag itself is not written.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // The base entries go in first. The helper's constructor likewise passes info to its
            // own base constructor before reading the xom entries.
            base.GetObjectData(info, context);

            // SetType is called after the base call, so this helper type is the one recorded even
            // if the base recorded another.
            info.SetType(typeof(SerializationHelper));
            info.AddValue(ObjectIdentifierName, ObjectIdentifierName);
            // The XomSyntaxName and XomObjectClassName keys must match what SerializationHelper's
            // constructor reads. A null object-class array is stored as null and read back as
            // null.
            info.AddValue(XomSyntaxName, xomSyntax);
            info.AddValue(XomObjectClassName, xomObjectClass);
        }

        /// <summary>
        /// Several syntaxes share a code: 127 and 4 each appear more than once. The code alone
        /// therefore doesn't identify a syntax, and equality also weighs the object-class bytes.
        /// </summary>
        public int XomSyntax
        {
            get
            {
                return xomSyntax;
            }
        }

        /// <summary>
        /// Builds hex text from the object-class bytes with Transform.ToHexString on every call. It
        /// is null when the syntax has no object class, which holds for most of the non-DN,
        /// non-binary syntaxes here.
        /// </summary>
        public string XomObjectClass
        {
            get
            {
                // Without this check ToHexString would receive null, so callers get null instead
                // of whatever that helper does with it.
                if (xomObjectClass == null)
                {
                    return null;
                }
                return Transform.ToHexString(xomObjectClass);
            }
        }

        /// <summary>
        /// The tag set at construction. NtdsAttributeSyntax.Equals doesn't compare it, and a syntax
        /// newly created by Acquire(oid, ...) carries NtdsSyntax.Custom unless an equal cached
        /// instance is returned instead.
        /// </summary>
        public NtdsSyntax NtdsSyntax
        {
            get { return ntdsSyntax; }
        }

        /// <summary>
        /// Interns a syntax: it builds a candidate tagged Custom, human-readable and with no
        /// description, then looks for an equal entry under NtdsAttributeSyntaxEqualityComparer. On
        /// a hit the earlier instance is returned and the candidate dropped. A match against a
        /// table entry returns that well-known instance, with its own tag, description and
        /// readability. On a miss the candidate is stored and returned.
        /// </summary>
        public static NtdsAttributeSyntax Acquire(string oid, int xomSyntax, byte[] xomObjectClass)
        {
            // One lock covers seeding and the lookup-or-add together, so two threads acquiring
            // equal syntaxes can't both add an entry or see a half-seeded cache.
            lock (cache)
            {
                // Seeding happens lazily, on the first call of this overload. Acquire(NtdsSyntax)
                // reads the table directly and never touches the cache.
                if (cache.Count == 0)
                {
                    // Each table entry is stored as its own key and value, so later lookups that
                    // match it return the well-known object itself.
                    foreach (NtdsAttributeSyntax attributeSyntax in wellKnown)
                    {
                        cache.Add(attributeSyntax, attributeSyntax);
                    }
                }

                // The candidate is built before the lookup even when a cached match will be
                // returned. It only leaves this method when it becomes the new cache entry.
                NtdsAttributeSyntax syntax = new NtdsAttributeSyntax(
                    oid, null, true, xomSyntax, xomObjectClass, NtdsSyntax.Custom);
                NtdsAttributeSyntax cached;
                // Key and value are the same object, so a hit yields the stored instance rather
                // than the candidate. Nothing in this class removes entries, so every distinct
                // syntax acquired stays cached for as long as the static field lives.
                if (!cache.TryGetValue(syntax, out cached))
                {
                    cache.Add(syntax, syntax);
                    cached = syntax;
                }
                return cached;
            }
        }

        /// <summary>
        /// Maps the tag straight to a table entry: value n gives wellKnown[n - 1]. Values at or
        /// below zero and values above SecurityIdentifier throw ArgumentOutOfRangeException. This
        /// relies on the enum values from 1 up to SecurityIdentifier being numbered in the same
        /// order as the table entries.
        /// </summary>
        public static NtdsAttributeSyntax Acquire(NtdsSyntax ntdsSyntax)
        {
            if (ntdsSyntax <= 0 || ntdsSyntax > NtdsSyntax.SecurityIdentifier)
            {
                throw new ArgumentOutOfRangeException("ntdsSyntax");
            }
            // For example, a tag whose value is 3 reads wellKnown[2], the
            // CaseSensitiveStringSyntax instance; a value of 1 reads the DistinguishedNameSyntax
            // instance.
            int index = (int)ntdsSyntax - 1;
            return wellKnown[index];
        }

        /// <summary>
        /// Returns a copy so callers can't change the array held by a shared, cached instance.
        /// Changing that array would alter the instance's equality and hash while it sits in the
        /// cache. Null stays null.
        /// </summary>
        public byte[] GetXomObjectClassBytes()
        {
            if (xomObjectClass != null)
            {
                return (byte[])xomObjectClass.Clone();
            }
            return null;
        }

        /// <summary>
        /// Equal only for another NtdsAttributeSyntax that also passes base.Equals, has the same
        /// xom syntax and has matching object-class arrays. The NtdsSyntax tag is not part of this
        /// test.
        /// </summary>
        public override bool Equals(object obj)
        {
            NtdsAttributeSyntax syntax = obj as NtdsAttributeSyntax;
            // A non-NtdsAttributeSyntax argument, including null, returns false before the base
            // comparison runs.
            if (syntax == null)
            {
                return false;
            }

            if (!base.Equals(obj))
            {
                return false;
            }

            if (xomSyntax != syntax.xomSyntax)
            {
                return false;
            }

            // The object-class arrays are compared through ByteArrayComparer.Default rather than
            // by reference with ==.
            return ByteArrayComparer.Default.Equals(xomObjectClass, syntax.xomObjectClass);
        }

        /// <summary>
        /// Combines the parts by XOR starting from a fixed seed. Context's hash is mixed in only
        /// when a Context is set.
        /// </summary>
        public override int GetHashCode()
        {
            // The unchecked block is needed for the cast. 0xFB71A463 is above Int32.MaxValue, so
            // converting that constant to int is a compile-time error in a checked context. The
            // XOR steps themselves can't overflow.
            unchecked
            {
                int hashCode = (int) 0xFB71A463;
                hashCode = hashCode ^ base.GetHashCode();
                hashCode = hashCode ^ xomSyntax;
                // Uses the same ByteArrayComparer.Default that Equals uses for the object-class
                // arrays.
                hashCode = hashCode ^ ByteArrayComparer.Default.GetHashCode(xomObjectClass);
                if (Context != null)
                {
                    hashCode = hashCode ^ Context.GetHashCode();
                }
                return hashCode;
            }
        }

        /// <summary>
        /// Cloning goes through Acquire. It returns the cached instance equal to this one, possibly
        /// this very object, instead of a new copy; when the match is a table entry, the result is
        /// the well-known instance.
        /// </summary>
        protected internal override LdapSchemaItem Clone()
        {
            return Acquire(ObjectIdentifier, xomSyntax, xomObjectClass);
        }

        /// <summary>
        /// Acquire(NtdsSyntax) indexes this table as tag value minus one, so the entry order must
        /// follow the enum's numbering. Several entries share an OID and differ only in xom syntax,
        /// object-class bytes and tag. The entries also seed the cache on the first Acquire(oid,
        /// ...) call.
        /// </summary>
        private static NtdsAttributeSyntax[] wellKnown = new NtdsAttributeSyntax[]
        {
            new DistinguishedNameSyntax(),                      // 2.5.5.1
			new ObjectIdentifierSyntax(),                       // 2.5.5.2
			new CaseSensitiveStringSyntax(),                    // 2.5.5.3
			new CaseIgnoredStringSyntax(),                      // 2.5.5.4
			new PrintableStringSyntax(),                        // 2.5.5.5
			new IA5StringSyntax(),                              // 2.5.5.5
			new NumericStringSyntax(),                          // 2.5.5.6
			new DistinguishedNameWithBinarySyntax(),            // 2.5.5.7
			new ORNameSyntax(),                                 // 2.5.5.7
			new BooleanSyntax(),                                // 2.5.5.8
			new IntegerSyntax(),                                // 2.5.5.9
			new EnumerationSyntax(),                            // 2.5.5.9
			new OctetStringSyntax(),                            // 2.5.5.10
			new ReplicaLinkSyntax(),                            // 2.5.5.10
			new UtcTimeSyntax(),                                // 2.5.5.11
			new GeneralizedTimeSyntax(),                        // 2.5.5.11
			new DirectoryStringSyntax(),                        // 2.5.5.12
			new PresentationAddressSyntax(),                    // 2.5.5.13
			new AccessPointDistinguishedNameSyntax(),           // 2.5.5.14
			new DistinguishedNameWithStringSyntax(),            // 2.5.5.14
			new SecurityDescriptorSyntax(),                     // 2.5.5.15
			new LargeIntegerSyntax(),                           // 2.5.5.16
			new SecurityIdentifierSyntax(),                     // 2.5.5.17
        };
        /// <summary>
        /// Interning table whose keys and values are the same instances. It compares with
        /// NtdsAttributeSyntaxEqualityComparer rather than the overridden Equals. Only Acquire
        /// touches it, always under a lock on the dictionary itself.
        /// </summary>
        private static Dictionary<NtdsAttributeSyntax, NtdsAttributeSyntax> cache =
            new Dictionary<NtdsAttributeSyntax, NtdsAttributeSyntax>(NtdsAttributeSyntaxEqualityComparer.Instance);

        /// <summary>
        /// GetObjectData records this type in place of the real class. The formatter builds the
        /// helper from the stream, and the object handed out is whatever GetRealObject returns.
        /// </summary>
        [Serializable]
        internal class SerializationHelper : LdapAttributeSyntax.SerializationHelper
        {
            /// <summary>
            /// Protected so that types derived from this helper can read the stored value as well.
            /// </summary>
            protected int xomSyntax;

            protected byte[] xomObjectClass;

            /// <summary>
            /// Reads the two entries written under XomSyntaxName and XomObjectClassName after the
            /// base constructor has read its own. A missing entry makes GetInt32 or GetValue throw
            /// SerializationException.
            /// </summary>
            protected SerializationHelper(SerializationInfo info, StreamingContext context) : base(info, context)
            {
                if (info == null)
                {
                    throw new ArgumentNullException("info");
                }
                xomSyntax = info.GetInt32(XomSyntaxName);
                // GetValue returns object, so the cast to byte[] is needed; a stored null comes
                // back as null.
                xomObjectClass = (byte[])info.GetValue(XomObjectClassName, typeof(byte[]));
            }

            /// <summary>
            /// Resolves to Acquire with the stored OID, xom syntax and bytes, so a deserialized
            /// syntax is the shared cached instance. Its tag is the original one only when that
            /// instance is a table entry; otherwise it is Custom.
            /// </summary>
            public override object GetRealObject(StreamingContext context)
            {
                return Acquire(oid, xomSyntax, xomObjectClass);
            }
        }

        /// <summary>
        /// Syntax for DN values; the DN-with-binary and DN-with-string syntaxes derive from it. Its
        /// comparisons and equality need Context to be an INtdsSchema, because they go through
        /// SchemaAwareDNComparer for that schema.
        /// </summary>
        [Serializable]
        private class DistinguishedNameSyntax : NtdsAttributeSyntax
        {
            /// <summary>
            /// Lets the derived DN syntaxes supply their own OID, description, object-class bytes
            /// and tag. All of them keep ThisXomSyntax and stay human-readable.
            /// </summary>
            protected DistinguishedNameSyntax(string oid, string description, byte[] xomObjectClass, NtdsSyntax ntdsSyntax) : base(oid, description, true, ThisXomSyntax, xomObjectClass, ntdsSyntax) { }

            /// <summary>
            /// The plain DN syntax passes its own object-class bytes and the DistinguishedName tag,
            /// which NormalizeObject tests.
            /// </summary>
            internal DistinguishedNameSyntax() : this("2.5.5.1", "Distinguished Name (DN)", ThisXomObjectClass, NtdsSyntax.DistinguishedName)
            {
            }

            /// <summary>
            /// Normal form is whatever DN.ToString produces after parsing. Input that does not
            /// parse as a DN throws instead of coming back unchanged. The DN-with-binary and
            /// DN-with-string syntaxes, which inherit this, return their values unchanged.
            /// </summary>
            public override string NormalizeObject(string value)
            {
                // Null throws here, whereas ValidateObject returns false for it.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // This check tests the tag, not the runtime type.
                if (NtdsSyntax != NtdsSyntax.DistinguishedName)
                {
                    return value;
                }

                DN dn = new DN(value);
                return dn.ToString();
            }

            public override byte[] NormalizeObject(byte[] value)
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                if (NtdsSyntax != NtdsSyntax.DistinguishedName)
                {
                    return value;
                }

                // Decodes with the base's CheckedUtf8Decoder and encodes the normal form back with
                // that same encoding. The result is the UTF-8 bytes of DN.ToString().
                UTF8Encoding encoding = CheckedUtf8Decoder;
                DN dn = new DN(encoding.GetString(value));
                return encoding.GetBytes(dn.ToString());
            }

            /// <summary>
            /// Unlike NormalizeObject, null gives false rather than an exception. The empty string
            /// counts as valid without constructing a DN. Only ArgumentException and
            /// InvalidDNException become false; any other exception from the DN constructor reaches
            /// the caller.
            /// </summary>
            public override bool ValidateObject(string value)
            {
                if (value == null)
                {
                    return false;
                }

                if (value.Length == 0)
                {
                    return true;
                }

                try
                {
                    // The constructed object is discarded; only whether construction throws
                    // matters.
                    new DN(value);
                }
                catch (ArgumentException)
                {
                    return false;
                }
                catch (InvalidDNException)
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Applies the same rules as the string overload after decoding. Decoding sits inside
            /// the try, so an ArgumentException raised while decoding is caught by the same handler
            /// and also yields false.
            /// </summary>
            public override bool ValidateObject(byte[] value)
            {
                if (value == null)
                {
                    return false;
                }

                if (value.Length == 0)
                {
                    return true;
                }

                try
                {
                    new DN(CheckedUtf8Decoder.GetString(value));
                }
                catch (ArgumentException)
                {
                    return false;
                }
                catch (InvalidDNException)
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// The base overload settles some cases itself and reports them through result.
            /// Otherwise it reports in type which value type to compare, and that picks a branch
            /// below. Every branch needs the schema, so a missing or non-schema Context throws
            /// InvalidOperationException before any value is inspected.
            /// </summary>
            public override int Compare(object x, object y)
            {
                int result;
                Type type;
                if (Compare(x, y, out type, out result))
                {
                    return result;
                }

                INtdsSchema schema = Context as INtdsSchema;
                if (schema == null)
                {
                    throw new InvalidOperationException();
                }

                if (type == typeof(string))
                {
                    // Strings go to the comparer's string overload and DN values to its DN
                    // overload, so the comparer does any parsing for strings.
                    return SchemaAwareDNComparer.GetComparer(schema).Compare((string)x, (string)y);
                }
                else if (type == typeof(DN))
                {
                    return SchemaAwareDNComparer.GetComparer(schema).Compare((DN)x, (DN)y);
                }
                else if (type == typeof(byte[]))
                {
                    // Byte arrays are decoded and passed to the comparer's string overload rather
                    // than being turned into DN objects here.
                    UTF8Encoding encoding = CheckedUtf8Decoder;
                    return SchemaAwareDNComparer.GetComparer(schema).Compare(encoding.GetString((byte[])x), encoding.GetString((byte[])y));
                }
                else
                {
                    // Any other value type is rejected with the exception built by
                    // GetWrongTypeForCompareException.
                    throw GetWrongTypeForCompareException(type);
                }
            }

            /// <summary>
            /// Null arguments throw. The reference check comes before the schema lookup, so passing
            /// the same string instance twice returns 0 even when Context is not a schema.
            /// Otherwise both strings are turned into DN objects first, so malformed text throws
            /// from the DN constructor.
            /// </summary>
            public override int Compare(string x, string y)
            {
                if (x == null)
                {
                    throw new ArgumentNullException("x");
                }
                if (y == null)
                {
                    throw new ArgumentNullException("y");
                }

                if ((object)x == (object)y)
                {
                    return 0;
                }

                INtdsSchema schema = Context as INtdsSchema;
                if (schema == null)
                {
                    throw new InvalidOperationException();
                }

                return SchemaAwareDNComparer.GetComparer(schema).Compare(new DN(x), new DN(y));
            }

            /// <summary>
            /// Same order as the string overload: nulls throw, and the same array passed twice
            /// returns 0 without a schema. Otherwise both arrays are decoded with
            /// CheckedUtf8Decoder and compared as DN objects.
            /// </summary>
            public override int Compare(byte[] x, byte[] y)
            {
                if (x == null)
                {
                    throw new ArgumentNullException("x");
                }
                if (y == null)
                {
                    throw new ArgumentNullException("y");
                }

                if (x == y)
                {
                    return 0;
                }

                INtdsSchema schema = Context as INtdsSchema;
                if (schema == null)
                {
                    throw new InvalidOperationException();
                }

                UTF8Encoding encoding = CheckedUtf8Decoder;
                return SchemaAwareDNComparer.GetComparer(schema).Compare(
                    new DN(encoding.GetString(x)),
                    new DN(encoding.GetString(y)));
            }

            /// <summary>
            /// Equals and GetHashCode cast Context directly instead of using as. A Context of
            /// another type therefore throws InvalidCastException, not the
            /// InvalidOperationException that Compare raises.
            /// </summary>
            public override bool Equals(string x, string y)
            {
                return SchemaAwareDNComparer.GetComparer((INtdsSchema)Context).Equals(x, y);
            }

            /// <summary>
            /// Uses the same schema comparer as Equals(string, string), cast the same way.
            /// </summary>
            public override int GetHashCode(string obj)
            {
                return SchemaAwareDNComparer.GetComparer((INtdsSchema)Context).GetHashCode(obj);
            }

            /// <summary>
            /// Returns a fresh, uncached object. Each DN-based subclass overrides this, so the new
            /// object keeps the subclass type instead of becoming a plain DistinguishedNameSyntax.
            /// </summary>
            protected internal override LdapAttributeSyntax Instantiate()
            {
                return new DistinguishedNameSyntax();
            }

            /// <summary>
            /// Object-class bytes shared by reference with the DN syntax instance; the derived DN
            /// syntaxes pass their own arrays instead.
            /// </summary>
            private static byte[] ThisXomObjectClass = new byte[] { 0x2B, 0x0C, 0x02, 0x87, 0x73, 0x1C, 0x00, 0x85, 0x4A };
            /// <summary>
            /// Xom syntax code used by all three DN-based syntaxes through the protected
            /// constructor.
            /// </summary>
            private const int ThisXomSyntax = 127;
        }

        /// <summary>
        /// OID syntax: values are dotted decimal text such as 1.2.840. They are checked by hand,
        /// have no object-class bytes and are compared as plain ordinal text.
        /// </summary>
        [Serializable]
        private class ObjectIdentifierSyntax : NtdsAttributeSyntax
        {
            internal ObjectIdentifierSyntax() : base("2.5.5.2", "Object Identifier (OID)", true, ThisXomSyntax, null, NtdsSyntax.ObjectIdentifier)
            {
            }

            /// <summary>
            /// Walks the text arc by arc. Each arc must be digits, an arc starting with 0 must be
            /// exactly 0, arcs are split by single dots, and the text must end in a digit. Traces:
            /// "0" and "1.2.840" return true; "01" fails at the zero check; "1." and "1..2" fall
            /// out of the outer loop and return false.
            /// </summary>
            public override bool ValidateObject(string value)
            {
                if (String.IsNullOrEmpty(value))
                {
                    return false;
                }

                int i = 0;
                int length = value.Length;
                while (length > 0 && value[i] >= '0' && value[i] <= '9')
                {
                    // A lone remaining digit ends the text and is accepted. This covers
                    // single-digit final arcs such as the 5 in "1.5".
                    if (length == 1)
                    {
                        return true;
                    }
                    // Reading value[i + 1] is in range here, because length is at least 2 at this
                    // point.
                    if (value[i] == '0' && value[i + 1] != '.')
                    {
                        return false;
                    }
                    i++;
                    length--;

                    // Consumes the rest of the arc. Reaching length 0 inside this loop means the
                    // text ended on a digit; this and the single-digit case above are the only two
                    // paths that return true.
                    while (value[i] >= '0' && value[i] <= '9')
                    {
                        i++;
                        length--;
                        if (length == 0)
                        {
                            return true;
                        }
                    }

                    // Any character other than a dot after an arc, such as the a in "1a", rejects
                    // the text.
                    if (value[i] != '.')
                    {
                        return false;
                    }

                    i++;
                    length--;
                }

                // Reached when the text ends right after a dot, or when the next arc doesn't start
                // with a digit.
                return false;
            }

            /// <summary>
            /// Performs the same walk over the raw bytes, comparing each byte with the ASCII codes
            /// of the digit and dot characters. Null and empty arrays are rejected first.
            /// </summary>
            public override bool ValidateObject(byte[] value)
            {
                if (value == null || value.Length == 0)
                {
                    return false;
                }

                int i = 0;
                int length = value.Length;
                while (length > 0 && value[i] >= '0' && value[i] <= '9')
                {
                    if (length == 1)
                    {
                        return true;
                    }
                    if (value[i] == '0' && value[i + 1] != '.')
                    {
                        return false;
                    }
                    i++;
                    length--;

                    while (value[i] >= '0' && value[i] <= '9')
                    {
                        i++;
                        length--;
                        if (length == 0)
                        {
                            return true;
                        }
                    }

                    if (value[i] != '.')
                    {
                        return false;
                    }

                    i++;
                    length--;
                }

                return false;
            }

            /// <summary>
            /// Ordinal order compares arcs as text, not numbers: "1.10" sorts before "1.9" because
            /// '1' is below '9' at the third character.
            /// </summary>
            public override int Compare(string x, string y)
            {
                if (x == null)
                {
                    throw new ArgumentNullException("x");
                }
                if (y == null)
                {
                    throw new ArgumentNullException("y");
                }

                return StringComparer.Ordinal.Compare(x, y);
            }

            /// <summary>
            /// Bytes are ordered by ByteArrayComparer.NullRejecting, without decoding.
            /// </summary>
            public override int Compare(byte[] x, byte[] y)
            {
                return ByteArrayComparer.NullRejecting.Compare(x, y);
            }

            private const int ThisXomSyntax = 6;
        }

        /// <summary>
        /// Case-exact strings: any non-null value, including the empty string, is valid in either
        /// form.
        /// </summary>
        [Serializable]
        private class CaseSensitiveStringSyntax : NtdsAttributeSyntax
        {
            internal CaseSensitiveStringSyntax() : base("2.5.5.3", "Case Sensitive String", true, ThisXomSyntax, null, NtdsSyntax.CaseExactString)
            {
            }

            public override bool ValidateObject(string value)
            {
                return value != null;
            }

            public override bool ValidateObject(byte[] value)
            {
                return value != null;
            }

            /// <summary>
            /// Ordinal comparison, so letter case and each UTF-16 code unit count; "a" and "A" are
            /// not equal.
            /// </summary>
            public override int Compare(string x, string y)
            {
                if (x == null)
                {
                    throw new ArgumentNullException("x");
                }
                if (y == null)
                {
                    throw new ArgumentNullException("y");
                }

                return StringComparer.Ordinal.Compare(x, y);
            }

            /// <summary>
            /// Nulls throw, and the same array passed twice returns 0 without decoding. Decoding
            /// uses Encoding.UTF8, which replaces invalid sequences with U+FFFD instead of
            /// throwing, so bad bytes don't make this comparison fail.
            /// </summary>
            public override int Compare(byte[] x, byte[] y)
            {
                if (x == null)
                {
                    throw new ArgumentNullException("x");
                }
                if (y == null)
                {
                    throw new ArgumentNullException("y");
                }

                if (x == y)
                {
                    return 0;
                }

                string xString = System.Text.Encoding.UTF8.GetString(x);
                string yString = System.Text.Encoding.UTF8.GetString(y);

                return StringComparer.Ordinal.Compare(xString, yString);
            }

            private const int ThisXomSyntax = 27;
        }

        /// <summary>
        /// Case-insensitive strings: validation accepts any non-null value. Compare, Equals and
        /// GetHashCode all use OrdinalIgnoreCase, so "ABC" and "abc" compare as 0, are equal and
        /// hash alike.
        /// </summary>
        [Serializable]
        private class CaseIgnoredStringSyntax : NtdsAttributeSyntax
        {
            internal CaseIgnoredStringSyntax() : base("2.5.5.4", "Case Ignored String", true, ThisXomSyntax, null, NtdsSyntax.CaseIgnoreString)
            {
            }

            public override bool ValidateObject(string value)
            {
                return value != null;
            }

            public override bool ValidateObject(byte[] value)
            {
                return value != null;
            }

            public override int Compare(string x, string y)
            {
                if (x == null)
                {
                    throw new ArgumentNullException("x");
                }
                if (y == null)
                {
                    throw new ArgumentNullException("y");
                }

                return StringComparer.OrdinalIgnoreCase.Compare(x, y);
            }

            public override int Compare(byte[] x, byte[] y)
            {
                if (x == null)
                {
                    throw new ArgumentNullException("x");
                }
                if (y == null)
                {
                    throw new ArgumentNullException("y");
                }

                if (x == y)
                {
                    return 0;
                }

                // Decoded with Encoding.UTF8, so invalid byte sequences turn into replacement
                // characters rather than raising an error.
                string xString = System.Text.Encoding.UTF8.GetString(x);
                string yString = System.Text.Encoding.UTF8.GetString(y);

                return StringComparer.OrdinalIgnoreCase.Compare(xString, yString);
            }

            /// <summary>
            /// Matching Equals and GetHashCode to the same comparer keeps values that compare equal
            /// in one hash bucket.
            /// </summary>
            public override bool Equals(string x, string y)
            {
                return StringComparer.OrdinalIgnoreCase.Equals(x, y);
            }

            public override int GetHashCode(string obj)
            {
                return StringComparer.OrdinalIgnoreCase.GetHashCode(obj);
            }

            private const int ThisXomSyntax = 20;
        }

        /// <summary>
        /// Printable strings: non-empty, with every character accepted by the base's
        /// IsLdapPrintable.
        /// </summary>
        [Serializable]
        private class PrintableStringSyntax : NtdsAttributeSyntax
        {
            internal PrintableStringSyntax() : base("2.5.5.5", "Printable String", true, ThisXomSyntax, null, NtdsSyntax.PrintableString)
            {
            }

            public override bool ValidateObject(string value)
            {
                if (String.IsNullOrEmpty(value))
                {
                    return false;
                }

                for (int i = 0; i < value.Length; i++)
                {
                    if (!IsLdapPrintable(value[i]))
                    {
                        return false;
                    }
                }

                return true;
            }

            public override bool ValidateObject(byte[] value)
            {
                if (value == null || value.Length == 0)
                {
                    return false;
                }

                // Each byte is tested on its own, without UTF-8 decoding, so a multi-byte sequence
                // is judged byte by byte.
                for (int i = 0; i < value.Length; i++)
                {
                    if (!IsLdapPrintable(value[i]))
                    {
                        return false;
                    }
                }

                return true;
            }

            /// <summary>
            /// Ordinal, case-sensitive ordering of the text; the character set is not re-checked
            /// here.
            /// </summary>
            public override int Compare(string x, string y)
            {
                if (x == null)
                {
                    throw new ArgumentNullException("x");
                }
                if (y == null)
                {
                    throw new ArgumentNullException("y");
                }

                return StringComparer.Ordinal.Compare(x, y);
            }

            /// <summary>
            /// Bytes are ordered by ByteArrayComparer.NullRejecting without decoding.
            /// </summary>
            public override int Compare(byte[] x, byte[] y)
            {
                return ByteArrayComparer.NullRejecting.Compare(x, y);
            }

            private const int ThisXomSyntax = 19;
        }

        /// <summary>
        /// IA5 strings share the OID of PrintableStringSyntax and differ by xom syntax and tag.
        /// Valid values are non-empty, with every character below 128.
        /// </summary>
        [Serializable]
        private class IA5StringSyntax : NtdsAttributeSyntax
        {
            internal IA5StringSyntax() : base("2.5.5.5", "IA5String", true, ThisXomSyntax, null, NtdsSyntax.IA5String)
            {
            }

            public override bool ValidateObject(string value)
            {
                if (String.IsNullOrEmpty(value))
                {
                    return false;
                }

                for (int i = 0; i < value.Length; i++)
                {
                    // A char is 16 bits, so this also rejects every character outside the first
                    // 128 code points, not just those up to 255.
                    if (value[i] >= 128)
                    {
                        return false;
                    }
                }

                return true;
            }

            public override bool ValidateObject(byte[] value)
            {
                if (value == null || value.Length == 0)
                {
                    return false;
                }

                for (int i = 0; i < value.Length; i++)
                {
                    // A byte is unsigned, 0 to 255, so this rejects any byte with its high bit
                    // set.
                    if (value[i] >= 128)
                    {
                        return false;
                    }
                }

                return true;
            }

            /// <summary>
            /// Checks run in argument order, so with x empty and y null the FormatException for x
            /// is thrown, not the ArgumentNullException for y. Non-empty values are ordered
            /// ordinally, and the character range isn't re-checked.
            /// </summary>
            public override int Compare(string x, string y)
            {
                if (x == null)
                {
                    throw new ArgumentNullException("x");
                }
                if (x.Length == 0)
                {
                    throw new FormatException();
                }
                if (y == null)
                {
                    throw new ArgumentNullException("y");
                }
                if (y.Length == 0)
                {
                    throw new FormatException();
                }

                return StringComparer.Ordinal.Compare(x, y);
            }

            /// <summary>
            /// Applies the same guard order to arrays, then byte-wise ordering by
            /// ByteArrayComparer.NullRejecting.
            /// </summary>
            public override int Compare(byte[] x, byte[] y)
            {
                if (x == null)
                {
                    throw new ArgumentNullException("x");
                }
                if (x.Length == 0)
                {
                    throw new FormatException();
                }
                if (y == null)
                {
                    throw new ArgumentNullException("y");
                }
                if (y.Length == 0)
                {
                    throw new FormatException();
                }

                return ByteArrayComparer.NullRejecting.Compare(x, y);
            }

            private const int ThisXomSyntax = 22;
        }

        /// <summary>
        /// Numeric strings: non-empty, with every character accepted by the base's IsAsciiDigit.
        /// </summary>
        [Serializable]
        private class NumericStringSyntax : NtdsAttributeSyntax
        {
            internal NumericStringSyntax() : base("2.5.5.6", "Numeric String", true, ThisXomSyntax, null, NtdsSyntax.NumericString)
            {
            }

            public override bool ValidateObject(string value)
            {
                if (String.IsNullOrEmpty(value))
                {
                    return false;
                }

                for (int i = 0; i < value.Length; i++)
                {
                    if (!IsAsciiDigit(value[i]))
                    {
                        return false;
                    }
                }

                return true;
            }

            public override bool ValidateObject(byte[] value)
            {
                if (value == null || value.Length == 0)
                {
                    return false;
                }

                // Each byte goes to IsAsciiDigit directly, so the byte form is checked without
                // decoding.
                for (int i = 0; i < value.Length; i++)
                {
                    if (!IsAsciiDigit(value[i]))
                    {
                        return false;
                    }
                }

                return true;
            }

            /// <summary>
            /// Values are compared as text, not as numbers: "10" sorts before "9", and "007" and
            /// "7" compare as different.
            /// </summary>
            public override int Compare(string x, string y)
            {
                if (x == null)
                {
                    throw new ArgumentNullException("x");
                }
                if (x.Length == 0)
                {
                    throw new FormatException();
                }
                if (y == null)
                {
                    throw new ArgumentNullException("y");
                }
                if (y.Length == 0)
                {
                    throw new FormatException();
                }

                return StringComparer.Ordinal.Compare(x, y);
            }

            /// <summary>
            /// Uses the same null and empty guards as the string overload, in the same order, then
            /// raw byte ordering.
            /// </summary>
            public override int Compare(byte[] x, byte[] y)
            {
                if (x == null)
                {
                    throw new ArgumentNullException("x");
                }
                if (x.Length == 0)
                {
                    throw new FormatException();
                }
                if (y == null)
                {
                    throw new ArgumentNullException("y");
                }
                if (y.Length == 0)
                {
                    throw new FormatException();
                }

                return ByteArrayComparer.NullRejecting.Compare(x, y);
            }

            private const int ThisXomSyntax = 18;
        }

        /// <summary>
        /// Values are DNWithBinary text. The inherited NormalizeObject returns them unchanged
        /// because the tag is not DistinguishedName.
        /// </summary>
        [Serializable]
        private class DistinguishedNameWithBinarySyntax : DistinguishedNameSyntax
        {
            internal DistinguishedNameWithBinarySyntax() : base("2.5.5.7", "Distinguished Name with Binary", ThisXomObjectClass, NtdsSyntax.DistinguishedNameWithBinary)
            {
            }

            /// <summary>
            /// Empty input is invalid here, unlike in the base DN syntax. The DNWithBinary parse
            /// splits off the DN part, which DN.IsValid then checks; parse failures of the three
            /// caught types yield false.
            /// </summary>
            public override bool ValidateObject(string value)
            {
                if (String.IsNullOrEmpty(value))
                {
                    return false;
                }

                try
                {
                    DNWithBinary dnWithBinary = new DNWithBinary(value);
                    return DN.IsValid(dnWithBinary.DN);
                }
                catch (ArgumentException)
                {
                    return false;
                }
                catch (InvalidDNException)
                {
                    return false;
                }
                catch (FormatException)
                {
                    return false;
                }
            }

            /// <summary>
            /// The byte form decodes with CheckedUtf8Decoder and then relies on the DN constructor
            /// throwing, instead of calling DN.IsValid as the string overload does.
            /// </summary>
            public override bool ValidateObject(byte[] value)
            {
                if (value == null)
                {
                    return false;
                }

                if (value.Length == 0)
                {
                    return false;
                }

                try
                {
                    DNWithBinary dnWithBinary = new DNWithBinary(CheckedUtf8Decoder.GetString(value));
                    new DN(dnWithBinary.DN);
                }
                catch (ArgumentException)
                {
                    return false;
                }
                catch (InvalidDNException)
                {
                    return false;
                }
                catch (FormatException)
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Dispatches like the base DN overload, but parses strings and decoded bytes as
            /// DNWithBinary and takes DNWithBinary values directly. The shared static Compare then
            /// orders them.
            /// </summary>
            public override int Compare(object x, object y)
            {
                int result;
                Type type;
                if (Compare(x, y, out type, out result))
                {
                    return result;
                }

                INtdsSchema schema = Context as INtdsSchema;
                if (schema == null)
                {
                    throw new InvalidOperationException();
                }

                if (type == typeof(string))
                {
                    return Compare(new DNWithBinary((string)x), new DNWithBinary((string)y), schema);
                }
                else if (type == typeof(DNWithBinary))
                {
                    return Compare((DNWithBinary)x, (DNWithBinary)y, schema);
                }
                else if (type == typeof(byte[]))
                {
                    UTF8Encoding encoding = CheckedUtf8Decoder;
                    // Both arrays are decoded with the same CheckedUtf8Decoder before parsing, so
                    // a decoding error surfaces from here.
                    return Compare(
                        new DNWithBinary(encoding.GetString((byte[])x)),
                        new DNWithBinary(encoding.GetString((byte[])y)),
                        schema);
                }
                else
                {
                    throw GetWrongTypeForCompareException(type);
                }
            }

            /// <summary>
            /// Nulls throw, and the same instance passed twice returns 0 before the schema is
            /// required. Otherwise both strings are parsed as DNWithBinary.
            /// </summary>
            public override int Compare(string x, string y)
            {
                if (x == null)
                {
                    throw new ArgumentNullException("x");
                }
                if (y == null)
                {
                    throw new ArgumentNullException("y");
                }

                if ((object)x == (object)y)
                {
                    return 0;
                }

                INtdsSchema schema = Context as INtdsSchema;
                if (schema == null)
                {
                    throw new InvalidOperationException();
                }

                return Compare(new DNWithBinary(x), new DNWithBinary(y), schema);
            }

            /// <summary>
            /// Byte arrays follow the same steps, with both decoded by CheckedUtf8Decoder before
            /// parsing.
            /// </summary>
            public override int Compare(byte[] x, byte[] y)
            {
                if (x == null)
                {
                    throw new ArgumentNullException("x");
                }
                if (y == null)
                {
                    throw new ArgumentNullException("y");
                }

                if (x == y)
                {
                    return 0;
                }

                INtdsSchema schema = Context as INtdsSchema;
                if (schema == null)
                {
                    throw new InvalidOperationException();
                }

                UTF8Encoding encoding = CheckedUtf8Decoder;
                return Compare(new DNWithBinary(encoding.GetString(x)), new DNWithBinary(encoding.GetString(y)), schema);
            }

            /// <summary>
            /// Public typed entry point with the same guards as the string overload: nulls throw,
            /// the same object twice gives 0, and a non-schema Context throws.
            /// </summary>
            public virtual int Compare(DNWithBinary x, DNWithBinary y)
            {
                if (x == null)
                {
                    throw new ArgumentNullException("x");
                }
                if (y == null)
                {
                    throw new ArgumentNullException("y");
                }

                if ((object)x == (object)y)
                {
                    return 0;
                }

                INtdsSchema schema = Context as INtdsSchema;
                if (schema == null)
                {
                    throw new InvalidOperationException();
                }

                return Compare(x, y, schema);
            }

            /// <summary>
            /// Equal only when the binary parts match through ByteArrayComparer.Default and the DN
            /// parts match under the schema comparer. The binary parts are checked first, so the DN
            /// comparison is skipped when they differ.
            /// </summary>
            public override bool Equals(string x, string y)
            {
                DNWithBinary dnWithBinaryX = new DNWithBinary(x);
                DNWithBinary dnWithBinaryY = new DNWithBinary(y);

                if (!ByteArrayComparer.Default.Equals(dnWithBinaryX.Data, dnWithBinaryY.Data))
                {
                    return false;
                }

                return SchemaAwareDNComparer.GetComparer((INtdsSchema)Context).Equals(dnWithBinaryX.DN, dnWithBinaryY.DN);
            }

            /// <summary>
            /// The hash combines a fixed seed with hashes of the same two parts that Equals checks,
            /// each taken with the comparer Equals uses for that part.
            /// </summary>
            public override int GetHashCode(string obj)
            {
                DNWithBinary dnWithBinary = new DNWithBinary(obj);

                // unchecked is needed because 0xC2E12117 is above Int32.MaxValue and the constant
                // cast would not compile otherwise.
                return unchecked((int)0xC2E12117 ^
                    ByteArrayComparer.Default.GetHashCode(dnWithBinary.Data) ^
                    SchemaAwareDNComparer.GetComparer((INtdsSchema)Context).GetHashCode(dnWithBinary.DN));
            }

            protected internal override LdapAttributeSyntax Instantiate()
            {
                return new DistinguishedNameWithBinarySyntax();
            }

            /// <summary>
            /// Orders first by the binary part and compares the DN parts only when the binary parts
            /// tie. Two values whose binary parts differ are ordered by those bytes alone, whatever
            /// their DNs.
            /// </summary>
            private static int Compare(DNWithBinary x, DNWithBinary y, INtdsSchema schema)
            {
                int result = ByteArrayComparer.NullRejecting.Compare(x.Data, y.Data);
                if (result == 0)
                {
                    // The DN parts are turned into DN objects here, so a malformed DN part only
                    // throws when the binary parts are equal.
                    result = SchemaAwareDNComparer.GetComparer(schema).Compare(new DN(x.DN), new DN(y.DN));
                }
                return result;
            }

            private static byte[] ThisXomObjectClass = new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x14, 0x01, 0x01, 0x01, 0x0B };
        }

        /// <summary>
        /// OR names are handled as octet strings with their own xom syntax and object-class bytes.
        /// Validation, ordering and equality all come from OctetStringSyntax.
        /// </summary>
        [Serializable]
        private class ORNameSyntax : OctetStringSyntax
        {
            internal ORNameSyntax() : base("2.5.5.7", "OR Name", ThisXomSyntax, ThisXomObjectClass, NtdsSyntax.ORName)
            {
            }

            private static byte[] ThisXomObjectClass = new byte[] { 0x56, 0x06, 0x01, 0x02, 0x05, 0x0B, 0x1D };
            private const int ThisXomSyntax = 127;
        }

        /// <summary>
        /// Booleans as the text TRUE or FALSE, in any letter case.
        /// </summary>
        [Serializable]
        private class BooleanSyntax : NtdsAttributeSyntax
        {
            internal BooleanSyntax() : base("2.5.5.8", "Boolean", true, ThisXomSyntax, null, NtdsSyntax.Boolean)
            {
            }

            public override bool ValidateObject(string value)
            {
                if (String.IsNullOrEmpty(value))
                {
                    return false;
                }

                // The length picks the one word to test: 5 characters must spell false and 4 must
                // spell true, ignoring case. "TRUE" and "False" pass, while "yes" and "1" fail.
                if (value.Length == 5)
                {
                    return value.Equals(Boolean.FalseString, StringComparison.OrdinalIgnoreCase);
                }
                else
                {
                    return value.Length == 4 &&
                        value.Equals(Boolean.TrueString, StringComparison.OrdinalIgnoreCase);
                }
            }

            public override bool ValidateObject(byte[] value)
            {
                if (value == null || value.Length == 0)
                {
                    return false;
                }

                if (value.Length == 5)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        // OR with 0x20 sets the ASCII lower-case bit, so 'T' (0x54) becomes 't'
                        // (0x74) and is matched against the lower-case TrueBytes or FalseBytes.
                        // Only the upper- and lower-case form of each letter map onto the stored
                        // byte.
                        if ((byte)(value[i] | 0x20) != FalseBytes[i])
                        {
                            return false;
                        }
                    }
                    return true;
                }
                else
                {
                    if (value.Length == 4)
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            if ((byte)(value[i] | 0x20) != TrueBytes[i])
                            {
                                return false;
                            }
                        }
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            public override int Compare(string x, string y)
            {
                if (x == null)
                {
                    throw new ArgumentNullException("x");
                }
                if (y == null)
                {
                    throw new ArgumentNullException("y");
                }

                // Boolean.Parse matches True and False case-insensitively and throws
                // FormatException for other text. CompareTo orders false before true, so
                // Compare("FALSE", "true") is negative.
                bool bXBool = Boolean.Parse(x);
                bool bYBool = Boolean.Parse(y);

                return bXBool.CompareTo(bYBool);
            }

            public override int Compare(byte[] x, byte[] y)
            {
                if (x == null)
                {
                    throw new ArgumentNullException("x");
                }
                if (y == null)
                {
                    throw new ArgumentNullException("y");
                }

                // The private Parse applies the byte rules of ValidateObject(byte[]), so any other
                // content throws FormatException.
                bool bX = Parse(x);
                bool bY = Parse(y);

                return bX.CompareTo(bY);
            }

            /// <summary>
            /// Mirrors ValidateObject(byte[]) but returns the parsed value, throwing
            /// FormatException where validation would return false.
            /// </summary>
            private static bool Parse(byte[] value)
            {
                if (value.Length == 5)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        if ((byte)(value[i] | 0x20) != FalseBytes[i])
                        {
                            throw new FormatException();
                        }
                    }
                    return false;
                }
                else
                {
                    if (value.Length == 4)
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            if ((byte)(value[i] | 0x20) != TrueBytes[i])
                            {
                                throw new FormatException();
                            }
                        }
                        return true;
                    }
                    else
                    {
                        throw new FormatException();
                    }
                }
            }

            /// <summary>
            /// Case-insensitive equality matches how validation accepts either case, so "TRUE" and
            /// "true" are equal and, through GetHashCode, hash alike.
            /// </summary>
            public override bool Equals(string x, string y)
            {
                return StringComparer.OrdinalIgnoreCase.Equals(x, y);
            }

            public override int GetHashCode(string obj)
            {
                return StringComparer.OrdinalIgnoreCase.GetHashCode(obj);
            }

            private const int ThisXomSyntax = 1;

            /// <summary>
            /// Lower-cased so that the byte checks, which force the lower-case bit on the input,
            /// can compare against them.
            /// </summary>
            private static byte[] TrueBytes = System.Text.Encoding.UTF8.GetBytes(Boolean.TrueString.ToLowerInvariant());
            private static byte[] FalseBytes = System.Text.Encoding.UTF8.GetBytes(Boolean.FalseString.ToLowerInvariant());
        }

        /// <summary>
        /// 32-bit integer syntax; EnumerationSyntax reuses all of its behavior through the
        /// protected constructor.
        /// </summary>
        [Serializable]
        private class IntegerSyntax : NtdsAttributeSyntax
        {
            internal IntegerSyntax() : this("2.5.5.9", "Integer", ThisXomSyntax, NtdsSyntax.Integer)
            {
            }

            /// <summary>
            /// Lets EnumerationSyntax keep every rule here while passing its own OID, description,
            /// xom syntax and tag, always human-readable and with no object-class bytes.
            /// </summary>
            protected IntegerSyntax(string oid, string description, int xomSyntax, NtdsSyntax ntdsSyntax)
                : base(oid, description, true, xomSyntax, null, ntdsSyntax)
            {
            }

            public override bool ValidateObject(string value)
            {
                if (String.IsNullOrEmpty(value))
                {
                    return false;
                }

                // 11 characters is the length of the longest Int32 text, "-2147483648", so longer
                // input is rejected before parsing. A 10-digit value such as "2147483648" passes
                // this check and is rejected by TryParse on overflow.
                if (value.Length > 11)
                {
                    return false;
                }

                // additional restriction from AD: no leading zeros

                if (value[0] == '-')
                {
                    // should be at least 1 character after '-'
                    // and no leading zeros
                    if (value.Length == 1)
                    {
                        return false;
                    }
                    // This rejects "-0" as well as "-05".
                    if (value[1] == '0')
                    {
                        return false;
                    }
                }
                else
                {
                    // A lone "0" is allowed; "007" is rejected.
                    if (value[0] == '0' && value.Length > 1)
                    {
                        return false;
                    }
                }

                int i;
                // AllowLeadingSign alone permits only a leading + or -, so whitespace or thousands
                // separators make TryParse fail.
                return Int32.TryParse(value, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out i);
            }

            public override bool ValidateObject(byte[] value)
            {
                // The byte length is checked before decoding with Encoding.UTF8; the string rules
                // then apply to the decoded text.
                if (value == null || value.Length == 0 || value.Length > 11)
                {
                    return false;
                }

                return ValidateObject(Encoding.UTF8.GetString(value));
            }

            /// <summary>
            /// Both values are parsed with Int32.Parse's default style and compared as numbers, so
            /// "10" is greater than "9". Overflow is rethrown as FormatException, so callers see
            /// the same exception type that Parse raises for non-numeric text.
            /// </summary>
            public override int Compare(string x, string y)
            {
                if (x == null)
                {
                    throw new ArgumentNullException("x");
                }
                if (y == null)
                {
                    throw new ArgumentNullException("y");
                }

                try
                {
                    int xInt = Int32.Parse(x, CultureInfo.InvariantCulture);
                    int yInt = Int32.Parse(y, CultureInfo.InvariantCulture);
                    return xInt.CompareTo(yInt);
                }
                catch (OverflowException e)
                {
                    throw new FormatException(e.ToString(), e);
                }
            }

            /// <summary>
            /// Decodes both arrays with Encoding.UTF8 and then follows the string overload's parse,
            /// order and overflow handling.
            /// </summary>
            public override int Compare(byte[] x, byte[] y)
            {
                if (x == null)
                {
                    throw new ArgumentNullException("x");
                }
                if (y == null)
                {
                    throw new ArgumentNullException("y");
                }

                try
                {
                    int xInt = Int32.Parse(Encoding.UTF8.GetString(x), CultureInfo.InvariantCulture);
                    int yInt = Int32.Parse(Encoding.UTF8.GetString(y), CultureInfo.InvariantCulture);
                    return xInt.CompareTo(yInt);
                }
                catch (OverflowException e)
                {
                    throw new FormatException(e.ToString(), e);
                }
            }

            private const int ThisXomSyntax = 2;
        }

        /// <summary>
        /// Enumeration shares the OID and every rule of IntegerSyntax, differing only in
        /// description, xom syntax and tag.
        /// </summary>
        [Serializable]
        private class EnumerationSyntax : IntegerSyntax
        {
            internal EnumerationSyntax() : base("2.5.5.9", "Enumeration", ThisXomSyntax, NtdsSyntax.Enumeration)
            {
            }

            private const int ThisXomSyntax = 10;
        }

        /// <summary>
        /// Octet strings are not human-readable. Their string form is hex text with two digits per
        /// byte, and the byte form is any non-null array.
        /// </summary>
        [Serializable]
        private class OctetStringSyntax : NtdsAttributeSyntax
        {
            internal OctetStringSyntax() : base("2.5.5.10", "Octet String", false, ThisXomSyntax, null, NtdsSyntax.OctetString)
            {
            }

            /// <summary>
            /// Lets the binary-valued syntaxes derived from this one set their own OID,
            /// description, xom syntax and object-class bytes while staying not human-readable.
            /// </summary>
            protected OctetStringSyntax(string oid, string description, int xomSyntax, byte[] xomObjectClass, NtdsSyntax ntdsSyntax)
                : base(oid, description, false, xomSyntax, xomObjectClass, ntdsSyntax)
            {
            }

            public override bool ValidateObject(string value)
            {
                if (value == null)
                {
                    return false;
                }

                // An odd length can't form whole bytes, so it fails. The empty string has length 0
                // and is valid.
                if (value.Length % 2 != 0)
                {
                    return false;
                }

                for (int i = 0; i < value.Length; i++)
                {
                    if (!IsHexDigit(value[i]))
                    {
                        return false;
                    }
                }

                return true;
            }

            public override bool ValidateObject(byte[] value)
            {
                return value != null;
            }

            /// <summary>
            /// Ordinal comparison of the hex text, so letter case affects the order.
            /// </summary>
            public override int Compare(string x, string y)
            {
                if (x == null)
                {
                    throw new ArgumentNullException("x");
                }
                if (y == null)
                {
                    throw new ArgumentNullException("y");
                }

                return StringComparer.Ordinal.Compare(x, y);
            }

            /// <summary>
            /// Bytes are ordered by ByteArrayComparer.NullRejecting after explicit null checks.
            /// </summary>
            public override int Compare(byte[] x, byte[] y)
            {
                if (x == null)
                {
                    throw new ArgumentNullException("x");
                }
                if (y == null)
                {
                    throw new ArgumentNullException("y");
                }

                return ByteArrayComparer.NullRejecting.Compare(x, y);
            }

            /// <summary>
            /// Equality and hashing ignore case, so "0A" and "0a" count as the same value.
            /// </summary>
            public override bool Equals(string x, string y)
            {
                return StringComparer.OrdinalIgnoreCase.Equals(x, y);
            }

            public override int GetHashCode(string obj)
            {
                return StringComparer.OrdinalIgnoreCase.GetHashCode(obj);
            }

            private const int ThisXomSyntax = 4;
        }

        /// <summary>
        /// Replica links reuse octet-string rules, with their own xom syntax and object-class
        /// bytes.
        /// </summary>
        [Serializable]
        private class ReplicaLinkSyntax : OctetStringSyntax
        {
            internal ReplicaLinkSyntax() : base("2.5.5.10", "Replica Link", ThisXomSyntax, ThisXomObjectClass, NtdsSyntax.ReplicaLink)
            {
            }

            public override bool Equals(string x, string y)
            {
                return StringComparer.OrdinalIgnoreCase.Equals(x, y);
            }

            public override int GetHashCode(string obj)
            {
                return StringComparer.OrdinalIgnoreCase.GetHashCode(obj);
            }

            private static byte[] ThisXomObjectClass = new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x14, 0x01, 0x01, 0x01, 0x06 };
            private const int ThisXomSyntax = 127;
        }

        /// <summary>
        /// UTC time values: parsed with Transform.ParseUtcTime and brought to a normal form with a
        /// two-digit year.
        /// </summary>
        [Serializable]
        private class UtcTimeSyntax : NtdsAttributeSyntax
        {
            internal UtcTimeSyntax() : base("2.5.5.11", "Universal Coordinated Time (UTC)", true, ThisXomSyntax, null, NtdsSyntax.UniversalCoordinatedTime)
            {
            }

            /// <summary>
            /// The normal form is year, month, day, hours, minutes and seconds, two digits each,
            /// followed by a literal Z: 13 characters in all. The doubled backslash escapes Z so
            /// the format writes it as-is, and the century is not kept.
            /// </summary>
            public override string NormalizeObject(string value)
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                DateTime dateTime = Transform.ParseUtcTime(value);

                return dateTime.ToString("yyMMddHHmmss\\Z", CultureInfo.InvariantCulture);
            }

            public override byte[] NormalizeObject(byte[] value)
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // The bytes are decoded with Encoding.UTF8, and the normal form is encoded back
                // the same way.
                DateTime dateTime = Transform.ParseUtcTime(Encoding.UTF8.GetString(value));

                return Encoding.UTF8.GetBytes(dateTime.ToString("yyMMddHHmmss\\Z", CultureInfo.InvariantCulture));
            }

            /// <summary>
            /// Null handling is left to Transform.TryParseUtcTime here, while the byte overload
            /// returns false for null itself.
            /// </summary>
            public override bool ValidateObject(string value)
            {
                DateTime dateTime;
                return Transform.TryParseUtcTime(value, out dateTime);
            }

            public override bool ValidateObject(byte[] value)
            {
                if (value == null)
                {
                    return false;
                }

                DateTime dateTime;
                return Transform.TryParseUtcTime(Encoding.UTF8.GetString(value), out dateTime);
            }

            /// <summary>
            /// Values are ordered by the parsed DateTime, so two texts for the same instant compare
            /// as 0 even when spelled differently.
            /// </summary>
            public override int Compare(string x, string y)
            {
                if (x == null)
                {
                    throw new ArgumentNullException("x");
                }
                if (y == null)
                {
                    throw new ArgumentNullException("y");
                }

                DateTime time1 = Transform.ParseUtcTime(x);
                DateTime time2 = Transform.ParseUtcTime(y);

                return DateTime.Compare(time1, time2);
            }

            public override int Compare(byte[] x, byte[] y)
            {
                if (x == null)
                {
                    throw new ArgumentNullException("x");
                }
                if (y == null)
                {
                    throw new ArgumentNullException("y");
                }

                DateTime time1 = Transform.ParseUtcTime(Encoding.UTF8.GetString(x));
                DateTime time2 = Transform.ParseUtcTime(Encoding.UTF8.GetString(y));

                return DateTime.Compare(time1, time2);
            }

            /// <summary>
            /// Equality compares the normal forms, so it throws for null or unparsable input
            /// instead of returning false. GetHashCode hashes the same normal form, so equal values
            /// hash alike.
            /// </summary>
            public override bool Equals(string x, string y)
            {
                x = NormalizeObject(x);
                y = NormalizeObject(y);
                return StringComparer.InvariantCulture.Equals(x, y);
            }

            public override int GetHashCode(string obj)
            {
                obj = NormalizeObject(obj);
                return StringComparer.InvariantCulture.GetHashCode(obj);
            }

            private const int ThisXomSyntax = 23;
        }

        /// <summary>
        /// Generalized time follows the same pattern as UtcTimeSyntax, but is parsed with
        /// Transform.ParseGeneralizedTime and normalized with a four-digit year, 15 characters
        /// long.
        /// </summary>
        [Serializable]
        private class GeneralizedTimeSyntax : NtdsAttributeSyntax
        {
            internal GeneralizedTimeSyntax() : base("2.5.5.11", "Generalized Time", true, ThisXomSyntax, null, NtdsSyntax.GeneralizedTime)
            {
            }

            public override string NormalizeObject(string value)
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                DateTime dateTime = Transform.ParseGeneralizedTime(value);

                // yyyy keeps the century, unlike the UTC time syntax's normal form.
                return dateTime.ToString("yyyyMMddHHmmss\\Z", CultureInfo.InvariantCulture);
            }

            public override byte[] NormalizeObject(byte[] value)
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                DateTime dateTime = Transform.ParseGeneralizedTime(Encoding.UTF8.GetString(value));

                return Encoding.UTF8.GetBytes(dateTime.ToString("yyyyMMddHHmmss\\Z", CultureInfo.InvariantCulture));
            }

            public override bool ValidateObject(string value)
            {
                DateTime dateTime;
                return Transform.TryParseGeneralizedTime(value, out dateTime);
            }

            public override bool ValidateObject(byte[] value)
            {
                if (value == null)
                {
                    return false;
                }

                DateTime dateTime;
                return Transform.TryParseGeneralizedTime(Encoding.UTF8.GetString(value), out dateTime);
            }

            public override int Compare(string x, string y)
            {
                if (x == null)
                {
                    throw new ArgumentNullException("x");
                }
                if (y == null)
                {
                    throw new ArgumentNullException("y");
                }

                DateTime time1 = Transform.ParseGeneralizedTime(x);
                DateTime time2 = Transform.ParseGeneralizedTime(y);

                return DateTime.Compare(time1, time2);
            }

            public override int Compare(byte[] x, byte[] y)
            {
                if (x == null)
                {
                    throw new ArgumentNullException("x");
                }
                if (y == null)
                {
                    throw new ArgumentNullException("y");
                }

                DateTime time1 = Transform.ParseGeneralizedTime(Encoding.UTF8.GetString(x));
                DateTime time2 = Transform.ParseGeneralizedTime(Encoding.UTF8.GetString(y));

                return DateTime.Compare(time1, time2);
            }

            /// <summary>
            /// Like UtcTimeSyntax, equality and hashing rest on the normal form and throw on input
            /// that won't parse.
            /// </summary>
            public override bool Equals(string x, string y)
            {
                x = NormalizeObject(x);
                y = NormalizeObject(y);
                return StringComparer.InvariantCulture.Equals(x, y);
            }

            public override int GetHashCode(string obj)
            {
                obj = NormalizeObject(obj);
                return StringComparer.InvariantCulture.GetHashCode(obj);
            }

            private const int ThisXomSyntax = 24;
        }

        /// <summary>
        /// Directory strings: non-empty text. Byte values must be well-formed UTF-8, and ordering
        /// and equality ignore case.
        /// </summary>
        [Serializable]
        private class DirectoryStringSyntax : NtdsAttributeSyntax
        {
            internal DirectoryStringSyntax() : base("2.5.5.12", "Directory String", true, ThisXomSyntax, null, NtdsSyntax.DirectoryString)
            {
            }

            public override bool ValidateObject(string value)
            {
                return !String.IsNullOrEmpty(value);
            }

            public override bool ValidateObject(byte[] value)
            {
                if (value == null || value.Length == 0)
                {
                    return false;
                }

                // attempt to decode UTF-8 - exception here means there are invalid bytes
                UTF8Encoding dirStringEncoding = new UTF8Encoding(false, true);
                try
                {
                    // GetCharCount runs the decoder over every byte without keeping a string. The
                    // throwing decoder raises DecoderFallbackException, an ArgumentException,
                    // which the catch below turns into false.
                    dirStringEncoding.GetCharCount(value);
                }
                catch (ArgumentException)
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Null throws ArgumentNullException and empty throws FormatException, with x checked
            /// fully before y. The rest is OrdinalIgnoreCase.
            /// </summary>
            public override int Compare(string x, string y)
            {
                if (x == null)
                {
                    throw new ArgumentNullException("x");
                }
                if (x.Length == 0)
                {
                    throw new FormatException();
                }
                if (y == null)
                {
                    throw new ArgumentNullException("y");
                }
                if (y.Length == 0)
                {
                    throw new FormatException();
                }

                return StringComparer.OrdinalIgnoreCase.Compare(x, y);
            }

            public override int Compare(byte[] x, byte[] y)
            {
                if (x == null)
                {
                    throw new ArgumentNullException("x");
                }
                if (x.Length == 0)
                {
                    throw new FormatException();
                }
                if (y == null)
                {
                    throw new ArgumentNullException("y");
                }
                if (y.Length == 0)
                {
                    throw new FormatException();
                }

                // A new throwing decoder per call. Unlike validation, a decoding failure here
                // surfaces as a FormatException wrapping the ArgumentException.
                UTF8Encoding dirStringEncoding = new UTF8Encoding(false, true);
                try
                {
                    string xString = dirStringEncoding.GetString(x);
                    string yString = dirStringEncoding.GetString(y);

                    return StringComparer.OrdinalIgnoreCase.Compare(xString, yString);
                }
                catch (ArgumentException e)
                {
                    throw new FormatException(e.ToString(), e);
                }
            }

            public override bool Equals(string x, string y)
            {
                return StringComparer.OrdinalIgnoreCase.Equals(x, y);
            }

            public override int GetHashCode(string obj)
            {
                return StringComparer.OrdinalIgnoreCase.GetHashCode(obj);
            }

            private const int ThisXomSyntax = 64;
        }

        /// <summary>
        /// Presentation addresses use octet-string rules with their own object-class bytes.
        /// </summary>
        [Serializable]
        private class PresentationAddressSyntax : OctetStringSyntax
        {
            internal PresentationAddressSyntax() : base("2.5.5.13", "Presentation Address", ThisXomSyntax, ThisXomObjectClass, NtdsSyntax.PresentationAddress)
            {
            }

            public override bool Equals(string x, string y)
            {
                return StringComparer.OrdinalIgnoreCase.Equals(x, y);
            }

            public override int GetHashCode(string obj)
            {
                return StringComparer.OrdinalIgnoreCase.GetHashCode(obj);
            }

            private static byte[] ThisXomObjectClass = new byte[] { 0x2B, 0x0C, 0x02, 0x87, 0x73, 0x1C, 0x00, 0x85, 0x5C };
            private const int ThisXomSyntax = 127;
        }

        /// <summary>
        /// Access-point values are handled as octet strings rather than through the DN syntaxes, so
        /// they need no schema Context.
        /// </summary>
        [Serializable]
        private class AccessPointDistinguishedNameSyntax : OctetStringSyntax
        {
            internal AccessPointDistinguishedNameSyntax() : base("2.5.5.14", "Access Point Distinguished Name", ThisXomSyntax, ThisXomObjectClass, NtdsSyntax.AccessPointDistinguishedName)
            {
            }

            public override bool Equals(string x, string y)
            {
                return StringComparer.OrdinalIgnoreCase.Equals(x, y);
            }

            public override int GetHashCode(string obj)
            {
                return StringComparer.OrdinalIgnoreCase.GetHashCode(obj);
            }

            private static byte[] ThisXomObjectClass = new byte[] { 0x2B, 0x0C, 0x02, 0x87, 0x73, 0x1C, 0x00, 0x85, 0x3E };
            private const int ThisXomSyntax = 127;
        }

        /// <summary>
        /// Like DistinguishedNameWithBinarySyntax, but the extra part is text compared
        /// case-insensitively. It also exposes Compare(DNWithString, DNWithString) as
        /// IComparer&lt;DNWithString&gt;.
        /// </summary>
        [Serializable]
        private class DistinguishedNameWithStringSyntax : DistinguishedNameSyntax, IComparer<DNWithString>
        {
            internal DistinguishedNameWithStringSyntax() : base("2.5.5.14", "Distinguished Name with String", ThisXomObjectClass, NtdsSyntax.DistinguishedNameWithString)
            {
            }

            /// <summary>
            /// Empty input is invalid. The DNWithString parse splits off the DN part, and
            /// DN.IsValid decides the result; the three caught exception types become false.
            /// </summary>
            public override bool ValidateObject(string value)
            {
                if (String.IsNullOrEmpty(value))
                {
                    return false;
                }

                try
                {
                    DNWithString dnWithString = new DNWithString(value);
                    return DN.IsValid(dnWithString.DN);
                }
                catch (ArgumentException)
                {
                    return false;
                }
                catch (InvalidDNException)
                {
                    return false;
                }
                catch (FormatException)
                {
                    return false;
                }
            }

            /// <summary>
            /// The byte form rejects null and empty, decodes with CheckedUtf8Decoder and checks the
            /// DN part with DN.IsValid; the three caught exception types become false.
            /// </summary>
            public override bool ValidateObject(byte[] value)
            {
                if (value == null)
                {
                    return false;
                }

                if (value.Length == 0)
                {
                    return false;
                }

                try
                {
                    DNWithString dnWithString = new DNWithString(CheckedUtf8Decoder.GetString(value));

                    return DN.IsValid(dnWithString.DN);
                }
                catch (ArgumentException)
                {
                    return false;
                }
                catch (InvalidDNException)
                {
                    return false;
                }
                catch (FormatException)
                {
                    return false;
                }
            }

            /// <summary>
            /// Dispatches like the base DN overload, but parses strings and decoded bytes as
            /// DNWithString and takes DNWithString values directly; the static Compare then orders
            /// them.
            /// </summary>
            public override int Compare(object x, object y)
            {
                int result;
                Type type;
                if (Compare(x, y, out type, out result))
                {
                    return result;
                }

                INtdsSchema schema = Context as INtdsSchema;
                if (schema == null)
                {
                    throw new InvalidOperationException();
                }

                if (type == typeof(string))
                {
                    return Compare(new DNWithString((string)x), new DNWithString((string)y), schema);
                }
                else if (type == typeof(DNWithString))
                {
                    return Compare((DNWithString)x, (DNWithString)y, schema);
                }
                else if (type == typeof(byte[]))
                {
                    UTF8Encoding encoding = CheckedUtf8Decoder;
                    return Compare(new DNWithString(encoding.GetString((byte[])x)), new DNWithString(encoding.GetString((byte[])y)), schema);
                }
                else
                {
                    throw GetWrongTypeForCompareException(type);
                }
            }

            /// <summary>
            /// Nulls throw, and the same instance passed twice returns 0 before the schema is
            /// required; otherwise both strings are parsed as DNWithString.
            /// </summary>
            public override int Compare(string x, string y)
            {
                if (x == null)
                {
                    throw new ArgumentNullException("x");
                }
                if (y == null)
                {
                    throw new ArgumentNullException("y");
                }

                if ((object)x == (object)y)
                {
                    return 0;
                }

                INtdsSchema schema = Context as INtdsSchema;
                if (schema == null)
                {
                    throw new InvalidOperationException();
                }

                return Compare(new DNWithString(x), new DNWithString(y), schema);
            }

            public override int Compare(byte[] x, byte[] y)
            {
                if (x == null)
                {
                    throw new ArgumentNullException("x");
                }
                if (y == null)
                {
                    throw new ArgumentNullException("y");
                }

                if (x == y)
                {
                    return 0;
                }

                INtdsSchema schema = Context as INtdsSchema;
                if (schema == null)
                {
                    throw new InvalidOperationException();
                }

                UTF8Encoding encoding = CheckedUtf8Decoder;
                return Compare(new DNWithString(encoding.GetString(x)), new DNWithString(encoding.GetString(y)), schema);
            }

            /// <summary>
            /// Implements IComparer&lt;DNWithString&gt;, with the same guards as the other
            /// overloads: nulls throw, the same object gives 0, and a non-schema Context throws.
            /// </summary>
            public virtual int Compare(DNWithString x, DNWithString y)
            {
                if (x == null)
                {
                    throw new ArgumentNullException("x");
                }
                if (y == null)
                {
                    throw new ArgumentNullException("y");
                }

                if ((object)x == (object)y)
                {
                    return 0;
                }

                INtdsSchema schema = Context as INtdsSchema;
                if (schema == null)
                {
                    throw new InvalidOperationException();
                }

                return Compare(x, y, schema);
            }

            /// <summary>
            /// The string parts are compared with OrdinalIgnoreCase before the DN parts are
            /// compared under the schema comparer. GetHashCode combines hashes of the same two
            /// parts with the same comparers.
            /// </summary>
            public override bool Equals(string x, string y)
            {
                DNWithString dnWithStringX = new DNWithString(x);
                DNWithString dnWithStringY = new DNWithString(y);

                if (!StringComparer.OrdinalIgnoreCase.Equals(dnWithStringX.Data, dnWithStringY.Data))
                {
                    return false;
                }

                return SchemaAwareDNComparer.GetComparer((INtdsSchema)Context).Equals(dnWithStringX.DN, dnWithStringY.DN);
            }

            public override int GetHashCode(string obj)
            {
                DNWithString dnWithString = new DNWithString(obj);

                return unchecked((int)0xDC3D1C55 ^
                    StringComparer.OrdinalIgnoreCase.GetHashCode(dnWithString.Data) ^
                    SchemaAwareDNComparer.GetComparer((INtdsSchema)Context).GetHashCode(dnWithString.DN));
            }

            protected internal override LdapAttributeSyntax Instantiate()
            {
                return new DistinguishedNameWithStringSyntax();
            }

            /// <summary>
            /// Orders by the string part ignoring case and falls back to the DN parts only on a
            /// tie. Values with string parts "a" and "B" are ordered by those alone, "a" first,
            /// whatever their DNs.
            /// </summary>
            private static int Compare(DNWithString x, DNWithString y, INtdsSchema schema)
            {
                int result = StringComparer.OrdinalIgnoreCase.Compare(x.Data, y.Data);
                if (result == 0)
                {
                    result = SchemaAwareDNComparer.GetComparer(schema).Compare(new DN(x.DN), new DN(y.DN));
                }
                return result;
            }

            private static byte[] ThisXomObjectClass = new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x14, 0x01, 0x01, 0x01, 0x0C };
        }

        /// <summary>
        /// NT security descriptors: binary and not human-readable. The string form is hex text,
        /// converted with Transform.FromHexString.
        /// </summary>
        [Serializable]
        private class SecurityDescriptorSyntax : NtdsAttributeSyntax
        {
            internal SecurityDescriptorSyntax() : base("2.5.5.15", "NT Security Descriptor", false, ThisXomSyntax, null, NtdsSyntax.SecurityDescriptor)
            {
            }

            /// <summary>
            /// Valid when the bytes parse as a RawSecurityDescriptor at offset 0. Catching
            /// SystemException turns any conversion or parse failure into false.
            /// </summary>
            public override bool ValidateObject(string value)
            {
                try
                {
                    new RawSecurityDescriptor(Transform.FromHexString(value), 0);
                }
                catch (SystemException)
                {
                    return false;
                }

                return true;
            }

            public override bool ValidateObject(byte[] value)
            {
                try
                {
                    new RawSecurityDescriptor(value, 0);
                }
                catch (SystemException)
                {
                    return false;
                }

                return true;
            }

            public override int Compare(string x, string y)
            {
                if (x == null)
                {
                    throw new ArgumentNullException("x");
                }
                if (y == null)
                {
                    throw new ArgumentNullException("y");
                }

                // Both values are built as CommonSecurityDescriptor with isContainer false and
                // isDS true, then ordered by SecurityDescriptorComparer.Instance. Any
                // SystemException during parsing or comparison comes back as FormatException.
                try
                {
                    CommonSecurityDescriptor xDescriptor = new CommonSecurityDescriptor(false, true, Transform.FromHexString(x), 0);
                    CommonSecurityDescriptor yDescriptor = new CommonSecurityDescriptor(false, true, Transform.FromHexString(y), 0);
                    return Daldalio.Adaxes.AccessControl.SecurityDescriptorComparer.Instance.Compare(xDescriptor, yDescriptor);
                }
                catch (SystemException e)
                {
                    throw new FormatException(e.ToString(), e);
                }
            }

            public override int Compare(byte[] x, byte[] y)
            {
                if (x == null)
                {
                    throw new ArgumentNullException("x");
                }
                if (y == null)
                {
                    throw new ArgumentNullException("y");
                }

                try
                {
                    // The same construction as the string overload, but on the raw bytes at offset
                    // 0.
                    CommonSecurityDescriptor xDescriptor = new CommonSecurityDescriptor(false, true, x, 0);
                    CommonSecurityDescriptor yDescriptor = new CommonSecurityDescriptor(false, true, y, 0);
                    return Daldalio.Adaxes.AccessControl.SecurityDescriptorComparer.Instance.Compare(xDescriptor, yDescriptor);
                }
                catch (SystemException e)
                {
                    throw new FormatException(e.ToString(), e);
                }
            }

            /// <summary>
            /// Equality and hashing work on the hex text, ignoring case, without parsing the
            /// descriptors.
            /// </summary>
            public override bool Equals(string x, string y)
            {
                return StringComparer.OrdinalIgnoreCase.Equals(x, y);
            }

            public override int GetHashCode(string obj)
            {
                return StringComparer.OrdinalIgnoreCase.GetHashCode(obj);
            }

            private const int ThisXomSyntax = 66;
        }

        /// <summary>
        /// 64-bit integer syntax with the same leading-zero and sign rules as IntegerSyntax.
        /// </summary>
        [Serializable]
        private class LargeIntegerSyntax : NtdsAttributeSyntax
        {
            internal LargeIntegerSyntax() : base("2.5.5.16", "Large Integer (a.k.a. INTERGER8, Int64 or hyper)", true, ThisXomSyntax, null, NtdsSyntax.LargeInteger)
            {
            }

            public override bool ValidateObject(string value)
            {
                if (String.IsNullOrEmpty(value))
                {
                    return false;
                }

                // 20 characters is the length of "-9223372036854775808", the longest Int64 text.
                // "9223372036854775808" has 19 characters and is left to TryParse to reject on
                // overflow.
                if (value.Length > 20)
                {
                    return false;
                }

                // additional restriction from AD: no leading zeros

                if (value[0] == '-')
                {
                    // should be at least 1 character after '-'
                    // and no leading zeros
                    if (value.Length == 1)
                    {
                        return false;
                    }
                    // As in IntegerSyntax, "-0" and "-05" are both rejected here.
                    if (value[1] == '0')
                    {
                        return false;
                    }
                }
                else
                {
                    if (value[0] == '0' && value.Length > 1)
                    {
                        return false;
                    }
                }

                long i;
                // AllowLeadingSign alone rejects whitespace and separators, so only an optional
                // sign followed by digits can succeed.
                return Int64.TryParse(value, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out i);
            }

            public override bool ValidateObject(byte[] value)
            {
                if (value == null || value.Length == 0 || value.Length > 20)
                {
                    return false;
                }

                return ValidateObject(Encoding.UTF8.GetString(value));
            }

            /// <summary>
            /// Numeric ordering on Int64 values, so "-1" sorts before "0"; overflow is rethrown as
            /// FormatException.
            /// </summary>
            public override int Compare(string x, string y)
            {
                if (x == null)
                {
                    throw new ArgumentNullException("x");
                }
                if (y == null)
                {
                    throw new ArgumentNullException("y");
                }

                try
                {
                    long xInt = Int64.Parse(x, CultureInfo.InvariantCulture);
                    long yInt = Int64.Parse(y, CultureInfo.InvariantCulture);
                    return xInt.CompareTo(yInt);
                }
                catch (OverflowException e)
                {
                    throw new FormatException(e.ToString(), e);
                }
            }

            /// <summary>
            /// Decodes both arrays with Encoding.UTF8 and follows the string overload's parsing and
            /// overflow handling.
            /// </summary>
            public override int Compare(byte[] x, byte[] y)
            {
                if (x == null)
                {
                    throw new ArgumentNullException("x");
                }
                if (y == null)
                {
                    throw new ArgumentNullException("y");
                }

                try
                {
                    long xInt = Int64.Parse(Encoding.UTF8.GetString(x), CultureInfo.InvariantCulture);
                    long yInt = Int64.Parse(Encoding.UTF8.GetString(y), CultureInfo.InvariantCulture);
                    return xInt.CompareTo(yInt);
                }
                catch (OverflowException e)
                {
                    throw new FormatException(e.ToString(), e);
                }
            }

            private const int ThisXomSyntax = 65;
        }

        /// <summary>
        /// Security identifiers: binary and not human-readable, with hex text as the string form.
        /// </summary>
        [Serializable]
        private class SecurityIdentifierSyntax : NtdsAttributeSyntax
        {
            internal SecurityIdentifierSyntax() : base("2.5.5.17", "Security Identifier (SID)", false, ThisXomSyntax, null, NtdsSyntax.SecurityIdentifier)
            {
            }

            /// <summary>
            /// Valid when the bytes parse as a SecurityIdentifier at offset 0; any SystemException
            /// from conversion or parsing yields false.
            /// </summary>
            public override bool ValidateObject(string value)
            {
                try
                {
                    new SecurityIdentifier(Transform.FromHexString(value), 0);
                }
                catch (SystemException)
                {
                    return false;
                }

                return true;
            }

            public override bool ValidateObject(byte[] value)
            {
                try
                {
                    new SecurityIdentifier(value, 0);
                }
                catch (SystemException)
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// There are no explicit null checks. Only an ArgumentException from the hex conversion
            /// or SID parsing is rethrown as FormatException; any other exception passes through
            /// unchanged. The order comes from SecurityIdentifierComparer.Instance.
            /// </summary>
            public override int Compare(string x, string y)
            {
                try
                {
                    SecurityIdentifier xIdentifier = new SecurityIdentifier(Transform.FromHexString(x), 0);
                    SecurityIdentifier yIdentifier = new SecurityIdentifier(Transform.FromHexString(y), 0);
                    return Daldalio.Adaxes.AccessControl.SecurityIdentifierComparer.Instance.Compare(xIdentifier, yIdentifier);
                }
                catch (ArgumentException e)
                {
                    throw new FormatException(e.ToString(), e);
                }
            }

            /// <summary>
            /// The same handling applied to raw bytes read at offset 0.
            /// </summary>
            public override int Compare(byte[] x, byte[] y)
            {
                try
                {
                    SecurityIdentifier xIdentifier = new SecurityIdentifier(x, 0);
                    SecurityIdentifier yIdentifier = new SecurityIdentifier(y, 0);
                    return Daldalio.Adaxes.AccessControl.SecurityIdentifierComparer.Instance.Compare(xIdentifier, yIdentifier);
                }
                catch (ArgumentException e)
                {
                    throw new FormatException(e.ToString(), e);
                }
            }

            /// <summary>
            /// Shares code 4 with OctetStringSyntax. Both have no object-class bytes, so xom syntax
            /// and object class alone don't separate the two.
            /// </summary>
            private const int ThisXomSyntax = 4;
        }

        /// <summary>
    	/// Object-Class OID to which this attribute syntax maps to.
    	/// </summary>
    	private byte[] xomObjectClass;

    	/// <summary>
    	/// Numeric xom syntax code: compared by Equals, mixed into GetHashCode and written by
    	/// GetObjectData.
    	/// </summary>
    	private int xomSyntax;

        /// <summary>
        /// NTDS syntax to which this attribute syntax maps to.
        /// </summary>
        private NtdsSyntax ntdsSyntax;
        /// <summary>
        /// Serialization key names. GetObjectData and SerializationHelper must use the same
        /// strings, and renaming one stops streams written under the old name from being read.
        /// </summary>
        private const string ObjectIdentifierName = "ObjectIdentifier";
        private const string XomSyntaxName = "XomSyntax";
        private const string XomObjectClassName = "XomObjectClass";
    }

}
