/*
 * Maps each ADSI data type (ADSTYPEENUM) to a handler object that checks, compares, copies,
 * serializes and converts attribute values of that type. Callers get a handler from GetAdsType,
 * either from an enum member or by inspecting a runtime value, and ConvertSyntaxToAdsType first
 * turns an Active Directory attribute syntax into that enum member. Convert is the core operation:
 * most handlers convert only to their own type and otherwise throw DirectoryComException with
 * E_ADS_CANT_CONVERT_DATATYPE, and Clone is built on it. PrepareForPropertyCache and
 * PrepareForSearchResult move values between the COM-style IADs* objects and plain .NET values
 * such as long, byte[], DNWithBinary and DNWithString. The security descriptor handler also
 * validates and rewrites descriptors in place through NormalizeObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Security.AccessControl;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;


namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// Base of every value handler. The only state it holds is the ADSI type code, and subclasses
    /// add at most a case flag or a native type. That keeps instances cheap to create on each
    /// GetAdsType call and lets them be serialized along with objects that hold them.
    /// </summary>
    [Serializable]
    public abstract class AdsType
    {
        // E_ADS_CANT_CONVERT_DATATYPE
        private const int E_ADS_CANT_CONVERT_DATATYPE = unchecked((int)0x8000500C);

        /// <summary>
        /// The enum member this handler was created for. Type exposes it, and Convert and Clone
        /// compare target types against it.
        /// </summary>
        private readonly ADSTYPEENUM type;
        /// <summary>
        /// Comparers that callers use to test equality and ordering of values of this type. Each
        /// subclass picks one that matches how its values are represented.
        /// </summary>
        public abstract IEqualityComparer EqualityComparer { get; }
        public abstract IComparer Comparer { get; }

        // Creates implementations of AdsType:
        public static AdsType GetAdsType(ADSTYPEENUM type)
        {
            // Several enum members can share one implementation. CASE_EXACT, PRINTABLE and NUMERIC
            // strings all become StringAdsType with caseIgnore false, so "Abc" and "abc" are
            // different values for them, while CASE_IGNORE_STRING treats the two as equal.
            switch (type)
            {
                case ADSTYPEENUM.ADSTYPE_BOOLEAN:
                    return new BooleanAdsType(type);

                case ADSTYPEENUM.ADSTYPE_CASE_EXACT_STRING:
                case ADSTYPEENUM.ADSTYPE_PRINTABLE_STRING:
                case ADSTYPEENUM.ADSTYPE_NUMERIC_STRING:
                    return new StringAdsType(type, false);

                case ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING:
                    return new StringAdsType(type, true);

                case ADSTYPEENUM.ADSTYPE_DN_STRING:
                    return new DNStringAdsType(type);

                case ADSTYPEENUM.ADSTYPE_DN_WITH_BINARY:
                    return new DNWithBinaryAdsType(type);

                case ADSTYPEENUM.ADSTYPE_DN_WITH_STRING:
                    return new DNWithStringAdsType(type);

                case ADSTYPEENUM.ADSTYPE_INTEGER:
                    return new IntAdsType(type);

                case ADSTYPEENUM.ADSTYPE_LARGE_INTEGER:
                    return new LargeIntegerAdsType(type);

                case ADSTYPEENUM.ADSTYPE_NT_SECURITY_DESCRIPTOR:
                    return new SecurityDescriptorAdsType(type);

                case ADSTYPEENUM.ADSTYPE_OCTET_STRING:
                    return new BinaryAdsType(type);

                case ADSTYPEENUM.ADSTYPE_UTC_TIME:
                    return new DateTimeAdsType(type);

                // INVALID and UNKNOWN both describe attributes without a usable value, so they
                // share the handler that only accepts null.
                case ADSTYPEENUM.ADSTYPE_INVALID:
                case ADSTYPEENUM.ADSTYPE_UNKNOWN:
                    return new UnknownAdsType(type);

                // Enum members without a case here still get a handler, so creation never fails.
                // The NotSupportedException comes later, from the first member that is called on
                // the returned object.
                default:
                    return new NotSupportedAdsType(type);
            }
        }

        /// <summary>
        /// Infers the handler from a value's runtime type. Null maps to UNKNOWN, a string maps to
        /// CASE_IGNORE_STRING (never DN_STRING), and any type not matched below also ends at
        /// UNKNOWN.
        /// </summary>
        public static AdsType GetAdsType(object value)
        {
            if (value == null)
            {
                return GetAdsType(ADSTYPEENUM.ADSTYPE_UNKNOWN);
            }

            // Primitive types are compared by exact runtime type. A boxed uint, byte or double
            // therefore matches none of these checks and falls through to ADSTYPE_UNKNOWN.
            var type = value.GetType();
            if (type == typeof(string))
            {
                return GetAdsType(ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING);
            }

            // Both int and short map to INTEGER, because IntAdsType accepts and serializes both.
            // For example, (short)7 gets an IntAdsType, and Serialize later writes it as "7".
            if (type == typeof(int) || type == typeof(short))
            {
                return new IntAdsType(ADSTYPEENUM.ADSTYPE_INTEGER);
            }

            if (type == typeof(DateTime))
            {
                return GetAdsType(ADSTYPEENUM.ADSTYPE_UTC_TIME);
            }

            if (type == typeof(bool))
            {
                return GetAdsType(ADSTYPEENUM.ADSTYPE_BOOLEAN);
            }

            if (type == typeof(byte[]))
            {
                return GetAdsType(ADSTYPEENUM.ADSTYPE_OCTET_STRING);
            }

            // A boxed long is grouped with IADsLargeInteger, so 5L maps to LARGE_INTEGER while 5
            // maps to INTEGER. The interface checks run in this order, so a value that implements
            // several of them gets the first match.
            if (value is IADsLargeInteger || type == typeof(long))
            {
                return GetAdsType(ADSTYPEENUM.ADSTYPE_LARGE_INTEGER);
            }

            if (value is IADsSecurityDescriptor)
            {
                return GetAdsType(ADSTYPEENUM.ADSTYPE_NT_SECURITY_DESCRIPTOR);
            }

            if (value is IADsDNWithBinary)
            {
                return GetAdsType(ADSTYPEENUM.ADSTYPE_DN_WITH_BINARY);
            }

            if (value is IADsDNWithString)
            {
                return GetAdsType(ADSTYPEENUM.ADSTYPE_DN_WITH_STRING);
            }

            // The resulting UnknownAdsType rejects every non-null value in IsTypeSuitable, so an
            // unrecognized value is reported as unsuitable rather than converted.
            return GetAdsType(ADSTYPEENUM.ADSTYPE_UNKNOWN);
        }

        // static methods
        public static bool IsStringType(ADSTYPEENUM adsType)
        {
            // Only the plain string kinds and DN_STRING count as strings. DN_WITH_STRING and
            // DN_WITH_BINARY return false even though they contain a DN, because their values are
            // composite objects.
            switch (adsType)
            {
                case ADSTYPEENUM.ADSTYPE_DN_STRING:
                case ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING:
                case ADSTYPEENUM.ADSTYPE_CASE_EXACT_STRING:
                case ADSTYPEENUM.ADSTYPE_PRINTABLE_STRING:
                case ADSTYPEENUM.ADSTYPE_NUMERIC_STRING:
                    {
                        break;          // IsString
                    }
                default:
                    return false;       // is not string
            }

            return true;
        }

        // The ADSI data type of an Active Directory attribute syntax; a custom syntax has none.
        public static ADSTYPEENUM ConvertSyntaxToAdsType(NtdsSyntax syntax)
        {
            // Several syntaxes share one ADSI type. For example, ObjectIdentifier, DirectoryString
            // and ORName all become CASE_IGNORE_STRING, and Enumeration is handled as a plain
            // INTEGER.
            switch (syntax)
            {
                case NtdsSyntax.DistinguishedName:
                    return ADSTYPEENUM.ADSTYPE_DN_STRING;
                case NtdsSyntax.CaseExactString:
                    return ADSTYPEENUM.ADSTYPE_CASE_EXACT_STRING;
                case NtdsSyntax.ObjectIdentifier:
                case NtdsSyntax.CaseIgnoreString:
                case NtdsSyntax.DirectoryString:
                case NtdsSyntax.ORName:
                case NtdsSyntax.PresentationAddress:
                case NtdsSyntax.AccessPointDistinguishedName:
                    return ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING;
                case NtdsSyntax.PrintableString:
                case NtdsSyntax.IA5String:
                    return ADSTYPEENUM.ADSTYPE_PRINTABLE_STRING;
                case NtdsSyntax.NumericString:
                    return ADSTYPEENUM.ADSTYPE_NUMERIC_STRING;
                case NtdsSyntax.DistinguishedNameWithBinary:
                    return ADSTYPEENUM.ADSTYPE_DN_WITH_BINARY;
                case NtdsSyntax.DistinguishedNameWithString:
                    return ADSTYPEENUM.ADSTYPE_DN_WITH_STRING;
                case NtdsSyntax.Boolean:
                    return ADSTYPEENUM.ADSTYPE_BOOLEAN;
                case NtdsSyntax.Integer:
                case NtdsSyntax.Enumeration:
                    return ADSTYPEENUM.ADSTYPE_INTEGER;
                case NtdsSyntax.OctetString:
                case NtdsSyntax.ReplicaLink:
                // SecurityIdentifier and ReplicaLink values are treated as raw bytes, so they get
                // BinaryAdsType and byte-array comparison rather than any SID-aware handling.
                case NtdsSyntax.SecurityIdentifier:
                    return ADSTYPEENUM.ADSTYPE_OCTET_STRING;
                case NtdsSyntax.UniversalCoordinatedTime:
                // Both time syntaxes end up as UTC_TIME, so both are handled by DateTimeAdsType
                // with round-trip ("o") serialization.
                case NtdsSyntax.GeneralizedTime:
                    return ADSTYPEENUM.ADSTYPE_UTC_TIME;
                case NtdsSyntax.SecurityDescriptor:
                    return ADSTYPEENUM.ADSTYPE_NT_SECURITY_DESCRIPTOR;
                case NtdsSyntax.LargeInteger:
                    return ADSTYPEENUM.ADSTYPE_LARGE_INTEGER;
                default:
                    return ADSTYPEENUM.ADSTYPE_UNKNOWN;
            }
        }

        /// <summary>
        /// Subclasses pass the enum member they were created for. It is the only value the base
        /// class stores.
        /// </summary>
        protected AdsType(ADSTYPEENUM type)
        {
            this.type = type;
        }

        public ADSTYPEENUM Type { get { return type; } }

        /// <summary>
        /// What counts as suitable differs by subclass. Most handlers return false for null,
        /// IntAdsType throws on null, UnknownAdsType accepts only null, and NotSupportedAdsType
        /// throws on any input.
        /// </summary>
        public abstract bool IsTypeSuitable(object value);
        /// <summary>
        /// Validates or rewrites a value in place before it is used. The default does nothing, and
        /// among the handlers here only the security descriptor one overrides it.
        /// </summary>
        public virtual void NormalizeObject(object value) { }

        /// <summary>
        /// Returns the value in the representation of newType. A target other than the handler's
        /// own type normally throws, and only the security descriptor handler also accepts
        /// ADSTYPE_OCTET_STRING.
        /// </summary>
        public abstract object Convert(object value, ADSTYPEENUM newType);

        /// <summary>
        /// A clone is a conversion to the handler's own type, so what comes back depends on the
        /// subclass. Byte arrays are copied, large integers, DN values and security descriptors
        /// come back in new wrapper objects, while strings and simple values come back as the same
        /// object.
        /// </summary>
        public object Clone(object value)
        {
            return Convert(value, Type);
        }

        /// <summary>
        /// Serialize and Deserialize form a pair. Each subclass writes a text form that its own
        /// Deserialize reads back, such as Base64 for binary data or invariant-culture text for
        /// numbers.
        /// </summary>
        public abstract string Serialize(object value);
        public abstract object Deserialize(string source);

        /// <summary>
        /// Both hooks return their input unchanged by default. Subclasses whose cache and
        /// search-result representations differ override them to convert in one direction or the
        /// other.
        /// </summary>
        public virtual object PrepareForPropertyCache(object source) { return source; }
        public virtual object PrepareForSearchResult(object source) { return source; }

        #region Type Implementations

        /// <summary>
        /// Shared base for value-type handlers (bool, int, DateTime). It compares with the default
        /// object comparers and accepts a value only when its runtime type is exactly nativeType.
        /// </summary>
        [Serializable]
        private abstract class SimpleAdsType : AdsType
        {
            /// <summary>
            /// The exact runtime type IsTypeSuitable requires, fixed by each subclass constructor.
            /// </summary>
            private readonly Type nativeType;

            public SimpleAdsType(ADSTYPEENUM type, Type nativeType)
                : base(type)
            {
                this.nativeType = nativeType;
            }

            /// <summary>
            /// The default comparers rely on the boxed value's own Equals and IComparable. This
            /// works because bool, int and DateTime implement both.
            /// </summary>
            public override IEqualityComparer EqualityComparer
            {
                get { return EqualityComparer<object>.Default; }
            }

            public override IComparer Comparer
            {
                get { return Comparer<object>.Default; }
            }

            public override bool IsTypeSuitable(object value)
            {
                if (value == null)
                {
                    return false;
                }

                // The check is for exact type equality, so a boxed short fails here. IntAdsType
                // overrides this method to accept short as well.
                return value.GetType() == nativeType;
            }

            /// <summary>
            /// No copy is made for the handler's own type: the same boxed object is returned. Any
            /// other target type throws DirectoryComException carrying E_ADS_CANT_CONVERT_DATATYPE.
            /// </summary>
            public override object Convert(object value, ADSTYPEENUM newType)
            {
                if (Type == newType)
                {
                    return value;
                }

                throw new DirectoryComException(ExceptionHelper.FormatMessage(
                        AdsiStrings.ErrorValueCanNotBeConvertedTypeTemplate,
                        value, newType), E_ADS_CANT_CONVERT_DATATYPE);
            }
        }

        [Serializable]
        private class BooleanAdsType : SimpleAdsType
        {
            public BooleanAdsType(ADSTYPEENUM type)
                : base(type, typeof(Boolean))
            { }

            /// <summary>
            /// The invariant culture gives "True" or "False", and Boolean.Parse in Deserialize
            /// reads either spelling regardless of case.
            /// </summary>
            public override string Serialize(object value)
            {
                return ((bool)value).ToString(CultureInfo.InvariantCulture);
            }

            public override object Deserialize(string source)
            {
                return Boolean.Parse(source);
            }
        }

        [Serializable]
        private class IntAdsType : SimpleAdsType
        {
            public IntAdsType(ADSTYPEENUM type)
                : base(type, typeof(int))
            { }

            public override string Serialize(object value)
            {
                // Convert.ToInt32 widens a boxed short, so a short and an int holding the same
                // number serialize to the same text.
                return System.Convert.ToInt32(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
            }

            public override object Deserialize(string source)
            {
                // Parsing uses the invariant culture to match Serialize. Text outside the int
                // range throws OverflowException, and non-numeric text throws FormatException.
                return int.Parse(source, CultureInfo.InvariantCulture);
            }

            /// <summary>
            /// Unlike the other types, this check throws on null instead of returning false. It
            /// also accepts short, which Serialize widens to int.
            /// </summary>
            public override bool IsTypeSuitable(object value)
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                Type type = value.GetType();
                return type == typeof(int) || type == typeof(short);
            }
        }

        [Serializable]
        private class DateTimeAdsType : SimpleAdsType
        {
            public DateTimeAdsType(ADSTYPEENUM type)
                : base(type, typeof(DateTime))
            { }

            public override string Serialize(object value)
            {
                // The round-trip "o" format keeps full precision and the Kind marker. Together
                // with RoundtripKind in Deserialize, this lets a UTC value come back as UTC rather
                // than local time.
                return ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
            }

            public override object Deserialize(string source)
            {
                return DateTime.Parse(source, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }
        }

        /// <summary>
        /// Handles all plain string types and is the base of the DN handler. The caseIgnore flag
        /// chosen by GetAdsType decides both how values compare and how they sort.
        /// </summary>
        [Serializable]
        private class StringAdsType : AdsType
        {
            /// <summary>
            /// When true, values compare with OrdinalIgnoreCase; when false, with Ordinal.
            /// </summary>
            private readonly bool caseIgnore;

            public StringAdsType(ADSTYPEENUM type, bool caseIgnore)
                : base(type)
            {
                this.caseIgnore = caseIgnore;
            }

            public override IEqualityComparer EqualityComparer
            {
                get
                {
                    return GetComparer();
                }
            }

            public override IComparer Comparer
            {
                get
                {
                    return GetComparer();
                }
            }

            public override bool IsTypeSuitable(object value)
            {
                return value is string;
            }

            public override object Convert(object value, ADSTYPEENUM newType)
            {
                if (Type == newType)
                {
                    // The cast returns the same string instance, or null when value is null. A
                    // non-string value throws InvalidCastException here instead of the
                    // DirectoryComException used for a wrong target type.
                    return (string)value;
                }

                throw new DirectoryComException(ExceptionHelper.FormatMessage(
                        AdsiStrings.ErrorValueCanNotBeConvertedTypeTemplate,
                        value, newType), E_ADS_CANT_CONVERT_DATATYPE);
            }

            /// <summary>
            /// Null and the empty string both serialize to null, and Deserialize returns its input
            /// as is. So an empty value comes back as null, never as "".
            /// </summary>
            public override string Serialize(object value)
            {
                string str = (string)value;
                if (string.IsNullOrEmpty(str))
                {
                    return null;
                }

                return str;
            }

            public override object Deserialize(string source)
            {
                return source;
            }

            /// <summary>
            /// StringComparer implements both the non-generic IEqualityComparer and IComparer, so
            /// one object serves both properties. Ordinal comparison ignores culture: with
            /// caseIgnore, "CN=Users" equals "cn=users", but strings differing only in spacing do
            /// not.
            /// </summary>
            private StringComparer GetComparer()
            {
                if (caseIgnore)
                {
                    return StringComparer.OrdinalIgnoreCase;
                }

                return StringComparer.Ordinal;
            }
        }

        // DN-String
        [Serializable]
        private class DNStringAdsType : StringAdsType
        {
            /// <summary>
            /// A DN is compared as plain text, ignoring case. "CN=A,DC=x" equals "cn=a,dc=x", but
            /// "CN=A, DC=x", with an extra space, is a different value.
            /// </summary>
            public DNStringAdsType(ADSTYPEENUM type)
                : base(type, true /*caseIgnore*/)
            {
            }

            // -- no special hanling
        }

        /// <summary>
        /// Handles octet strings as byte[]. Equality and order come from ByteArrayComparer, and
        /// text is Base64.
        /// </summary>
        [Serializable]
        private class BinaryAdsType : AdsType
        {
            public BinaryAdsType(ADSTYPEENUM type)
                : base(type)
            { }

            public override IEqualityComparer EqualityComparer
            {
                get { return ByteArrayComparer.Default; }
            }

            public override IComparer Comparer
            {
                get { return ByteArrayComparer.Default; }
            }

            /// <summary>
            /// Only an exact byte[] qualifies; null and other array types return false.
            /// </summary>
            public override bool IsTypeSuitable(object value)
            {
                if (value == null)
                {
                    return false;
                }

                return value.GetType() == typeof (byte[]);
            }

            public override object Convert(object value, ADSTYPEENUM newType)
            {
                if (Type == newType)
                {
                    // Create a copy of the array to avoid accidental modifications
                    byte[] from = (byte[])value;
                    // The value must be a non-null byte[]. The element-wise copy means later
                    // changes to the clone do not reach the caller's array.
                    var result = new byte[from.Length];
                    from.CopyTo(result, 0);
                    return result;
                }

                throw new DirectoryComException(ExceptionHelper.FormatMessage(
                        AdsiStrings.ErrorValueCanNotBeConvertedTypeTemplate,
                        value, newType), E_ADS_CANT_CONVERT_DATATYPE);
            }

            public override string Serialize(object value)
            {
                // Base64 keeps arbitrary bytes text-safe. For example, the bytes 0x01 0x02 0x03
                // serialize to "AQID", and FromBase64String in Deserialize turns that back into
                // the same three bytes.
                return System.Convert.ToBase64String((byte[])value);
            }

            public override object Deserialize(string source)
            {
                return System.Convert.FromBase64String(source);
            }
        }

        /// <summary>
        /// Handles 64-bit integers, which can arrive either as IADsLargeInteger COM-style objects
        /// or as boxed long. Both forms compare through AdsLargeIntegerComparer.
        /// </summary>
        [Serializable]
        private class LargeIntegerAdsType : AdsType
        {
            public LargeIntegerAdsType(ADSTYPEENUM type)
                : base(type)
            { }

            public override IEqualityComparer EqualityComparer
            {
                get { return AdsLargeIntegerComparer.Instance; }
            }

            public override IComparer Comparer
            {
                get { return AdsLargeIntegerComparer.Instance; }
            }

            public override bool IsTypeSuitable(object value)
            {
                if (value == null)
                {
                    return false;
                }

                // A boxed int is not accepted; only exactly Int64 or an object implementing
                // IADsLargeInteger qualifies.
                return value is IADsLargeInteger || value is Int64;
            }

            public override object Convert(object value, ADSTYPEENUM newType)
            {
                // Each accepted input produces a new AdsLargeInteger, so a long comes back as an
                // AdsLargeInteger object, not as a long. A null value takes the throwing path even
                // when newType matches.
                if (Type == newType && value != null)
                {
                    if (value is long)
                    {
                        var numericValue = (long)value;
                        return new AdsLargeInteger(numericValue);
                    }
                    else
                    {
                        return new AdsLargeInteger((IADsLargeInteger)value);
                    }
                }

                throw new DirectoryComException(ExceptionHelper.FormatMessage(
                        AdsiStrings.ErrorValueCanNotBeConvertedTypeTemplate,
                        value, newType), E_ADS_CANT_CONVERT_DATATYPE);
            }

            /// <summary>
            /// Both input forms are wrapped in AdsLargeInteger first, so a long and an
            /// IADsLargeInteger holding the same number produce the same text.
            /// </summary>
            public override string Serialize(object value)
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                AdsLargeInteger adsInt;
                if (value is Int64)
                {
                    var intValue = (Int64)value;
                    adsInt = new AdsLargeInteger(intValue);
                }
                else
                {
                    adsInt = new AdsLargeInteger((IADsLargeInteger)value);
                }

                return adsInt.ToString();
            }

            public override object Deserialize(string source)
            {
                // Parses the text written by Serialize, and returns an AdsLargeInteger rather than
                // a long.
                return new AdsLargeInteger(source);
            }

            /// <summary>
            /// The property cache stores IADsLargeInteger objects. Any other input is unboxed as
            /// long, so it must be exactly a boxed Int64; a boxed int fails the unboxing cast.
            /// </summary>
            public override object PrepareForPropertyCache(object source)
            {
                if (source is IADsLargeInteger)
                {
                    return source;
                }

                return new AdsLargeInteger((long)source);
            }

            /// <summary>
            /// Search results hold plain Int64 values. A long passes through, an IADsLargeInteger
            /// is turned into its 64-bit value, and any other input is returned unchanged by the
            /// base method.
            /// </summary>
            public override object PrepareForSearchResult(object source)
            {
                if (source is Int64)
                {
                    return source;
                }

                IADsLargeInteger value = source as IADsLargeInteger;
                if (value != null)
                {
                    return AdsLargeInteger.ToInt64(value);
                }

                return base.PrepareForSearchResult(source);
            }
        }

        /// <summary>
        /// Handles NT security descriptors as IADsSecurityDescriptor objects. It can convert them
        /// to binary (octet string) form, and it validates and canonicalizes them in
        /// NormalizeObject.
        /// </summary>
        [Serializable]
        private class SecurityDescriptorAdsType : AdsType
        {
            // ERROR_UNKNOWN_REVISION
            private const int ERROR_UNKNOWN_REVISION = 1305;

            // CO_E_CLASSSTRING
            private const int CO_E_CLASSSTRING = unchecked((int)0x800401F3);

            public SecurityDescriptorAdsType(ADSTYPEENUM type)
                : base(type)
            { }

            /// <summary>
            /// The same comparer instance serves as both equality comparer and comparer, so it must
            /// implement both interfaces.
            /// </summary>
            public override IEqualityComparer EqualityComparer
            {
                get { return AdsSecurityDescriptorEqualityComparer.Instance; }
            }

            public override IComparer Comparer
            {
                get { return AdsSecurityDescriptorEqualityComparer.Instance; }
            }

            public override bool IsTypeSuitable(object value)
            {
                if (value == null)
                {
                    return false;
                }

                return value is IADsSecurityDescriptor;
            }

            /// <summary>
            /// Changes the descriptor in place and throws DirectoryComException at the first rule
            /// that fails. The order is: revision check, control flags, owner and group SID checks,
            /// then each ACL that is present.
            /// </summary>
            public override void NormalizeObject(object value)
            {
                base.NormalizeObject(value);

                IADsSecurityDescriptor sd = (IADsSecurityDescriptor)value;

                // Only the revision defined by GenericSecurityDescriptor.Revision is accepted. Any
                // other revision is reported as ERROR_UNKNOWN_REVISION, converted to an HRESULT.
                if (sd.Revision != GenericSecurityDescriptor.Revision)
                {
                    throw new DirectoryComException(AdsiStrings.ErrorSecurityDescriptorRevisionInvalid,
                        ComHresult.FromWin32(ERROR_UNKNOWN_REVISION));
                }

                // The control flags are rebuilt from the descriptor's properties before the ACLs
                // are examined, so Control reflects which ACLs are present.
                NormalizeDescriptorControl(sd);

                if (!string.IsNullOrEmpty(sd.Owner))
                {
                    // Just check the owner is an SID
                    SecurityDescriptorConvertor.ConvertStringToSecurityIdentifier(sd.Owner);
                }

                if (!string.IsNullOrEmpty(sd.Group))
                {
                    // Just check the group is an SID
                    SecurityDescriptorConvertor.ConvertStringToSecurityIdentifier(sd.Group);
                }

                // Each ACL is checked only when present. The DACL is also reordered by
                // NormalizeAcl, while SACL entries keep their order.
                if (sd.DiscretionaryAcl != null)
                {
                    NormalizeAcl(sd.DiscretionaryAcl as IADsAccessControlList, AclType.Dacl);
                }

                if (sd.SystemAcl != null)
                {
                    NormalizeAcl(sd.SystemAcl as IADsAccessControlList, AclType.Sacl);
                }
            }

            public override object Convert(object value, ADSTYPEENUM newType)
            {
                // Conversion to OCTET_STRING is tested first and yields the binary form. This is
                // the one handler whose Convert accepts a type other than its own.
                if (newType == ADSTYPEENUM.ADSTYPE_OCTET_STRING)
                {
                    return SecurityDescriptorConvertor.ConvertSecurityDescriptorToBinaryForm((IADsSecurityDescriptor)value);
                }

                if (newType == Type)
                {
                    // A same-type conversion wraps the value in a new AdmSecurityDescriptor, so
                    // Clone returns a different object from the one passed in.
                    return new AdmSecurityDescriptor(value);
                }

                throw new DirectoryComException(
                    ExceptionHelper.FormatMessage(AdsiStrings.ErrorValueCanNotBeConvertedTypeTemplate, value, newType),
                    E_ADS_CANT_CONVERT_DATATYPE);
            }

            public override string Serialize(object value)
            {
                // Text form is the Base64 of the binary descriptor, and Deserialize decodes it and
                // builds a descriptor object back from the bytes.
                return System.Convert.ToBase64String(
                    SecurityDescriptorConvertor.ConvertSecurityDescriptorToBinaryForm((IADsSecurityDescriptor)value));
            }

            public override object Deserialize(string source)
            {
                byte[] buffer = System.Convert.FromBase64String(source);
                return SecurityDescriptorConvertor.ConvertBinaryFormToSecurityDescriptor(buffer);
            }

            /// <summary>
            /// The property cache holds AdmSecurityDescriptor objects. Any other input must be a
            /// byte[] holding a binary descriptor, which is then parsed.
            /// </summary>
            public override object PrepareForPropertyCache(object source)
            {
                if (source is AdmSecurityDescriptor)
                {
                    return source;
                }

                return SecurityDescriptorConvertor.ConvertBinaryFormToSecurityDescriptor((byte[])source);
            }

            /// <summary>
            /// The opposite direction: search results hold byte[]. A descriptor object is turned
            /// into its binary form, and anything else is returned unchanged by the base method.
            /// </summary>
            public override object PrepareForSearchResult(object source)
            {
                if (source is byte[])
                {
                    return source;
                }

                IADsSecurityDescriptor security = source as IADsSecurityDescriptor;
                if (security != null)
                {
                    return SecurityDescriptorConvertor.ConvertSecurityDescriptorToBinaryForm(security);
                }

                return base.PrepareForSearchResult(source);
            }

            /// <summary>
            /// Makes Control agree with the descriptor's properties. Each DEFAULTED bit copies the
            /// matching boolean property, each PRESENT bit follows whether that ACL is non-null,
            /// and SE_SELF_RELATIVE is always set.
            /// </summary>
            private static void NormalizeDescriptorControl(IADsSecurityDescriptor descriptor)
            {
                const SECURITY_DESCRIPTOR_CONTROL SE_SELF_RELATIVE = SECURITY_DESCRIPTOR_CONTROL.SE_SELF_RELATIVE;
                const SECURITY_DESCRIPTOR_CONTROL SE_OWNER_DEFAULTED = SECURITY_DESCRIPTOR_CONTROL.SE_OWNER_DEFAULTED;
                const SECURITY_DESCRIPTOR_CONTROL SE_GROUP_DEFAULTED = SECURITY_DESCRIPTOR_CONTROL.SE_GROUP_DEFAULTED;
                const SECURITY_DESCRIPTOR_CONTROL SE_DACL_DEFAULTED = SECURITY_DESCRIPTOR_CONTROL.SE_DACL_DEFAULTED;
                const SECURITY_DESCRIPTOR_CONTROL SE_DACL_PRESENT = SECURITY_DESCRIPTOR_CONTROL.SE_DACL_PRESENT;
                const SECURITY_DESCRIPTOR_CONTROL SE_SACL_DEFAULTED = SECURITY_DESCRIPTOR_CONTROL.SE_SACL_DEFAULTED;
                const SECURITY_DESCRIPTOR_CONTROL SE_SACL_PRESENT = SECURITY_DESCRIPTOR_CONTROL.SE_SACL_PRESENT;

                // SE_SELF_RELATIVE bit is always present in the security descriptors retrieved from AD,
                // and always should be present in new descriptors
                descriptor.Control |= SE_SELF_RELATIVE;
                // Set default flag bits depending on the presence of the corresponding fields
                if (descriptor.OwnerDefaulted)
                {
                    descriptor.Control |= SE_OWNER_DEFAULTED;
                }
                else
                {
                    descriptor.Control &= ~SE_OWNER_DEFAULTED;
                }

                if (descriptor.GroupDefaulted)
                {
                    descriptor.Control |= SE_GROUP_DEFAULTED;
                }
                else
                {
                    descriptor.Control &= ~SE_GROUP_DEFAULTED;
                }

                if (descriptor.DaclDefaulted)
                {
                    descriptor.Control |= SE_DACL_DEFAULTED;
                }
                else
                {
                    descriptor.Control &= ~SE_DACL_DEFAULTED;
                }

                // The PRESENT bits depend on whether the ACL exists, not on any stored flag. For
                // example, a descriptor whose DiscretionaryAcl is null loses SE_DACL_PRESENT even
                // if Control had it set.
                if (descriptor.DiscretionaryAcl != null)
                {
                    descriptor.Control |= SE_DACL_PRESENT;
                }
                else
                {
                    descriptor.Control &= ~SE_DACL_PRESENT;
                }

                if (descriptor.SaclDefaulted)
                {
                    descriptor.Control |= SE_SACL_DEFAULTED;
                }
                else
                {
                    descriptor.Control &= ~SE_SACL_DEFAULTED;
                }

                if (descriptor.SystemAcl != null)
                {
                    descriptor.Control |= SE_SACL_PRESENT;
                }
                else
                {
                    descriptor.Control &= ~SE_SACL_PRESENT;
                }
            }

            /// <summary>
            /// Checks one ACL and rewrites its entries in place. The type argument picks the error
            /// messages and decides which kinds of entries are allowed.
            /// </summary>
            private static void NormalizeAcl(IADsAccessControlList acl, AclType type)
            {
                // The accepted revisions form the inclusive range ACL_REVISION to ACL_REVISION_DS,
                // and anything outside it is reported as ERROR_UNKNOWN_REVISION. Object ACEs
                // further require exactly ACL_REVISION_DS, which is checked per entry below.
                if (acl.AclRevision < Int32Const.ACL_REVISION || acl.AclRevision > Int32Const.ACL_REVISION_DS)
                {
                    if (type == AclType.Dacl)
                    {
                        throw new DirectoryComException(AdsiStrings.ErrorDaclRevisionInvalid,
                            ComHresult.FromWin32(ERROR_UNKNOWN_REVISION));
                    }
                    else
                    {
                        throw new DirectoryComException(AdsiStrings.ErrorSaclRevisionInvalid,
                            ComHresult.FromWin32(ERROR_UNKNOWN_REVISION));
                    }
                }

                foreach (IADsAccessControlEntry ace in acl)
                {
                    // Every entry must name a trustee, and that trustee must parse as a SID.
                    // Either failure stops normalization with an error.
                    if (string.IsNullOrEmpty(ace.Trustee))
                    {
                        throw new DirectoryComException(AdsiStrings.ErrorTrusteeEmptyOrNull,
                            ComHresult.FromWin32(Int32Const.ERROR_INVALID_ACL));
                    }
                    else
                    {
                        // Check trustee is SID
                        SecurityDescriptorConvertor.ConvertStringToSecurityIdentifier(ace.Trustee);
                    }

                    // A DACL may hold only entries that IsAccessEntry accepts, and a SACL only
                    // entries it rejects. Any other mix is reported as ERROR_INVALID_ACL, with the
                    // entry's type named in the message.
                    if (type == AclType.Dacl && !AdsAccessControlEntry.IsAccessEntry(ace))
                    {
                        throw new DirectoryComException(
                            ExceptionHelper.FormatMessage(AdsiStrings.ErrorDaclAceHasInvalidTypeTemplate, ace.AceType),
                            ComHresult.FromWin32(Int32Const.ERROR_INVALID_ACL));
                    }

                    if (type == AclType.Sacl && AdsAccessControlEntry.IsAccessEntry(ace))
                    {
                        throw new DirectoryComException(
                            ExceptionHelper.FormatMessage(AdsiStrings.ErrorSaclAceHasInvalidTypeTemplate, ace.AceType),
                            ComHresult.FromWin32(Int32Const.ERROR_INVALID_ACL));
                    }

                    // Assigning ADS_FLAG_NONE also clears ADS_FLAG_INHERITED_OBJECT_TYPE_PRESENT.
                    // So the next two statements set both GUID properties of such an entry to
                    // null.
                    if (!AdsAccessControlEntry.IsObjectEntry(ace) &&
                        ((ace.Flags & ADS_FLAGTYPE_ENUM.ADS_FLAG_OBJECT_TYPE_PRESENT) != 0))
                    {
                        // The ACE is not an object ACE and the IADsAccessControlEntry::ObjectType
                        // property was assigned with some value
                        // Clear the flag
                        ace.Flags = ADS_FLAGTYPE_ENUM.ADS_FLAG_NONE;
                    }

                    // The GUID properties are canonicalized to braced form when their flag is set
                    // and nulled otherwise. For example, "00112233-4455-6677-8899-aabbccddeeff"
                    // becomes "{00112233-4455-6677-8899-aabbccddeeff}", and an empty string with
                    // the flag set becomes the braced all-zero GUID.
                    ace.ObjectType = ((ace.Flags & ADS_FLAGTYPE_ENUM.ADS_FLAG_OBJECT_TYPE_PRESENT) != 0)
                        ? ParseGuidString(ace.ObjectType)
                        : null;

                    ace.InheritedObjectType = ((ace.Flags & ADS_FLAGTYPE_ENUM.ADS_FLAG_INHERITED_OBJECT_TYPE_PRESENT) !=
                                               0)
                        ? ParseGuidString(ace.InheritedObjectType)
                        : null;

                    // This check runs after the flag cleanup above. So only an entry that still
                    // carries an object type forces the ACL revision to be exactly
                    // ACL_REVISION_DS.
                    if ((ace.Flags & ADS_FLAGTYPE_ENUM.ADS_FLAG_OBJECT_TYPE_PRESENT) != 0 &&
                        acl.AclRevision != Int32Const.ACL_REVISION_DS)
                    {
                        throw new DirectoryComException(
                            ExceptionHelper.FormatMessage(
                                AdsiStrings.ErrorAclWithObjectAceRevisionInvalidTemplate,
                                Int32Const.ACL_REVISION_DS),
                            ComHresult.FromWin32(Int32Const.ERROR_INVALID_ACL));
                    }
                }

                // Sort Dacl entries
                if (type == AclType.Dacl)
                {
                    // Only the DACL is reordered; the SACL keeps its original entry order.
                    SortDacl(acl);
                }
            }

            /// <summary>
            /// Rebuilds the DACL in the order defined by AdsAccessControlEntryComparer. The entries
            /// are captured into an array before the list is emptied, because once AceCount is
            /// reset there would be nothing left to enumerate.
            /// </summary>
            private static void SortDacl(IADsAccessControlList dacl)
            {
                IADsAccessControlEntry[] entries = new IADsAccessControlEntry[dacl.AceCount];
                int i = 0;
                foreach (IADsAccessControlEntry ace in dacl)
                {
                    entries[i++] = ace;
                }

                // Clear all ACEs
                dacl.AceCount = 0;
                // Array.Sort is not a stable sort, so entries that the comparer ranks as equal may
                // change their relative order.
                Array.Sort(entries, AdsAccessControlEntryComparer.Instance);
                for (i = 0; i < entries.Length; ++i)
                {
                    // Re-adding the captured entries one by one fills the now-empty list in sorted
                    // order.
                    dacl.AddAce(entries[i]);
                }
            }

            /// <summary>
            /// Returns the GUID in braced "B" form, or the braced all-zero GUID when the input is
            /// null or empty. Invalid text throws DirectoryComException with CO_E_CLASSSTRING.
            /// </summary>
            private static string ParseGuidString(string str)
            {
                if (string.IsNullOrEmpty(str))
                {
                    return Guid.Empty.ToString("B", CultureInfo.InvariantCulture);
                }

                Guid guid;
                try
                {
                    // The Guid constructor accepts several layouts, with or without braces or
                    // hyphens, so every valid input comes out in one canonical form. Its parse
                    // exception is kept as the inner exception.
                    guid = new Guid(str);
                }
                catch (Exception ex)
                {
                    throw new DirectoryComException(
                        ExceptionHelper.FormatMessage(AdsiStrings.ErrorStringIsNotGuidTemplate, str),
                        CO_E_CLASSSTRING, ex);
                }

                return guid.ToString("B", CultureInfo.InvariantCulture);
            }

            /// <summary>
            /// Tells NormalizeAcl which ACL it is checking, which drives both the allowed entry
            /// kinds and the error messages.
            /// </summary>
            private enum AclType
            {
                Dacl,
                Sacl
            }
        }

        /// <summary>
        /// Handles DN-with-binary values. The property cache holds AdsDNWithBinary objects, while
        /// search results hold DNWithBinary values.
        /// </summary>
        [Serializable]
        private class DNWithBinaryAdsType : AdsType
        {
            public DNWithBinaryAdsType(ADSTYPEENUM type)
                : base(type)
            { }

            public override IEqualityComparer EqualityComparer
            {
                get { return AdsDNWithBinaryEqualityComparer.Instance; }
            }

            public override IComparer Comparer
            {
                get { return AdsDNWithBinaryEqualityComparer.Instance; }
            }

            public override bool IsTypeSuitable(object value)
            {
                if (value == null)
                {
                    return false;
                }

                return value is IADsDNWithBinary;
            }

            public override object Convert(object value, ADSTYPEENUM newType)
            {
                // A same-type conversion builds a new AdsDNWithBinary from the source, so Clone
                // gives back a separate object.
                if (newType == Type)
                {
                    return new AdsDNWithBinary((IADsDNWithBinary)value);
                }

                throw new DirectoryComException(ExceptionHelper.FormatMessage(
                        AdsiStrings.ErrorValueCanNotBeConvertedTypeTemplate,
                        value, newType), E_ADS_CANT_CONVERT_DATATYPE);
            }

            public override string Serialize(object value)
            {
                // Both directions go through AdsDNWithBinary: its ToString writes the text, and
                // its string constructor parses it back.
                return new AdsDNWithBinary((IADsDNWithBinary)value).ToString();
            }

            public override object Deserialize(string source)
            {
                return new AdsDNWithBinary(source);
            }

            /// <summary>
            /// An AdsDNWithBinary passes through unchanged. Anything else must be a DNWithBinary,
            /// or the cast throws.
            /// </summary>
            public override object PrepareForPropertyCache(object source)
            {
                if (source is AdsDNWithBinary)
                {
                    return source;
                }

                return new AdsDNWithBinary((DNWithBinary)source);
            }

            /// <summary>
            /// A DNWithBinary passes through. An IADsDNWithBinary is split into its DN and its
            /// BinaryValue, which must be a byte[] for the cast to succeed.
            /// </summary>
            public override object PrepareForSearchResult(object source)
            {
                if (source is DNWithBinary)
                {
                    return source;
                }

                IADsDNWithBinary value = source as IADsDNWithBinary;
                if (value != null)
                {
                    return new DNWithBinary(value.DNString, (byte[])value.BinaryValue);
                }

                return base.PrepareForSearchResult(source);
            }
        }

        /// <summary>
        /// Mirrors the DN-with-binary handler for DN-with-string values: AdsDNWithString is the
        /// cache form and DNWithString is the search-result form.
        /// </summary>
        [Serializable]
        private class DNWithStringAdsType : AdsType
        {
            public DNWithStringAdsType(ADSTYPEENUM type)
                : base(type)
            { }

            public override IEqualityComparer EqualityComparer
            {
                get { return AdsDNWithStringEqualityComparer.Instance; }
            }

            public override IComparer Comparer
            {
                get { return AdsDNWithStringEqualityComparer.Instance; }
            }

            public override bool IsTypeSuitable(object value)
            {
                if (value == null)
                {
                    return false;
                }

                return value is IADsDNWithString;
            }

            public override object Convert(object value, ADSTYPEENUM newEnum)
            {
                // A same-type conversion builds a new AdsDNWithString from the source, so Clone
                // gives back a separate object.
                if (newEnum == Type)
                {
                    return new AdsDNWithString((IADsDNWithString)value);
                }

                throw new DirectoryComException(ExceptionHelper.FormatMessage(
                        AdsiStrings.ErrorValueCanNotBeConvertedTypeTemplate,
                        value, newEnum), E_ADS_CANT_CONVERT_DATATYPE);
            }

            public override string Serialize(object value)
            {
                // Both directions go through AdsDNWithString: its ToString writes the text, and
                // its string constructor parses it back.
                return new AdsDNWithString((IADsDNWithString)value).ToString();
            }

            public override object Deserialize(string source)
            {
                return new AdsDNWithString(source);
            }

            /// <summary>
            /// An AdsDNWithString passes through unchanged. Anything else must be a DNWithString,
            /// or the cast throws.
            /// </summary>
            public override object PrepareForPropertyCache(object source)
            {
                if (source is AdsDNWithString)
                {
                    return source;
                }

                return new AdsDNWithString((DNWithString)source);
            }

            /// <summary>
            /// A DNWithString passes through. An IADsDNWithString is rebuilt from its DN and string
            /// parts, and any other input is returned unchanged by the base method.
            /// </summary>
            public override object PrepareForSearchResult(object source)
            {
                if (source is DNWithString)
                {
                    return source;
                }

                IADsDNWithString value = source as IADsDNWithString;
                if (value != null)
                {
                    return new DNWithString(value.DNString, value.StringValue);
                }

                return base.PrepareForSearchResult(source);
            }
        }

        /// <summary>
        /// Returned for enum members that have no dedicated handler. Every overridden member,
        /// including both comparer getters, throws NotSupportedException, while the inherited
        /// PrepareFor hooks still pass values through.
        /// </summary>
        [Serializable]
        private class NotSupportedAdsType : AdsType
        {
            public NotSupportedAdsType(ADSTYPEENUM type)
                : base(type)
            { }

            public override IEqualityComparer EqualityComparer
            {
                get { throw new NotSupportedException(); }
            }

            public override IComparer Comparer
            {
                get { throw new NotSupportedException(); }
            }

            public override bool IsTypeSuitable(object value)
            {
                throw new NotSupportedException();
            }

            public override object Convert(object value, ADSTYPEENUM newType)
            {
                throw new NotSupportedException();
            }

            public override string Serialize(object value)
            {
                throw new NotSupportedException();
            }

            public override object Deserialize(string source)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Stands for attributes that have no value, so it deals only in null.
        /// </summary>
        [Serializable]
        private class UnknownAdsType : AdsType
        {
            public UnknownAdsType(ADSTYPEENUM type)
                : base(type)
            { }

            public override IEqualityComparer EqualityComparer
            {
                get { return EqualityComparer<object>.Default; }
            }

            public override IComparer Comparer
            {
                get { return Comparer<object>.Default; }
            }

            public override bool IsTypeSuitable(object value)
            {
                // Returns true only for null, which is why GetAdsType can map unrecognized values
                // here and have them reported as unsuitable.
                return value == null;
            }

            public override object Convert(object value, ADSTYPEENUM newType)
            {
                // Empty atributes returned by IADsPropertyList or DirectorySearcher are handled as 
                // ADS_UNKNOWN properties, the value itself will be null
                if (newType == Type)
                {
                    return value;
                }

                throw new DirectoryComException(ExceptionHelper.FormatMessage(
                        AdsiStrings.ErrorValueCanNotBeConvertedTypeTemplate,
                        value, newType), E_ADS_CANT_CONVERT_DATATYPE);
            }

            public override string Serialize(object value)
            {
                // value may be null for ADSTYPE_UNKNOWN
                if (value == null)
                {
                    return String.Empty;
                }

                throw new NotSupportedException();
            }

            public override object Deserialize(string source)
            {
                // Accepts the empty string written by Serialize for a null value. Any other text
                // cannot be interpreted and throws NotSupportedException.
                if (string.IsNullOrEmpty(source))
                {
                    return null;
                }

                throw new NotSupportedException();
            }
        }

        #endregion
    }
}
