/*
 * Defines the base for attribute value syntaxes. Each syntax converts values between user input,
 * LDAP wire values, LDAP filter text and display strings, and the static members provide a shared
 * set of syntax instances. Public entry points first normalize input through the abstract FromAny,
 * ToLdap or FromLdap and then hand the result to ToStringCore, ToDisplayStringCore or the
 * Transform escaping helpers. Most instances are static readonly fields built once at type
 * initialization, and the enumeration and flag syntaxes are filled in by private factory methods
 * that pair numeric values with names or resource ids. The DN-based syntaxes depend on a service
 * context, so only CreateAll can produce them and GetSyntax returns null for them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Directory.Schema.Syntaxes;
using Daldalio.Adaxes.Directory.Schema.Syntaxes.Dto;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Schema
{
    /// <summary>
    /// Derived classes supply the identity (Type and GetAdsTypeEnum) and the four conversions. The
    /// base composes those conversions into the string, display and filter operations, and offers
    /// parsing helpers that report failure through a bool instead of throwing.
    /// </summary>
    public abstract class Syntax
    {
        #region Public Interface

        /// <summary>
        /// TryParseTimestamp compares this text case-insensitively and maps it to long.MaxValue, so
        /// "Never" and "NEVER" also match.
        /// </summary>
        internal const string NeverString = "never";
        /// <summary>
        /// TryParseTimestamp compares this text case-insensitively and maps it to 0.
        /// </summary>
        internal const string UnspecifiedString = "unspecified";

        /// <summary>
        /// Identifies the syntax. ToDto copies it into the DTO, and GetSyntax maps the same
        /// enumeration back to a shared instance.
        /// </summary>
        public abstract SyntaxType Type { get; }

        /// <summary>
        /// Defaults to true, so a derived syntax must override it to report that its values are not
        /// meant to be read as text.
        /// </summary>
        public virtual bool IsHumanReadable
        {
            get { return true; }
        }

        /// <summary>
        /// Resolved on every read from the enumeration that the derived class returns. Nothing is
        /// cached in this class.
        /// </summary>
        public AdsType AdsType
        {
            get { return AdsType.GetAdsType(this.GetAdsTypeEnum()); }
        }

        /// <summary>
        /// The base version compares by the ADS type. A derived syntax overrides it when its values
        /// need a different ordering.
        /// </summary>
        public virtual IComparer ValueComparer
        {
            get { return AdsType.Comparer; }
        }

        /// <summary>
        /// Supplies the ADSI type code that the AdsType property resolves. Each concrete syntax
        /// must return one.
        /// </summary>
        protected abstract ADSTYPEENUM GetAdsTypeEnum();

        #endregion

        #region Internal/Public Interface

        /// <summary>
        /// The static fields below are initialized in declaration order during type initialization,
        /// and every caller shares the same instance. The factory methods called further down build
        /// their syntaxes from literal tables and read none of these fields, so the order does not
        /// affect them.
        /// </summary>
        internal static readonly UnknownSyntax Unknown = new UnknownSyntax();
        internal static readonly BinarySyntax Binary = new BinarySyntax();
        internal static readonly BooleanSyntax Boolean = new BooleanSyntax();
        /// <summary>
        /// Date and UtcTime share one class and differ only in the DateTimeFormat passed in.
        /// GetSyntax and GetSyntaxForValue only ever return Date.
        /// </summary>
        internal static readonly DateTimeSyntax Date = new DateTimeSyntax(DateTimeFormat.Date);
        internal static readonly DateTimeSyntax UtcTime = new DateTimeSyntax(DateTimeFormat.UtcTime);
        internal static readonly DNWithStringSyntax DNWithString = new DNWithStringSyntax();
        internal static readonly DNWithBinarySyntax DNWithBinary = new DNWithBinarySyntax();
        internal static readonly GuidSyntax Guid = new GuidSyntax();
        internal static readonly Int32Syntax Int32 = new Int32Syntax();
        internal static readonly Int32QuantifiedSizeSyntax Int32QuantifiedSize = new Int32QuantifiedSizeSyntax();
        /// <summary>
        /// The two instances share one class and are told apart by the SyntaxType passed to the
        /// constructor, which tells them whether the stored number counts seconds or days.
        /// </summary>
        internal static readonly Int32PeriodAsDaysSyntax Int32PeriodSecondsAsDays = new Int32PeriodAsDaysSyntax(SyntaxType.Int32PeriodSecondsAsDays);
        internal static readonly Int32PeriodAsDaysSyntax Int32PeriodDaysAsDays = new Int32PeriodAsDaysSyntax(SyntaxType.Int32PeriodDaysAsDays);
        internal static readonly Int64Syntax Int64 = new Int64Syntax();
        internal static readonly Int64QuantifiedSizeSyntax Int64QuantifiedSize = new Int64QuantifiedSizeSyntax();
        internal static readonly SidSyntax Sid = new SidSyntax();
        internal static readonly SecurityDescriptorSyntax SecurityDescriptor = new SecurityDescriptorSyntax();
        /// <summary>
        /// The plain string syntaxes are all StringSyntax and differ only in their SyntaxType.
        /// Their conversion rules therefore come from that one class.
        /// </summary>
        internal static readonly StringSyntax CaseExactString = new StringSyntax(SyntaxType.CaseExactString);
        internal static readonly StringSyntax String = new StringSyntax(SyntaxType.String);
        internal static readonly StringSyntax PrintableString = new StringSyntax(SyntaxType.PrintableString);
        internal static readonly StringSyntax NumericString = new StringSyntax(SyntaxType.NumericString);
        internal static readonly StringPasswordSyntax StringPassword = new StringPasswordSyntax();
        internal static readonly StringSyntax Phone = new StringSyntax(SyntaxType.Phone);
        internal static readonly StringSyntax Email = new StringSyntax(SyntaxType.Email);
        internal static readonly CountrySyntax Country = new CountrySyntax();
        internal static readonly StringSyntax Username = new StringSyntax(SyntaxType.Username);
        internal static readonly StringSyntax SamAccountName = new StringSyntax(SyntaxType.SamAccountName);
        internal static readonly StringSyntax M365Licenses = new StringSyntax(SyntaxType.M365Licenses);
        internal static readonly StringSyntax MembershipRules = new StringSyntax(SyntaxType.MembershipRules);
        internal static readonly StringSyntax RecurrencePattern = new StringSyntax(SyntaxType.RecurrencePattern);
        internal static readonly StringSyntax LogonWorkstations = new StringSyntax(SyntaxType.LogonWorkstations);
        internal static readonly TimestampSyntax Timestamp = new TimestampSyntax();
        internal static readonly AccountExpiresSyntax AccountExpires = new AccountExpiresSyntax();
        internal static readonly ImageSyntax Image = new ImageSyntax();
        internal static readonly UserParametersSyntax UserParameters = new UserParametersSyntax();
        internal static readonly LogonHoursSyntax LogonHours = new LogonHoursSyntax();
        internal static readonly UnicodePwdSyntax UnicodePwd = new UnicodePwdSyntax();
        internal static readonly DistinguishedNameSyntax DistinguishedName = new DistinguishedNameSyntax();
        internal static readonly GroupTypeSyntax GroupType = new GroupTypeSyntax();
        internal static readonly AzureADGroupTypeSyntax AzureADGroupType = new AzureADGroupTypeSyntax();
        /// <summary>
        /// The enumeration and flag syntaxes from here down are built by the private Create methods
        /// at the end of this class. Their tables are fixed once the type is initialized.
        /// </summary>
        internal static readonly Int32FlagsSyntax UserAccountControl = CreateUserAccountControlSyntax();
        internal static readonly Int32EnumSyntax ExchangeRecipientDisplayType = CreateExchangeRecipientDisplayType();
        internal static readonly Int32EnumSyntax GroupVisibility = CreateGroupVisibility();
        internal static readonly Int32FlagsSyntax InstanceType = CreateInstanceType();
        internal static readonly Int32EnumSyntax MachineRole = CreateMachineRole();
        internal static readonly Int32FlagsSyntax SystemFlags = CreateSystemFlags();
        internal static readonly Int32FlagsSyntax SupportedEncryptionTypes = CreateSupportedEncryptionTypes();
        internal static readonly Int32EnumSyntax SamAccountType = CreateSamAccountType();
        internal static readonly Int32FlagsSyntax UserAccountControlComputed = CreateUserAccountControlComputed();
        internal static readonly Int32EnumSyntax DirectoryType = CreateDirectoryType();
        internal static readonly Int32EnumSyntax MembershipType = CreateMembershipType();
        internal static readonly Int32EnumSyntax DelegatedMsaState = CreateDelegatedMsaState();
        internal static readonly Int32EnumSyntax ApprovalRequestState = CreateApprovalRequestState();
        internal static readonly Int64EnumSyntax ExchangeRecipientTypeDetails = CreateExchangeRecipientTypeDetails();
        internal static readonly Int64FlagsSyntax ExchangeRemoteRecipientType = CreateExchangeRemoteRecipientType();

        /// <summary>
        /// The base value is 0. Derived syntaxes may override it. No code shown here reads it.
        /// </summary>
        internal virtual int Options { get { return 0; } }

        /// <summary>
        /// Returns each shared static instance in one array, together with three DN syntaxes that
        /// are built anew on every call and bound to serviceContext. Callers therefore get fresh DN
        /// objects per call but the same objects for everything else.
        /// </summary>
        public static Syntax[] CreateAll(IAdmServiceContext serviceContext)
        {
            return new Syntax[]
            {
                Unknown,
                Binary,
                Boolean,
                Date,
                UtcTime,
                new DNSyntax(SyntaxType.DN, serviceContext),
                new DNSyntax(SyntaxType.SystemDN, serviceContext),
                new MailboxDatabaseDNSyntax(serviceContext),
                DistinguishedName,
                DNWithString,
                DNWithBinary,
                Guid,
                Int32,
                Int32QuantifiedSize,
                Int32PeriodSecondsAsDays,
                Int32PeriodDaysAsDays,
                Int64,
                Int64QuantifiedSize,
                Sid,
                SecurityDescriptor,
                CaseExactString,
                String,
                PrintableString,
                NumericString,
                Phone,
                Email,
                Country,
                Username,
                SamAccountName,
                M365Licenses,
                MembershipRules,
                RecurrencePattern,
                LogonWorkstations,
                Timestamp,
                AccountExpires,
                Image,
                UserParameters,
                LogonHours,
                UnicodePwd,
                StringPassword,
                GroupType,
                AzureADGroupType,
                UserAccountControl,
                ExchangeRecipientDisplayType,
                GroupVisibility,
                InstanceType,
                MachineRole,
                SystemFlags,
                SupportedEncryptionTypes,
                SamAccountType,
                UserAccountControlComputed,
                DirectoryType,
                MembershipType,
                DelegatedMsaState,
                ApprovalRequestState,
                ExchangeRecipientTypeDetails,
                ExchangeRemoteRecipientType
            };
        }

        /// <summary>
        /// The checks run in a fixed order and the first match wins. For example, 42 gives Int32
        /// and 42L gives Int64. A DateTime gives Date, never UtcTime. A Guid or any other unmatched
        /// type gives Unknown, or a NotSupportedException when throwIfNotSupported is true. A null
        /// value always throws, whatever the flag says.
        /// </summary>
        public static Syntax GetSyntaxForValue(object value, bool throwIfNotSupported)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            if (value is string)
                return String;

            if (value is byte[])
                return Binary;

            if (value is DateTime)
                return Date;

            if (value is bool)
                return Boolean;

            if (value is int)
                return Int32;

            // Both the ADSI large-integer COM wrapper and a plain long map to the 64-bit syntax,
            // so callers do not have to unwrap the COM value first.
            if (value is Interop.Adsi.DataTypes.IADsLargeInteger || value is long)
                return Int64;

            // Both the ADSI COM interface and the LDAP class are accepted, so values read through
            // either access path get the same syntax.
            if (value is Interop.Adsi.DataTypes.IADsDNWithBinary || value is Ldap.DNWithBinary)
                return DNWithBinary;

            if (value is Interop.Adsi.DataTypes.IADsDNWithString || value is Ldap.DNWithString)
                return DNWithString;

            // Only reached when no type check above matched.
            if (throwIfNotSupported)
                throw new NotSupportedException();

            return Syntax.Unknown;
        }

        /// <summary>
        /// Maps an enumeration value back to its shared instance. Returns null for the three DN
        /// kinds, because they exist only as context-bound objects from CreateAll, and also returns
        /// null for any value not listed. Callers must check for null.
        /// </summary>
        public static Syntax GetSyntax(SyntaxType syntaxType)
        {
            switch (syntaxType)
            {
                case SyntaxType.Unknown:
                    return Syntax.Unknown;
                case SyntaxType.Binary:
                    return Syntax.Binary;
                case SyntaxType.Boolean:
                    return Syntax.Boolean;
                // The general DateTime type maps to the Date instance. No case here returns
                // UtcTime.
                case SyntaxType.DateTime:
                    return Syntax.Date;
                case SyntaxType.DN:
                case SyntaxType.SystemDN:
                case SyntaxType.MailboxDatabaseDN:
                    // Not supported.
                    return null;
                case SyntaxType.String:
                    return Syntax.String;
                case SyntaxType.Int32:
                    return Syntax.Int32;
                case SyntaxType.Int64:
                    return Syntax.Int64;
                case SyntaxType.DNWithString:
                    return Syntax.DNWithString;
                case SyntaxType.DNWithBinary:
                    return Syntax.DNWithBinary;
                case SyntaxType.SecurityDescriptor:
                    return Syntax.SecurityDescriptor;
                case SyntaxType.Sid:
                    return Syntax.Sid;
                case SyntaxType.Image:
                    return Syntax.Image;
                case SyntaxType.Guid:
                    return Syntax.Guid;
                case SyntaxType.LogonHours:
                    return Syntax.LogonHours;
                case SyntaxType.UnicodePwd:
                    return Syntax.UnicodePwd;
                case SyntaxType.DistinguishedName:
                    return Syntax.DistinguishedName;
                case SyntaxType.CaseExactString:
                    return Syntax.CaseExactString;
                case SyntaxType.PrintableString:
                    return Syntax.PrintableString;
                case SyntaxType.NumericString:
                    return Syntax.NumericString;
                case SyntaxType.UserParameters:
                    return Syntax.UserParameters;
                case SyntaxType.StringPassword:
                    return Syntax.StringPassword;
                case SyntaxType.Phone:
                    return Syntax.Phone;
                case SyntaxType.Email:
                    return Syntax.Email;
                case SyntaxType.Country:
                    return Syntax.Country;
                case SyntaxType.Username:
                    return Syntax.Username;
                case SyntaxType.SamAccountName:
                    return Syntax.SamAccountName;
                case SyntaxType.M365Licenses:
                    return Syntax.M365Licenses;
                case SyntaxType.MembershipRules:
                    return Syntax.MembershipRules;
                case SyntaxType.RecurrencePattern:
                    return Syntax.RecurrencePattern;
                case SyntaxType.LogonWorkstations:
                    return Syntax.LogonWorkstations;
                case SyntaxType.Int32QuantifiedSize:
                    return Syntax.Int32QuantifiedSize;
                case SyntaxType.Int32PeriodSecondsAsDays:
                    return Syntax.Int32PeriodSecondsAsDays;
                case SyntaxType.UserAccountControl:
                    return Syntax.UserAccountControl;
                case SyntaxType.GroupType:
                    return Syntax.GroupType;
                case SyntaxType.ExchangeRecipientDisplayType:
                    return Syntax.ExchangeRecipientDisplayType;
                case SyntaxType.AzureADGroupType:
                    return Syntax.AzureADGroupType;
                case SyntaxType.GroupVisibility:
                    return Syntax.GroupVisibility;
                case SyntaxType.InstanceType:
                    return Syntax.InstanceType;
                case SyntaxType.MachineRole:
                    return Syntax.MachineRole;
                case SyntaxType.SystemFlags:
                    return Syntax.SystemFlags;
                case SyntaxType.SupportedEncryptionTypes:
                    return Syntax.SupportedEncryptionTypes;
                case SyntaxType.SamAccountType:
                    return Syntax.SamAccountType;
                case SyntaxType.UserAccountControlComputed:
                    return Syntax.UserAccountControlComputed;
                case SyntaxType.DirectoryType:
                    return Syntax.DirectoryType;
                case SyntaxType.MembershipType:
                    return Syntax.MembershipType;
                case SyntaxType.Int32PeriodDaysAsDays:
                    return Syntax.Int32PeriodDaysAsDays;
                case SyntaxType.DelegatedMsaState:
                    return Syntax.DelegatedMsaState;
                case SyntaxType.ApprovalRequestState:
                    return Syntax.ApprovalRequestState;
                case SyntaxType.Int64QuantifiedSize:
                    return Syntax.Int64QuantifiedSize;
                case SyntaxType.Timestamp:
                    return Syntax.Timestamp;
                case SyntaxType.ExchangeRecipientTypeDetails:
                    return Syntax.ExchangeRecipientTypeDetails;
                case SyntaxType.ExchangeRemoteRecipientType:
                    return Syntax.ExchangeRemoteRecipientType;
                case SyntaxType.AccountExpires:
                    return Syntax.AccountExpires;
                // Unlisted values, including any added to SyntaxType later, end up here. Extending
                // the enumeration means adding a case here as well as a field and an entry in
                // CreateAll.
                default:
                    return null;
            }
        }

        /// <summary>
        /// This method does no null check of its own. Handling of null value or context is left to
        /// the derived FromAny and ToStringCore. The value is normalized first so that ToStringCore
        /// only ever sees the syntax's own representation.
        /// </summary>
        public string ToString(object value, LocalizationContext context)
        {
            object object_value = FromAny(value, context);
            return ToStringCore(object_value, context);
        }

        /// <summary>
        /// Unlike ToString, this method rejects null up front. It then goes through
        /// ToDisplayStringCore, which by default falls back to ToStringCore, so the display form
        /// matches ToString unless a derived syntax overrides it.
        /// </summary>
        public string ToDisplayString(object value, LocalizationContext context)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            if (context == null)
                throw new ArgumentNullException("context");

            object object_value = FromAny(value, context);
            return ToDisplayStringCore(object_value, context);
        }

        /// <summary>
        /// Null, an empty byte array and an empty string all become the filter token \00. Other
        /// binary values become hex escapes, other strings are escaped with escapeOptions, and
        /// anything else uses its ToString.
        /// </summary>
        public string ToLdapFilter(object value, EscapeLdapFilterOptions escapeOptions = EscapeLdapFilterOptions.None)
        {
            if (value == null)
                return @"\00";

            object object_value;
            // Any failure in ToLdap is swallowed and the raw input is used instead. A value the
            // syntax cannot convert, such as a partial string typed into a search, still produces
            // a filter.
            try
            {
                object_value = ToLdap(value);
            }
            catch (Exception)
            {
                object_value = value;
            }

            var bytes = object_value as byte[];
            if (bytes != null)
            {
                // Special, empty binary value.
                if (bytes.Length == 0)
                    return @"\00";

                // Binary values are emitted byte by byte in hex form, so they need no further
                // character escaping.
                return Transform.ToRfc2254HexString(bytes);
            }

            var str = object_value as string;
            if (str != null)
            {
                // Special, empty string value.
                if (string.IsNullOrEmpty(str))
                    return @"\00";

                // escapeOptions is applied only on this path. Binary and other values ignore it.
                return Transform.EscapeLdapFilterValue(str, escapeOptions);
            }

            // Values that are neither binary nor string after conversion are formatted from the
            // converted value with its default ToString.
            return object_value.ToString();
        }

        /// <summary>
        /// Reverses ToLdapFilter for string input. The text is unescaped and then passed through
        /// FromLdap, so the result has the same form as a value read from the directory.
        /// </summary>
        public virtual object FromLdapFilter(string filterValue)
        {
            // S.DS expects that the special symbols '\' and '00' are
            // NOT escaped. So they will be unescaped here if needed.
            const bool escapeSpecialOnlyZero = true;
            // With this flag set, the unescape keeps the result in the form that the comment above
            // says S.DS expects.
            string unescaped = Transform.UnescapeLdapFilterValue(filterValue, escapeSpecialOnlyZero);

            return FromLdap(unescaped);
        }

        /// <summary>
        /// The base DTO carries only the Type. Syntaxes with extra settings, such as the
        /// enumeration and flag tables, would have to override this to send them.
        /// </summary>
        public virtual SyntaxDto ToDto()
        {
            return new SyntaxDto { SyntaxType = Type };
        }

        #endregion

        #region Derived Class Interface

        /// <summary>
        /// Normalizes any accepted input into the syntax's canonical in-memory value. ToString and
        /// ToDisplayString depend on it before formatting.
        /// </summary>
        public abstract object FromAny(object value, LocalizationContext context);

        /// <summary>
        /// Converts a canonical value into the form written to the directory. ToLdapFilter relies
        /// on the result being a byte array or a string to choose how to escape it.
        /// </summary>
        public abstract object ToLdap(object value);

        /// <summary>
        /// Converts a value read from the directory, or unescaped filter text, into the canonical
        /// value.
        /// </summary>
        public abstract object FromLdap(object value);

        /// <summary>
        /// Receives a value that has already passed through FromAny.
        /// </summary>
        protected abstract string ToStringCore(object value, LocalizationContext context);

        #endregion

        #region Derived Class Helpers

        /// <summary>
        /// A string is returned unchanged and a byte array is decoded as UTF-8, so the bytes 0x41
        /// 0x42 give "AB". Null raises ArgumentNullException and any other type raises
        /// InvalidCastException.
        /// </summary>
        protected static string LdapValueToString(object value)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            var as_string = value as string;
            if (as_string != null)
                return as_string;

            var as_bytes = value as byte[];
            if (as_bytes != null)
                return Encoding.UTF8.GetString(as_bytes);

            throw CreateCanNotConvertException(value.GetType(), typeof(string));
        }

        /// <summary>
        /// Mirrors LdapValueToString. A byte array is returned as the same array, not a copy, and a
        /// string is encoded as UTF-8. Null and other types throw in the same way.
        /// </summary>
        protected static byte[] LdapValueToByteArray(object value)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            var as_bytes = value as byte[];
            if (as_bytes != null)
                return as_bytes;

            var as_string = value as string;
            if (as_string != null)
                return Encoding.UTF8.GetBytes(as_string);

            throw CreateCanNotConvertException(value.GetType(), typeof(byte[]));
        }

        /// <summary>
        /// The default ignores any display-only formatting and reuses ToStringCore, but first
        /// insists on a context, because ToDisplayString promises one.
        /// </summary>
        protected virtual string ToDisplayStringCore(object value, LocalizationContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            return ToStringCore(value, context);
        }

        /// <summary>
        /// The two keyword strings are handled before numeric parsing. For example, "NEVER" gives
        /// long.MaxValue and "unspecified" gives 0. "123" and non-string values go through
        /// TryParseInt64, so a null value still throws there.
        /// </summary>
        protected static bool TryParseTimestamp(object value, IFormatProvider format, out long result)
        {
            var text = value as string;
            if (text != null)
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(text, NeverString))
                {
                    result = long.MaxValue;
                    return true;
                }

                if (StringComparer.OrdinalIgnoreCase.Equals(text, UnspecifiedString))
                {
                    result = 0;
                    return true;
                }
            }

            return TryParseInt64(value, format, out result);
        }

        /// <summary>
        /// A DateTime is returned directly. If its Kind is Unspecified it is relabeled as UTC
        /// without shifting the clock value, while Local and Utc values keep their Kind. A string
        /// uses the three-step string parser. Any other type goes through Convert.ToDateTime, and a
        /// failure there gives false and DateTime.MinValue.
        /// </summary>
        protected static bool TryParseDateTime(object value, IFormatProvider format, out DateTime result)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            if (value is DateTime)
            {
                DateTime timestamp = (DateTime)value;
                result = timestamp;
                // SpecifyKind only changes the label, so the same wall-clock time is then read as
                // UTC. Removing this would leave later conversions to treat the value as local or
                // unspecified.
                if (result.Kind == DateTimeKind.Unspecified)
                    result = DateTime.SpecifyKind(result, DateTimeKind.Utc);

                return true;
            }

            try
            {
                var text = value as string;
                if (text != null)
                    return TryParseDateTimeString(text, format, out result);

                // Handles objects such as numbers that IConvertible can turn into a DateTime.
                // Types that cannot be converted throw and are caught below.
                result = Convert.ToDateTime(value, format);
                return true;
            }
            catch (Exception)
            {
                result = DateTime.MinValue;
                return false;
            }
        }

        /// <summary>
        /// Tries three formats in order and stops at the first success: culture-aware parsing with
        /// format, where strings without a zone are taken as local time, then LDAP generalized
        /// time, then UTC time. The order matters for a string that more than one parser accepts.
        /// Null or empty input returns false with DateTime.MinValue.
        /// </summary>
        protected internal static bool TryParseDateTimeString(string dateString, IFormatProvider format, out DateTime result)
        {
            if (!string.IsNullOrEmpty(dateString))
            {
                // Localized (or culture-specific) date.
                if (DateTime.TryParse(dateString, format, DateTimeStyles.AssumeLocal, out result))
                    return true;

                // Or Standard LDAP date-time format.
                if (Transform.TryParseGeneralizedTime(dateString, out result))
                    return true;

                // Or a UTC time string
                if (Transform.TryParseUtcTime(dateString, out result))
                    return true;
            }

            result = DateTime.MinValue;
            return false;
        }

        /// <summary>
        /// A boxed long is returned directly. Other values go through Convert.ToInt64, so numeric
        /// strings are parsed with the culture in format and 2.5 rounds to 2 by banker's rounding.
        /// Text that does not parse or a value out of range is caught and gives false with result
        /// 0. Null throws instead of returning false.
        /// </summary>
        protected static bool TryParseInt64(object value, IFormatProvider format, out long result)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            if (value is long)
            {
                long number = (long)value;
                result = number;
                return true;
            }

            try
            {
                result = Convert.ToInt64(value, format);
                return true;
            }
            catch (Exception)
            {
                result = 0;
                return false;
            }
        }

        /// <summary>
        /// The exception is only built here, and callers are responsible for throwing it. The
        /// message uses the culture of the current LocalizationContext, not the culture of the
        /// operation's context.
        /// </summary>
        protected static InvalidCastException CreateCanNotConvertException(Type sourceType, Type targetType)
        {
            return new InvalidCastException(string.Format(LocalizationContext.Current.CultureInfo, Strings.ErrorCanNotConvertTypeTemplate, sourceType, targetType));
        }

        /// <summary>
        /// Uses literal names instead of resource ids. The descriptors are not sorted by bit, and
        /// each one covers a single bit. For example, a value of 0x202 has both Disabled (0x2) and
        /// NormalAccount (0x200) set.
        /// </summary>
        private static Int32FlagsSyntax CreateUserAccountControlSyntax()
        {
            return new Int32FlagsSyntax(
                                        SyntaxType.UserAccountControl,
                                        new FlagDescriptor<Int32>(0x00000040, "CannotChangePassword"),
                                        new FlagDescriptor<Int32>(0x00010000, "PasswordNeverExpires"),
                                        new FlagDescriptor<Int32>(0x00000080, "AllowReversiblePasswordEncryption"),
                                        new FlagDescriptor<Int32>(0x00000002, "Disabled"),
                                        new FlagDescriptor<Int32>(0x00040000, "SmartcardLogonRequired"),
                                        new FlagDescriptor<Int32>(0x00100000, "AccountNotDelegated"),
                                        new FlagDescriptor<Int32>(0x00200000, "UseDesEncryptionTypes"),
                                        new FlagDescriptor<Int32>(0x00400000, "DontRequireKerberosPreAuth"),
                                        new FlagDescriptor<Int32>(0x00000020, "PasswordNotRequired"),
                                        new FlagDescriptor<Int32>(0x00000010, "AccountLocked"),
                                        new FlagDescriptor<Int32>(0x00000200, "NormalAccount"),
                                        new FlagDescriptor<Int32>(0x00000001, "LogonScript"),
                                        new FlagDescriptor<Int32>(0x00000008, "HomeDirectoryRequired"),
                                        new FlagDescriptor<Int32>(0x00000100, "TempDuplicateAccount"),
                                        new FlagDescriptor<Int32>(0x00000800, "InterdomainTrustAccount"),
                                        new FlagDescriptor<Int32>(0x00001000, "WorkstationTrustAccount"),
                                        new FlagDescriptor<Int32>(0x00002000, "ServerTrustAccount"),
                                        new FlagDescriptor<Int32>(0x00020000, "MNSLogonAccount"),
                                        new FlagDescriptor<Int32>(0x00080000, "TrustedForDelegation"),
                                        new FlagDescriptor<Int32>(0x00800000, "PasswordExpired"),
                                        new FlagDescriptor<Int32>(0x01000000, "TrustedToAuthForDelegation"),
                                        new FlagDescriptor<Int32>(0x02000000, "NoAuthDataRequired"),
                                        new FlagDescriptor<Int32>(0x04000000, "PartialSecretsAccount")
                                        );
        }

        private static Int32EnumSyntax CreateExchangeRecipientDisplayType()
        {
            // Keys are exact values, not bit masks. The negative entries are 32-bit values with
            // the top bit set, written as signed ints. For example, -2147483642 is 0x80000006 and
            // -1073741818 is 0xC0000006. Values absent from the table, such as 9, have no entry.
            return new Int32EnumSyntax(SyntaxType.ExchangeRecipientDisplayType, new Dictionary<int, InjectableResourceId>
            {
                { 0, InjectableResourceId.RecipientDisplayTypeMailboxUser },
                { 1, InjectableResourceId.RecipientDisplayTypeDistributionGroup },
                { 2, InjectableResourceId.RecipientDisplayTypePublicFolder },
                { 3, InjectableResourceId.RecipientDisplayTypeDynamicDistributionGroup },
                { 4, InjectableResourceId.RecipientDisplayTypeOrganization },
                { 5, InjectableResourceId.RecipientDisplayTypePrivateDistributionList },
                { 6, InjectableResourceId.RecipientDisplayTypeRemoteMailUser },
                { 7, InjectableResourceId.RecipientDisplayTypeConferenceRoomMailbox },
                { 8, InjectableResourceId.RecipientDisplayTypeEquipmentMailbox },
                { 10, InjectableResourceId.RecipientDisplayTypeArbitrationMailbox },
                { 11, InjectableResourceId.RecipientDisplayTypeMailboxPlan },
                { 12, InjectableResourceId.RecipientDisplayTypeLinkedUser },
                { 15, InjectableResourceId.RecipientDisplayTypeRoomList },
                { 16, InjectableResourceId.RecipientDisplayTypeTeamMailboxUser },
                { 17, InjectableResourceId.RecipientDisplayTypeGroupMailboxUser },
                { 18, InjectableResourceId.RecipientDisplayTypeSchedulingMailbox },
                { 0x40000000, InjectableResourceId.RecipientDisplayTypeACLableMailboxUser },
                { 0x40000006, InjectableResourceId.RecipientDisplayTypeACLableRemoteMailUser },
                { 0x40000009, InjectableResourceId.RecipientDisplayTypeSecurityDistributionGroup },
                { 0x40000010, InjectableResourceId.RecipientDisplayTypeACLableTeamMailboxUser },
                { -2147483642, InjectableResourceId.RecipientDisplayTypeSyncedMailboxUser },
                { -2147483391, InjectableResourceId.RecipientDisplayTypeSyncedUDGasUDG },
                { -2147483386, InjectableResourceId.RecipientDisplayTypeSyncedUDGasContact },
                { -2147483130, InjectableResourceId.RecipientDisplayTypeSyncedPublicFolder },
                { -2147482874, InjectableResourceId.RecipientDisplayTypeSyncedDynamicDistributionGroup },
                { -2147482106, InjectableResourceId.RecipientDisplayTypeSyncedRemoteMailUser },
                { -2147481850, InjectableResourceId.RecipientDisplayTypeSyncedConferenceRoomMailbox },
                { -2147481594, InjectableResourceId.RecipientDisplayTypeSyncedEquipmentMailbox },
                { -2147481343, InjectableResourceId.RecipientDisplayTypeSyncedUSGasUDG },
                { -2147481338, InjectableResourceId.RecipientDisplayTypeSyncedUSGasContact },
                { -2147479546, InjectableResourceId.RecipientDisplayTypeSyncedTeamMailboxUser },
                { -1073741818, InjectableResourceId.RecipientDisplayTypeACLableSyncedMailboxUser },
                { -1073740282, InjectableResourceId.RecipientDisplayTypeACLableSyncedRemoteMailUser },
                { -1073739514, InjectableResourceId.RecipientDisplayTypeACLableSyncedUSGasContact },
                { -1073739511, InjectableResourceId.RecipientDisplayTypeSyncedUSGasUSG },
                { -1073737722, InjectableResourceId.RecipientDisplayTypeACLableSyncedTeamMailboxUser },
            });
        }

        private static Int32EnumSyntax CreateGroupVisibility()
        {
            // Four consecutive codes, 0 to 3, each mapped to a localizable resource.
            return new Int32EnumSyntax(SyntaxType.GroupVisibility, new Dictionary<int, InjectableResourceId>
            {
                { 0, InjectableResourceId.Unknown },
                { 1, InjectableResourceId.Private },
                { 2, InjectableResourceId.Public },
                { 3, InjectableResourceId.HiddenMembers },
            });
        }

        private static Int32FlagsSyntax CreateInstanceType()
        {
            // Each descriptor is a separate single bit from 1 to 32, so these six flags can be
            // combined freely.
            return new Int32FlagsSyntax(SyntaxType.InstanceType,
                new FlagDescriptor<int>(1, InjectableResourceId.InstanceTypeNCHeadName),
                new FlagDescriptor<int>(2, InjectableResourceId.InstanceTypeNotInstantiatedName),
                new FlagDescriptor<int>(4, InjectableResourceId.InstanceTypeIsWritableName),
                new FlagDescriptor<int>(8, InjectableResourceId.InstanceTypeNCAboveHeldName),
                new FlagDescriptor<int>(16, InjectableResourceId.InstanceTypeNCConstructingName),
                new FlagDescriptor<int>(32, InjectableResourceId.InstanceTypeNCRemovingName)
            );
        }

        private static Int32EnumSyntax CreateMachineRole()
        {
            // Maps the six consecutive codes 0 to 5 to resource names.
            return new Int32EnumSyntax(SyntaxType.MachineRole, new Dictionary<int, InjectableResourceId>
            {
                { 0, InjectableResourceId.MachineRoleStandaloneWorkstationName },
                { 1, InjectableResourceId.MachineRoleMemberWorkstationName },
                { 2, InjectableResourceId.MachineRoleStandaloneServerName },
                { 3, InjectableResourceId.MachineRoleMemberServerName },
                { 4, InjectableResourceId.MachineRoleBackupDomainControllerName },
                { 5, InjectableResourceId.MachineRolePrimaryDomainControllerName },
            });
        }

        private static Int32EnumSyntax CreateDirectoryType()
        {
            // Maps the three consecutive codes 0 to 2 to resource names.
            return new Int32EnumSyntax(SyntaxType.DirectoryType, new Dictionary<int, InjectableResourceId>
            {
                { 0, InjectableResourceId.None },
                { 1, InjectableResourceId.OnPremisesADShort },
                { 2, InjectableResourceId.AzureADShort },
            });
        }

        private static Int32EnumSyntax CreateMembershipType()
        {
            // Has only two codes, 0 and 1.
            return new Int32EnumSyntax(SyntaxType.MembershipType, new Dictionary<int, InjectableResourceId>
            {
                { 0, InjectableResourceId.Assigned },
                { 1, InjectableResourceId.RuleBased },
            });
        }

        private static Int32EnumSyntax CreateDelegatedMsaState()
        {
            // Maps the four consecutive codes 0 to 3 to resource names.
            return new Int32EnumSyntax(SyntaxType.DelegatedMsaState, new Dictionary<int, InjectableResourceId>
            {
                { 0, InjectableResourceId.Initial },
                { 1, InjectableResourceId.MigrationStarted },
                { 2, InjectableResourceId.Linked },
                { 3, InjectableResourceId.Standalone },
            });
        }

        private static Int32EnumSyntax CreateApprovalRequestState()
        {
            // Maps the four consecutive codes 0 to 3 to resource names.
            return new Int32EnumSyntax(SyntaxType.ApprovalRequestState, new Dictionary<int, InjectableResourceId>
            {
                { 0, InjectableResourceId.StatePending },
                { 1, InjectableResourceId.StateApproved },
                { 2, InjectableResourceId.StateDenied },
                { 3, InjectableResourceId.StateCancelled },
            });
        }

        private static Int32FlagsSyntax CreateSystemFlags()
        {
            // The low six bits and bits 25 to 31 are described. The last flag uses int.MinValue
            // because bit 31, 0x80000000, exceeds int.MaxValue and can only be written as the
            // negative signed value.
            return new Int32FlagsSyntax(SyntaxType.SystemFlags,
                new FlagDescriptor<Int32>(0x00000001, InjectableResourceId.SystemFlagNTDSNCName),
                new FlagDescriptor<Int32>(0x00000002, InjectableResourceId.SystemFlagNTDSDomainName),
                new FlagDescriptor<Int32>(0x00000004, InjectableResourceId.SystemFlagConstructedName),
                new FlagDescriptor<Int32>(0x00000008, InjectableResourceId.SystemFlagOperationalName),
                new FlagDescriptor<Int32>(0x00000010, InjectableResourceId.SystemFlagCategory1Name),
                new FlagDescriptor<Int32>(0x00000020, InjectableResourceId.SystemFlagRDNName),
                new FlagDescriptor<Int32>(0x02000000, InjectableResourceId.SystemFlagImmediateDeleteName),
                new FlagDescriptor<Int32>(0x04000000, InjectableResourceId.SystemFlagDisallowMoveName),
                new FlagDescriptor<Int32>(0x08000000, InjectableResourceId.SystemFlagDisallowRenameName),
                new FlagDescriptor<Int32>(0x10000000, InjectableResourceId.SystemFlagLimitedMoveName),
                new FlagDescriptor<Int32>(0x20000000, InjectableResourceId.SystemFlagAllowMoveName),
                new FlagDescriptor<Int32>(0x40000000, InjectableResourceId.SystemFlagAllowRenameName),
                new FlagDescriptor<Int32>(int.MinValue, InjectableResourceId.SystemFlagDisallowDeleteName)
            );
        }

        private static Int32FlagsSyntax CreateSupportedEncryptionTypes()
        {
            // Names are literal algorithm strings, not resource ids. Each flag occupies one of the
            // low five bits.
            return new Int32FlagsSyntax(SyntaxType.SupportedEncryptionTypes,
                new FlagDescriptor<Int32>(0x01, "DES-CBC-CRC"),
                new FlagDescriptor<Int32>(0x02, "DES-CBC-MD5"),
                new FlagDescriptor<Int32>(0x04, "RC4-HMAC-MD5"),
                new FlagDescriptor<Int32>(0x08, "AES128-CTS-HMAC-SHA1-96"),
                new FlagDescriptor<Int32>(0x10, "AES256-CTS-HMAC-SHA1-96")
            );
        }

        private static Int32EnumSyntax CreateSamAccountType()
        {
            // This is an enumeration, not a flag set. Values such as 0x30000001 are whole codes
            // that differ from 0x30000000 in the low bits, so they are listed as separate keys
            // rather than combined.
            return new Int32EnumSyntax(SyntaxType.SamAccountType, new Dictionary<int, InjectableResourceId>
            {
                { 0x00000001, InjectableResourceId.SAMAccTypeDomainObjectName },
                { 0x10000000, InjectableResourceId.SAMAccTypeGroupObjectName },
                { 0x10000001, InjectableResourceId.SAMAccTypeNonSecurityGroupObjectName },
                { 0x20000000, InjectableResourceId.SAMAccTypeAliasObjectName },
                { 0x20000001, InjectableResourceId.SAMAccTypeNonSecurityAliasObjectName },
                { 0x30000000, InjectableResourceId.SAMAccTypeUserObjectName },
                { 0x30000001, InjectableResourceId.SAMAccTypeMachineAccountName },
                { 0x30000002, InjectableResourceId.SAMAccTypeTrustAccountName },
                { 0x40000000, InjectableResourceId.SAMAccTypeAppBasicGroupName },
                { 0x40000001, InjectableResourceId.SAMAccTypeAppQueryGroupName }
            });
        }

        private static Int32FlagsSyntax CreateUserAccountControlComputed()
        {
            // Describes four single bits. Three of them, 0x10, 0x00800000 and 0x04000000, use the
            // same bit values as entries in the UserAccountControl table.
            return new Int32FlagsSyntax(SyntaxType.UserAccountControlComputed,
                new FlagDescriptor<Int32>(0x00000010, InjectableResourceId.AccountLockedOut),
                new FlagDescriptor<Int32>(0x00800000, InjectableResourceId.PasswordHasExpired),
                new FlagDescriptor<Int32>(0x04000000, InjectableResourceId.PartialSecretsAccount),
                new FlagDescriptor<Int32>(0x08000000, InjectableResourceId.UseAesKyesForAccount)
            );
        }
        /// <summary>
        /// Uses a 64-bit table because the keys run up to bit 43. A key such as 0x80000000L must be
        /// a long because it exceeds int.MaxValue. The keys are single bits, and the sequence skips
        /// 0x4000000 and 0x8000000.
        /// </summary>
        private static Int64EnumSyntax CreateExchangeRecipientTypeDetails()
        {
            return new Int64EnumSyntax(SyntaxType.ExchangeRecipientTypeDetails, new Dictionary<long, InjectableResourceId>
            {
                { 0x1L, InjectableResourceId.RecipientTypeUserMailbox },
                { 0x2L, InjectableResourceId.RecipientTypeLinkedMailbox },
                { 0x4L, InjectableResourceId.RecipientTypeSharedMailbox },
                { 0x8L, InjectableResourceId.RecipientTypeLegacyMailbox },
                { 0x10L, InjectableResourceId.RecipientTypeRoomMailbox },
                { 0x20L, InjectableResourceId.RecipinetTypeEquipmentMailbox },
                { 0x40L, InjectableResourceId.RecipientTypeMailContact },
                { 0x80L, InjectableResourceId.RecipientTypeMailUser },
                { 0x100L, InjectableResourceId.RecipientTypeMailEnabledUniversalDistributionGroup },
                { 0x200L, InjectableResourceId.RecipientTypeMailEnabledNonUniversalDistributionGroup },
                { 0x400L, InjectableResourceId.RecipientTypeMailEnabledUniversalSecurityGroup },
                { 0x800L, InjectableResourceId.RecipientTypeDynamicDistributionGroup },
                { 0x1000L, InjectableResourceId.RecipientTypePublicFolder },
                { 0x2000L, InjectableResourceId.RecipientTypeSystemAttendantMailbox },
                { 0x4000L, InjectableResourceId.RecipientTypeSystemMailbox },
                { 0x8000L, InjectableResourceId.RecipientTypeCrossForestMailContact },
                { 0x10000L, InjectableResourceId.RecipientTypeUser },
                { 0x20000L, InjectableResourceId.RecipientTypeContact },
                { 0x40000L, InjectableResourceId.RecipientTypeUniversalDistributionGroup },
                { 0x80000L, InjectableResourceId.RecipientTypeUniversalSecurityGroup },
                { 0x100000L, InjectableResourceId.RecipientTypeNonUniversalGroup },
                { 0x200000L, InjectableResourceId.RecipientTypeDisabledUser },
                { 0x400000L, InjectableResourceId.RecipientTypeMicrosoftExchange },
                { 0x800000L, InjectableResourceId.RecipientTypeArbitrationMailbox },
                { 0x1000000L, InjectableResourceId.RecipientTypeMailboxPlan },
                { 0x2000000L, InjectableResourceId.RecipientTypeLinkedUser },
                { 0x10000000L, InjectableResourceId.RecipientTypeRoomList },
                { 0x20000000L, InjectableResourceId.RecipientTypeDiscoveryMailbox },
                { 0x40000000L, InjectableResourceId.RecipientTypeRoleGroup },
                { 0x80000000L, InjectableResourceId.RecipientTypeRemoteUserMailbox },
                { 0x100000000L, InjectableResourceId.RecipientTypeComputer },
                { 0x200000000L, InjectableResourceId.RecipientTypeRemoteRoomMailbox },
                { 0x400000000L, InjectableResourceId.RecipientTypeRemoteEquipmentMailbox },
                { 0x800000000L, InjectableResourceId.RecipientTypeRemoteSharedMailbox },
                { 0x1000000000L, InjectableResourceId.RecipientTypePublicFolderMailbox },
                { 0x2000000000L, InjectableResourceId.RecipientTypeTeamMailbox },
                { 0x4000000000L, InjectableResourceId.RecipientTypeRemoteTeamMailbox },
                { 0x8000000000L, InjectableResourceId.RecipientTypeMonitoringMailbox },
                { 0x10000000000L, InjectableResourceId.RecipientTypeGroupMailbox },
                { 0x20000000000L, InjectableResourceId.RecipientTypeLinkedRoomMailbox },
                { 0x40000000000L, InjectableResourceId.RecipientTypeAuditLogMailbox },
                { 0x80000000000L, InjectableResourceId.RecipientTypeRemoteGroupMailbox },
            });
        }

        private static Int64FlagsSyntax CreateExchangeRemoteRecipientType()
        {
            // 0x60 is the union of the room (0x20) and equipment (0x40) bits and is listed as its
            // own entry ahead of them. The descriptors are not in bit order, since 0x04 comes
            // last.
            return new Int64FlagsSyntax(SyntaxType.ExchangeRemoteRecipientType,
                new FlagDescriptor<Int64>(0x01L, InjectableResourceId.RemoteRecipientProvisionMailbox),
                new FlagDescriptor<Int64>(0x02L, InjectableResourceId.RemoteRecipientProvisionArchive),
                new FlagDescriptor<Int64>(0x08L, InjectableResourceId.RemoteRecipientDeprovisionMailbox),
                new FlagDescriptor<Int64>(0x10L, InjectableResourceId.RemoteRecipientDeprovisionArchive),
                new FlagDescriptor<Int64>(0x60L, InjectableResourceId.RemoteRecipientSharedMailbox),
                new FlagDescriptor<Int64>(0x20L, InjectableResourceId.RemoteRecipientRoomMailbox),
                new FlagDescriptor<Int64>(0x40L, InjectableResourceId.RemoteRecipientEquipmentMailbox),
                new FlagDescriptor<Int64>(0x80L, InjectableResourceId.RemoteRecipientTeamMailbox),
                new FlagDescriptor<Int64>(0x04L, InjectableResourceId.RemoteRecipientMigrated)
            );
        }
        #endregion
    }
}
