/*
 * Converts Active Directory attribute values between four forms: LDAP wire values, values from
 * ADSI or callers, plain strings, and end-user display text. Callers get a converter from
 * GetConverter. It checks a case-insensitive table of per-attribute converters first, then the set
 * of attributes whose bytes hold GUIDs, and last picks one by NTDS syntax, falling back to a
 * pass-through default. Converters reached through GetConverter and the static properties are
 * created once in the static constructor and shared; only GetLogonHoursConverter builds a fresh
 * instance, bound to a chosen localization context. ConvertToString and ConvertToDisplayString
 * first normalize a value with ConvertFromOtherAdsType and then format it with ConvertToStringCore
 * or ConvertToDisplayStringCore. Subclasses override those two methods to give readable text for
 * dates, flags, sizes, SIDs, GUIDs and Exchange codes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils.Mime;

namespace Daldalio.Adaxes.Utils
{
	/// <summary>
	/// Converts a property value to/from different forms.
	/// </summary>
	public abstract class PropertyValueConverter
	{
		/// <summary>
		/// Names of attributes whose binary values are read and written as GUIDs. The set compares
		/// case-insensitively, so a lookup for "objectGUID" matches the "objectGuid" entry.
		/// </summary>
		private static HashSet<string> wellKnownGuidProperties;

		/// <summary>
		/// One shared instance per syntax-level converter, filled in by the static constructor and
		/// returned by GetConverter(NtdsSyntax); the default converter also calls several of these
		/// directly when it writes LDAP values.
		/// </summary>
		private static StringPropertyValueConverter stringPropertyValueConverter;
		private static DNStringPropertyValueConverter dnStringPropertyValueConverter;
		private static BooleanPropertyValueConverter booleanPropertyValueConverter;
		private static Int32PropertyValueConverter int32PropertyValueConverter;
		private static DNWithBinaryPropertyValueConverter dnWithBinaryPropertyValueConverter;
		private static DNWithStringPropertyValueConverter dnWithStringPropertyValueConverter;
		private static LargeIntegerPropertyValueConverter largeIntegerPropertyValueConverter;
		private static TimeStampPropertyValueConverter timestampPropertyValueConverter;
		private static BinaryPropertyValueConverter binaryPropertyValueConverter;
		private static GuidPropertyValueConverter guidPropertyValueConverter;
		private static SidPropertyValueConverter sidPropertyValueConverter;
		private static UtcTimePropertyValueConverter utcTimePropertyValueConverter;
		private static GeneralizedTimePropertyValueConverter generalizedTimePropertyValueConverter;
		private static SecurityDescriptorPropertyValueConverter securityDescriptorPropertyValueConverter;
		private static GroupTypePropertyValueConverter groupTypePropertyValueConverter;

		/// <summary>
		/// Pass-through converter returned for any NTDS syntax the switch in GetConverter does not
		/// list.
		/// </summary>
		private static DefaultPropertyValueConverter defaultConverter;
		/// <summary>
		/// Per-attribute overrides keyed case-insensitively; GetConverter consults this table
		/// before the GUID set and the syntax switch, so an entry here wins over both, whatever
		/// syntax the attribute has.
		/// </summary>
		private static Dictionary<string, PropertyValueConverter> propertySpecificConvereters;
		/// <summary>
		/// Bit and name pairs used to display userAccountControl values; the display lists matching
		/// names in this array's order, not in numeric bit order.
		/// </summary>
		private static FlagDescriptor[] userAccountControlFlags;

		/// <summary>
		/// Invariant tokens written by the timestamp converter for the two special large-integer
		/// values, so that TryParseTimestamp can read them back case-insensitively as long.MaxValue
		/// and 0.
		/// </summary>
		internal const string LargeIntegerNeverValue = "never";
		internal const string LargeIntegerUnspecifiedValue = "unspecified";


		/// <summary>
		/// Converts the value from the representation used in the LDAP directory.
		/// </summary>
		/// <param name="value">The value to be converted.</param>
		/// <returns>The converted value.</returns>
		public abstract object ConvertFromLdapSyntax(object value);

		/// <summary>
		/// Converts the value to the representation suitable for using in the LDAP directory.
		/// </summary>
		/// <param name="value">The value to be converted.</param>
		/// <returns>The converted value.</returns>
		public abstract object ConvertToLdapSyntax(object value);

		/// <summary>
		/// Converts the value from the ADSI representation to the common representation.
		/// </summary>
		/// <param name="value">The value to be converted.</param>
		/// <returns>The converted value.</returns>
		public abstract object ConvertFromOtherAdsType(object value);

		/// <summary>
		/// Converts the value to its equivalent represented as a string.
		/// </summary>
		/// <param name="value">The value to be converted.</param>
		/// <returns>An equivalent of the parameter <paramref name="value"/> represented as a string.</returns>
		protected abstract string ConvertToStringCore(object value);


		/// <summary>
		/// Runs once, before first use of the class. The shared converters are created before the
		/// table is filled because several table entries reuse them. Dictionary.Add throws on a
		/// repeated key. If a name occurs twice, including inside
		/// AttributeNames.TimestampAttributes or overlapping a name added here, the type
		/// initializer fails and every later use of the class throws TypeInitializationException.
		/// </summary>
		static PropertyValueConverter()
		{
			// Case-insensitive so that differing capitalizations of the same attribute name all
			// resolve to the GUID converter.
			wellKnownGuidProperties = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
			                          	{
			                          		"adm-ManagedObjectsGuid",
			                          		"adm-ApprovalRequestorGuid",
			                          		"adm-ProcessedByGuid",
			                          		"adm-TargetObjectGuid",
			                          		"adm-TargetObjectParentGuid",
			                          		"adm-BusinessUnitMembersGuid",
			                          		"objectGuid",
			                          		"parentGUID",
			                          		"schemaIDGUID",
			                          		"attributeSecurityGUID",
			                          		"netbootGUID",
			                          		"siteGUID",
			                          		"siteFolderGUID",
			                          		"msExchArchiveGUID",
			                          		"msExchDisabledArchiveGUID",
			                          		"mS-DS-ConsistencyGuid",
			                          		"msExchOnPremiseObjectGuid",
			                          		"msExchOnPremisesOrganizationGuid",
			                          		"msExchEdgeSyncSourceGuid"
			                          	};

			// Must precede the table setup below, which stores these same instances for the
			// timestamp and group-type attributes.
			stringPropertyValueConverter = new StringPropertyValueConverter();
			dnStringPropertyValueConverter = new DNStringPropertyValueConverter();
			booleanPropertyValueConverter = new BooleanPropertyValueConverter();
			int32PropertyValueConverter = new Int32PropertyValueConverter();
			dnWithBinaryPropertyValueConverter = new DNWithBinaryPropertyValueConverter();
			dnWithStringPropertyValueConverter = new DNWithStringPropertyValueConverter();
			largeIntegerPropertyValueConverter = new LargeIntegerPropertyValueConverter();
			timestampPropertyValueConverter = new TimeStampPropertyValueConverter();
			binaryPropertyValueConverter = new BinaryPropertyValueConverter();
			guidPropertyValueConverter = new GuidPropertyValueConverter();
			sidPropertyValueConverter = new SidPropertyValueConverter();
			utcTimePropertyValueConverter = new UtcTimePropertyValueConverter();
			generalizedTimePropertyValueConverter = new GeneralizedTimePropertyValueConverter();
			securityDescriptorPropertyValueConverter = new SecurityDescriptorPropertyValueConverter();
			groupTypePropertyValueConverter = new GroupTypePropertyValueConverter();
			defaultConverter = new DefaultPropertyValueConverter();

			// Each entry pairs a bit mask with a fixed, non-localized name. For example, a value
			// of 0x10202 displays as "PasswordNeverExpires,Disabled,NormalAccount", because those
			// three masks match and appear in this order here.
			userAccountControlFlags = new FlagDescriptor[]
			                          	{
			                          		new FlagDescriptor(0x40, "CannotChangePassword"),
			                          		new FlagDescriptor(0x10000, "PasswordNeverExpires"),
			                          		new FlagDescriptor(0x0080, "AllowReversiblePasswordEncryption"),
			                          		new FlagDescriptor(0x0002, "Disabled"),
			                          		new FlagDescriptor(0x40000, "SmartcardLogonRequired"),
			                          		new FlagDescriptor(0x100000, "AccountNotDelegated"),
			                          		new FlagDescriptor(0x200000, "UseDesEncryptionTypes"),
			                          		new FlagDescriptor(0x400000, "DontRequireKerberosPreAuth"),
			                          		new FlagDescriptor(0x0020, "PasswordNotRequired"),
			                          		new FlagDescriptor(0x0010, "AccountLocked"),
			                          		new FlagDescriptor(0x0200, "NormalAccount"),
			                          		new FlagDescriptor(0x0001, "LogonScript"),
			                          		new FlagDescriptor(0x0008, "HomeDirectoryRequired"),
			                          		new FlagDescriptor(0x0100, "TempDuplicateAccount"),
			                          		new FlagDescriptor(0x0800, "InterdomainTrustAccount"),
			                          		new FlagDescriptor(0x1000, "WorkstationTrustAccount"),
			                          		new FlagDescriptor(0x2000, "ServerTrustAccount"),
			                          		new FlagDescriptor(0x20000, "MNSLogonAccount"),
			                          		new FlagDescriptor(0x80000, "TrustedForDelegation"),
			                          		new FlagDescriptor(0x800000, "PasswordExpired"),
			                          		new FlagDescriptor(0x1000000, "TrustedToAuthForDelegation"),
			                          		new FlagDescriptor(0x2000000, "NoAuthDataRequired"),
			                          		new FlagDescriptor(0x4000000, "PartialSecretsAccount")
			                          	};

			// Ignore-case comparer so property names from any source match regardless of
			// capitalization.
			propertySpecificConvereters = new Dictionary<string, PropertyValueConverter>(StringComparer.OrdinalIgnoreCase);

			propertySpecificConvereters.Add("userParameters", new UserParametersPropertyValueConverter());
			propertySpecificConvereters.Add("unicodePwd", new UnicodePwdPropertyValueConverter());
			propertySpecificConvereters.Add("adm-O365AccountInitialPassword", new AdmO365AccountInitialPasswordValueConverter());
			propertySpecificConvereters.Add("adm-UserOrGroupThatCanJoinComputerToDomain", new AdmUserOrGroupThatCanJoinComputerToDomainValueConverter());

			// Every listed timestamp attribute shares the single timestamp converter instance, so
			// it also gets the "never" and "unspecified" handling.
			foreach (string attributeName in AttributeNames.TimestampAttributes)
			{
				propertySpecificConvereters.Add(attributeName, timestampPropertyValueConverter);
			}

			propertySpecificConvereters.Add("groupType", groupTypePropertyValueConverter);
			propertySpecificConvereters.Add("logonHours", new LogonHoursPropertyValueConverter());

			// One instance serves both user account control attributes because they are displayed
			// with the same flag table.
			FlagsPropertyValueConverter usercontrolPropertyValueConverter = new FlagsPropertyValueConverter(
				userAccountControlFlags);

			propertySpecificConvereters.Add("userAccountControl", usercontrolPropertyValueConverter);
			propertySpecificConvereters.Add("msDS-User-Account-Control-Computed", usercontrolPropertyValueConverter);

			propertySpecificConvereters.Add(
				"msExchRecipientTypeDetails", new ExchRecipientTypeDetailsPropertyValueConverter());

			propertySpecificConvereters.Add(
				"msExchRemoteRecipientType", new ExchRemoteRecipientTypePropertyValueConverter());

			propertySpecificConvereters.Add(
				"msExchRecipientDisplayType", new ExchRecipientDisplayTypePropertyValueConverter());

			// Quota and size attributes kept as kilobyte counts in 32-bit integers share this
			// instance; the two archive quotas below use the 64-bit large-integer variant.
			KBytesSizeInt32PropertyValueConverter kBytesSizeInt32PropertyValueConverter =
				new KBytesSizeInt32PropertyValueConverter();

			propertySpecificConvereters.Add(
				"mDBOverHardQuotaLimit", kBytesSizeInt32PropertyValueConverter);

			propertySpecificConvereters.Add(
				"mDBOverQuotaLimit", kBytesSizeInt32PropertyValueConverter);

			propertySpecificConvereters.Add(
				"mDBStorageQuota", kBytesSizeInt32PropertyValueConverter);

			propertySpecificConvereters.Add(
				"submissionContLength", kBytesSizeInt32PropertyValueConverter);

			propertySpecificConvereters.Add(
				"delivContLength", kBytesSizeInt32PropertyValueConverter);

			KBytesSizeInt64PropertyValueConverter kBytesSizeInt64PropertyValueConverter =
				new KBytesSizeInt64PropertyValueConverter();

			propertySpecificConvereters.Add(
				"msExchArchiveQuota", kBytesSizeInt64PropertyValueConverter);

			propertySpecificConvereters.Add(
				"msExchArchiveWarnQuota", kBytesSizeInt64PropertyValueConverter);

			// The garbage collection period is stored in seconds and displayed as whole days by
			// its converter.
			propertySpecificConvereters.Add(
				"garbageCollPeriod", new GarbageCollPeriodPropertyValueConverter());
		}


		/// <summary>
		/// Gets a property value converter for timestamp values.
		/// </summary>
		public static PropertyValueConverter TimestampConverter
		{
			get { return timestampPropertyValueConverter; }
		}

		/// <summary>
		/// Gets a well-known GUID property value converter.
		/// </summary>
		public static PropertyValueConverter GuidConverter
		{
			get { return guidPropertyValueConverter; }
		}

		/// <summary>
		/// Gets common binary property value converter.
		/// </summary>
		public static PropertyValueConverter BinaryConverter
		{
			get { return binaryPropertyValueConverter; }
		}

		/// <summary>
		/// Gets a property value converter for the specified property.
		/// </summary>
		/// <param name="propertyName">The name of the property which value will be converted.</param>
		/// <param name="syntaxDetector">Detects an property's NTDS syntax.</param>
		/// <returns>The converter that corresponds to the specified property.</returns>
		public static PropertyValueConverter GetConverter(string propertyName, IPropertySyntaxDetector syntaxDetector)
		{
			// Both arguments are checked before the detector is asked, so an empty name fails with
			// the name error rather than from inside the detector.
			ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");
			if (syntaxDetector == null)
			{
				throw new ArgumentNullException("syntaxDetector");
			}

			// The detected syntax is used only if the name-based checks in the overload below do
			// not match, so a detector result never overrides a per-attribute converter.
			return GetConverter(propertyName, syntaxDetector.DetectPropertySyntax(propertyName));
		}

		/// <summary>
		/// Gets a property value converter for the specified property.
		/// </summary>
		/// <param name="propertyName">The name of the property which value will be converted.</param>
		/// <param name="propertySyntax">The NTDS syntax of the property.</param>
		/// <returns>The converter that corresponds to the specified property.</returns>
		public static PropertyValueConverter GetConverter(string propertyName, NtdsSyntax propertySyntax)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

			PropertyValueConverter result;
			// Precedence is table, then GUID set, then syntax. For example, "objectGUID" with
			// OctetString syntax gets the GUID converter, not the plain binary one, and
			// "userAccountControl" gets the flags converter instead of the Integer one.
			if (propertySpecificConvereters.TryGetValue(propertyName, out result))
			{
				return result;
			}
			else if (IsWellKnownGuidProperty(propertyName))
			{
				return guidPropertyValueConverter;
			}

			return GetConverter(propertySyntax);
		}

		/// <summary>
		/// Gets a property value converter for the given NTDS syntax.
		/// </summary>
		/// <param name="propertySyntax">An NTDS property syntax.</param>
		/// <returns>A converter that supports the specified property syntax.</returns>
		public static PropertyValueConverter GetConverter(NtdsSyntax propertySyntax)
		{
			// Maps each syntax to a shared converter; syntaxes with the same value shape share
			// one, for example every string-like syntax returns the same string converter.
			switch (propertySyntax)
			{
				case NtdsSyntax.Boolean:
					return booleanPropertyValueConverter;

				case NtdsSyntax.ObjectIdentifier:
				case NtdsSyntax.CaseExactString:
				case NtdsSyntax.CaseIgnoreString:
				case NtdsSyntax.PrintableString:
				case NtdsSyntax.IA5String:
				case NtdsSyntax.NumericString:
				case NtdsSyntax.DirectoryString:
				case NtdsSyntax.PresentationAddress:
				case NtdsSyntax.AccessPointDistinguishedName:
					return stringPropertyValueConverter;

				// DN-valued syntaxes get a converter that keeps strings as they are but shows them
				// as canonical names.
				case NtdsSyntax.DistinguishedName:
				case NtdsSyntax.ORName:
					return dnStringPropertyValueConverter;

				case NtdsSyntax.DistinguishedNameWithBinary:
					return dnWithBinaryPropertyValueConverter;

				case NtdsSyntax.Integer:
				case NtdsSyntax.Enumeration:
					return int32PropertyValueConverter;

				case NtdsSyntax.OctetString:
				case NtdsSyntax.ReplicaLink:
					return binaryPropertyValueConverter;

				case NtdsSyntax.UniversalCoordinatedTime:
					return utcTimePropertyValueConverter;

				case NtdsSyntax.GeneralizedTime:
					return generalizedTimePropertyValueConverter;

				case NtdsSyntax.DistinguishedNameWithString:
					return dnWithStringPropertyValueConverter;

				case NtdsSyntax.SecurityDescriptor:
					return securityDescriptorPropertyValueConverter;

				case NtdsSyntax.LargeInteger:
					return largeIntegerPropertyValueConverter;

				case NtdsSyntax.SecurityIdentifier:
					return sidPropertyValueConverter;

				// Any syntax not listed above gets the pass-through default converter.
				default:
					return defaultConverter;
			}
		}

		/// <summary>
		/// Detects whether the specified property is distributed with the GUID string or with a simple
		/// byte array.
		/// </summary>
		/// <param name="propertyName">The name of property.</param>
		/// <returns>A value indicating whether the property values is a GUID.</returns>
		public static bool IsWellKnownGuidProperty(string propertyName)
		{
			// Case-insensitive membership test against the fixed set built in the static
			// constructor.
			return wellKnownGuidProperties.Contains(propertyName);
		}

		/// <summary>
		/// Converts the value to its corresponding string representation in the current localization context.
		/// </summary>
		/// <param name="value">A value to be converted.</param>
		/// <returns>A string representation of the source value.</returns>
		public string ConvertToString(object value)
		{
			// Normalizing first lets each ConvertToStringCore cast to the single type its
			// converter produces. For the Int32 converter, the string "42" becomes the int 42 and
			// is then formatted in the current culture.
			object converted = ConvertFromOtherAdsType(value);
			return ConvertToStringCore(converted);
		}

		/// <summary>
		/// Converts the value to its corresponding representation as a string that is more suitable
		/// to use for end-user display.
		/// </summary>
		/// <param name="value">A value to be converted.</param>
		/// <returns>A string representation of the source value.</returns>
		public string ConvertToDisplayString(object value)
		{
			// Unlike ConvertToString, this entry point rejects null itself, before any subclass is
			// called.
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			// Display overrides cast the value directly, so they depend on this normalization
			// having produced the converter's own type.
			object converted = ConvertFromOtherAdsType(value);
			return ConvertToDisplayStringCore(converted);
		}

		/// <summary>
		/// The logon-hours instance registered in the table keeps the context that was current when
		/// the type initializer ran; this factory returns a new instance bound to the given context
		/// instead.
		/// </summary>
		public static PropertyValueConverter GetLogonHoursConverter(LocalizationContext localizationContext)
		{
			return new LogonHoursPropertyValueConverter(localizationContext);
		}

		/// <summary>
		/// Converts an object of some type to a corresponding string representation
		/// for end-user displaying.
		/// </summary>
		/// <param name="value">The value to be converted.</param>
		/// <returns>A string display representation of the parameter <paramref name="value"/>.</returns>
		protected virtual string ConvertToDisplayStringCore(object value)
		{
			// By default the display text is the same as the string form; subclasses override this
			// to give friendlier text.
			return ConvertToStringCore(value);
		}

		/// <summary>
		/// Returns false with DateTime.MinValue for null or empty input and when all three parsers
		/// reject the text.
		/// </summary>
		internal static bool TryParseDateTimeString(string dateString, out DateTime result)
		{
			// Tries the current context's culture first, treating unzoned text as local time, then
			// the LDAP generalized-time and UTC-time text formats; the first parser that succeeds
			// supplies the result.
			if (!string.IsNullOrEmpty(dateString) &&
			    (DateTime.TryParse(dateString, LocalizationContext.Current.CultureInfo, DateTimeStyles.AssumeLocal, out result) ||
			     Transform.TryParseGeneralizedTime(dateString, out result) ||
			     Transform.TryParseUtcTime(dateString, out result)))
			{
				return true;
			}
			result = DateTime.MinValue;
			return false;
		}


		/// <summary>
		/// LDAP values arrive as strings or as byte arrays holding UTF-8 text; any other type
		/// raises InvalidCastException. Callers check for null first, since value.GetType() would
		/// otherwise throw.
		/// </summary>
		private static string ConvertLdapValueToString(object value)
		{
		    switch (value)
		    {
		        case string stringValue:
		            return stringValue;
		        case byte[] byteArr:
		            return Encoding.UTF8.GetString(byteArr);
		        default:
		            throw CreateCanNotConvertException(value.GetType(), typeof(string));
		    }
		}

		/// <summary>
		/// Counterpart for binary syntaxes: byte arrays pass through and strings are encoded as
		/// UTF-8; other types raise InvalidCastException.
		/// </summary>
		private static byte[] ConvertLdapValueToByteArray(object value)
		{
			switch (value)
			{
				case byte[] byteValue:
					return byteValue;
				case string stringValue:
					return Encoding.UTF8.GetBytes(stringValue);
				default:
					throw CreateCanNotConvertException(value.GetType(), typeof(byte[]));
			}
		}

		/// <summary>
		/// An exact long is unboxed directly. Other values go through Convert.ToInt64 with the
		/// context culture, for example the int 5 gives 5. Any exception, such as a format error
		/// for "abc" or an overflow, is turned into false with a result of 0.
		/// </summary>
		private static bool TryParseInt64(object value, out long result)
		{
			if (value.GetType() == typeof(long))
			{
				result = (long) value;
				return true;
			}
			try
			{
				result = Convert.ToInt64(value, LocalizationContext.Current.CultureInfo);
				return true;
			}
			catch (Exception)
			{
				result = 0;
				return false;
			}
		}

		/// <summary>
		/// The tokens "never" and "unspecified" map to long.MaxValue and 0 before the general
		/// number parse. Any other value, including a non-token string, falls through to
		/// TryParseInt64.
		/// </summary>
		private static bool TryParseTimestamp(object value, out long result)
		{
			string str = value as string;
			if (str != null)
			{
				if (StringComparer.OrdinalIgnoreCase.Equals(str, LargeIntegerNeverValue))
				{
					result = long.MaxValue;
					return true;
				}
				if (StringComparer.OrdinalIgnoreCase.Equals(str, LargeIntegerUnspecifiedValue))
				{
					result = 0;
					return true;
				}
			}

			return TryParseInt64(value, out result);
		}

		/// <summary>
		/// A DateTime of Unspecified kind is relabelled as UTC without shifting its clock value,
		/// while Local and Utc values keep their kind. Strings go through TryParseDateTimeString.
		/// Other values go through Convert.ToDateTime, and any exception, such as a cast error for
		/// an int, gives false with DateTime.MinValue.
		/// </summary>
		private static bool TryParseDateTime(object value, out DateTime result)
		{
			if (value.GetType() == typeof(DateTime))
			{
				result = (DateTime) value;
				if (result.Kind == DateTimeKind.Unspecified)
				{
					result = DateTime.SpecifyKind(result, DateTimeKind.Utc);
				}
				return true;
			}

			try
			{
				string str = value as string;
				if (str != null)
				{
					return TryParseDateTimeString(str, out result);
				}

				result = Convert.ToDateTime(value, LocalizationContext.Current.CultureInfo);
				return true;
			}
			catch (Exception)
			{
				result = DateTime.MinValue;
				return false;
			}
		}

        /// <summary>
        /// Builds the localized "cannot convert" error naming the source and target types; callers
        /// throw the returned exception.
        /// </summary>
        private static InvalidCastException CreateCanNotConvertException(Type sourceType, Type targetType)
        {
            return new InvalidCastException(
                string.Format(LocalizationContext.Current.CultureInfo, Strings.ErrorCanNotConvertTypeTemplate, sourceType, targetType));
        }
		#region Converters

		/// <summary>
		/// Defines common operations for converters that convert string values.
		/// </summary>
		private class StringPropertyValueConverter : PropertyValueConverter
		{
			/// <summary>
			/// LDAP strings are returned unchanged and UTF-8 byte values are decoded, so
			/// binary-encoded text reads the same as plain text.
			/// </summary>
			public override object ConvertFromLdapSyntax(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				return ConvertLdapValueToString(value);
			}

			/// <summary>
			/// Any value goes to LDAP as its string form in the current context culture, so an int
			/// 1234 is written as the text "1234".
			/// </summary>
			public override object ConvertToLdapSyntax(object value)
			{
				return ConvertFromOtherAdsType(value);
			}

			public override object ConvertFromOtherAdsType(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				// Culture-aware formatting: a double 1.5 becomes "1,5" under a culture that uses a
				// decimal comma.
				return Convert.ToString(value, LocalizationContext.Current.CultureInfo);
			}

			protected override string ConvertToStringCore(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				// Relies on ConvertToString having normalized the value to a string first; passing
				// a non-string here directly throws InvalidCastException.
				return (string) value;
			}
		}

		/// <summary>
		/// Stores and writes DNs as plain strings; only the display form changes.
		/// </summary>
		private class DNStringPropertyValueConverter : StringPropertyValueConverter
		{
			protected override string ConvertToDisplayStringCore(object value)
			{
				string dn = (string) value;
				// Null and empty DNs are shown as they are, without calling the canonical name
				// builder.
				if (string.IsNullOrEmpty(dn))
				{
					return dn;
				}

                try
                {
                    // Shows the DN as a canonical name; a malformed DN makes the builder throw
                    // InvalidDNException, and the raw DN is shown instead.
                    return CanonicalNameBuilder.BuildObjectName(dn, false);
                }
                catch (InvalidDNException)
                {
                    return dn;
                }
            }
		}

        /// <summary>
        /// Booleans are written to LDAP as the uppercase words TRUE and FALSE and read back with
        /// bool.Parse, which ignores case. ConvertToString gives bool.ToString's True or False,
        /// while the display form is the localized Yes or No.
        /// </summary>
        private class BooleanPropertyValueConverter : PropertyValueConverter
		{
			public override object ConvertFromLdapSyntax(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				return bool.Parse(ConvertLdapValueToString(value));
			}

			public override object ConvertToLdapSyntax(object value)
			{
				return ((bool) ConvertFromOtherAdsType(value)) ? "TRUE" : "FALSE";
			}

			public override object ConvertFromOtherAdsType(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				// Convert.ToBoolean accepts "true" or "false" in any case and maps numbers to true
				// when non-zero; other strings throw FormatException.
				return Convert.ToBoolean(value, LocalizationContext.Current.CultureInfo);
			}

			protected override string ConvertToStringCore(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				return value.ToString();
			}

			protected override string ConvertToDisplayStringCore(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				if ((bool) value)
				{
					return LocalizationContext.Current.GetString(InjectableResourceId.Yes);
				}
				else
				{
					return LocalizationContext.Current.GetString(InjectableResourceId.No);
				}
			}
		}

		/// <summary>
		/// Integers cross the LDAP boundary in the invariant culture so directory text never
		/// depends on the user's locale, while caller-supplied values and display strings use the
		/// context culture.
		/// </summary>
		private class Int32PropertyValueConverter : PropertyValueConverter
		{
			public override object ConvertFromLdapSyntax(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				return int.Parse(ConvertLdapValueToString(value), CultureInfo.InvariantCulture);
			}

			public override object ConvertToLdapSyntax(object value)
			{
				return ((int) ConvertFromOtherAdsType(value)).ToString(CultureInfo.InvariantCulture);
			}

			public override object ConvertFromOtherAdsType(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				// A long outside the Int32 range throws OverflowException here rather than being
				// truncated.
				return Convert.ToInt32(value, LocalizationContext.Current.CultureInfo);
			}

			protected override string ConvertToStringCore(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				return ((int) value).ToString(LocalizationContext.Current.CultureInfo);
			}
		}

		/// <summary>
		/// Normalizes values to the ADSI DN-with-binary interface; the string form of that object
		/// is also what gets written to LDAP.
		/// </summary>
		private class DNWithBinaryPropertyValueConverter : PropertyValueConverter
		{
			public override object ConvertFromLdapSyntax(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				return new DNWithBinary(ConvertLdapValueToString(value));
			}

			public override object ConvertToLdapSyntax(object value)
			{
				return ConvertToStringCore(value);
			}

			public override object ConvertFromOtherAdsType(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				// Checked in order: an existing ADSI object passes as is, a DNWithBinary value is
				// wrapped, and a string is parsed into a new ADSI object; anything else raises
				// InvalidCastException.
				if (value is IADsDNWithBinary binaryValue)
				{
					return binaryValue;
				}

				if (value is DNWithBinary binaryValue1)
				{
					return new AdsDNWithBinary(binaryValue1);
				}

				if (value is string stringValue)
				{
					return new AdsDNWithBinary(stringValue);
				}

				throw CreateCanNotConvertException(value.GetType(), typeof(IADsDNWithBinary));
			}

			protected override string ConvertToStringCore(object value)
			{
				// A foreign implementation of the interface is copied into an AdsDNWithBinary so
				// that its ToString text form can be used.
				IADsDNWithBinary adsValue = (IADsDNWithBinary) ConvertFromOtherAdsType(value);
				AdsDNWithBinary adsType = adsValue as AdsDNWithBinary;
				if (adsType == null)
				{
					adsType = new AdsDNWithBinary(adsValue);
				}
				return adsType.ToString();
			}
		}

		/// <summary>
		/// Same design as the DN-with-binary converter, for values that pair a DN with a string.
		/// </summary>
		private class DNWithStringPropertyValueConverter : PropertyValueConverter
		{
			public override object ConvertFromLdapSyntax(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				return new DNWithString(ConvertLdapValueToString(value));
			}

			public override object ConvertToLdapSyntax(object value)
			{
				return ConvertToStringCore(value);
			}

			public override object ConvertFromOtherAdsType(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				// Same three accepted shapes in the same order: the ADSI interface, DNWithString,
				// then a parsable string.
				IADsDNWithString adsValue = value as IADsDNWithString;
				if (adsValue != null)
				{
					return adsValue;
				}

				DNWithString dnWithStringValue = value as DNWithString;
				if (dnWithStringValue != null)
				{
					return new AdsDNWithString(dnWithStringValue);
				}

				string stringValue = value as string;
				if (stringValue != null)
				{
					return new AdsDNWithString(stringValue);
				}

				throw CreateCanNotConvertException(value.GetType(), typeof(IADsDNWithString));
			}

			protected override string ConvertToStringCore(object value)
			{
				// A foreign interface implementation is copied into an AdsDNWithString to get its
				// text form.
				IADsDNWithString adsValue = (IADsDNWithString) ConvertFromOtherAdsType(value);
				AdsDNWithString adsType = adsValue as AdsDNWithString;
				if (adsType == null)
				{
					adsType = new AdsDNWithString(adsValue);
				}
				return adsType.ToString();
			}
		}

		/// <summary>
		/// Normalizes 64-bit values to the ADSI large-integer interface. LDAP text uses the
		/// invariant culture, while strings and display use the context culture.
		/// </summary>
		private class LargeIntegerPropertyValueConverter : PropertyValueConverter
		{
			public override object ConvertFromLdapSyntax(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				return long.Parse(ConvertLdapValueToString(value), CultureInfo.InvariantCulture);
			}

			public override object ConvertToLdapSyntax(object value)
			{
				// Normalize first so that numbers, dates and ADSI objects all reach LDAP as
				// invariant decimal text of the 64-bit value.
				return AdsLargeInteger.ToInt64((IADsLargeInteger) ConvertFromOtherAdsType(value)).
					ToString(CultureInfo.InvariantCulture);
			}

			public override object ConvertFromOtherAdsType(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				// An ADSI large integer passes unchanged; every other shape is handled by the
				// overridable step below, which subclasses reorder.
				if (value is IADsLargeInteger largeIntegerValue)
				{
					return largeIntegerValue;
				}

				return ConvertFromOtherNonLargeIntegerAdsType(value);
			}

			protected override string ConvertToStringCore(object value)
			{
				IADsLargeInteger adsValue = (IADsLargeInteger) ConvertFromOtherAdsType(value);
				return ConvertToString(adsValue);
			}

			/// <summary>
			/// Hook that the timestamp subclass overrides to show dates and the special tokens
			/// instead of the raw number.
			/// </summary>
			protected virtual string ConvertToString(IADsLargeInteger value)
			{
				return AdsLargeInteger.ToInt64(value).ToString(LocalizationContext.Current.CultureInfo);
			}

			/// <summary>
			/// Dates are tried before numbers. An int such as 42 fails the date parse, because
			/// Convert.ToDateTime throws for it, and then becomes the number 42. A DateTime becomes
			/// a file time instead.
			/// </summary>
			protected virtual IADsLargeInteger ConvertFromOtherNonLargeIntegerAdsType(object value)
			{
				DateTime date;
				if (TryParseDateTime(value, out date))
				{
					// The context converts the date to UTC, and ToFileTimeUtc gives 100-nanosecond
					// ticks since 1601-01-01 UTC.
					return new AdsLargeInteger(LocalizationContext.Current.ConverToUtcDateTime(date).ToFileTimeUtc());
				}

				long number;
				if (TryParseInt64(value, out number))
				{
					return new AdsLargeInteger(number);
				}

				throw CreateCanNotConvertException(value.GetType(), typeof(IADsLargeInteger));
			}
		}

		/// <summary>
		/// Large integers that hold file-time timestamps, with "never" and "unspecified" as special
		/// values.
		/// </summary>
		private class TimeStampPropertyValueConverter : LargeIntegerPropertyValueConverter
		{
			/// <summary>
			/// Numbers and the two tokens are tried before dates, so "never", "unspecified" and
			/// numeric input are read as raw file-time values rather than parsed as date text.
			/// </summary>
			protected override IADsLargeInteger ConvertFromOtherNonLargeIntegerAdsType(object value)
			{
				long number;
				if (TryParseTimestamp(value, out number))
				{
					return new AdsLargeInteger(number);
				}

				DateTime date;
				if (TryParseDateTime(value, out date))
				{
					return new AdsLargeInteger(LocalizationContext.Current.ConverToUtcDateTime(date).ToFileTimeUtc());
				}

				throw CreateCanNotConvertException(value.GetType(), typeof(IADsLargeInteger));
			}

			/// <summary>
			/// Writes the invariant tokens instead of localized words, so ConvertToString output
			/// parses back through TryParseTimestamp.
			/// </summary>
			protected override string ConvertToString(IADsLargeInteger value)
			{
				if (AdsLargeInteger.IsNever(value))
				{
					return LargeIntegerNeverValue;
				}
				else if (AdsLargeInteger.IsUnspecified(value))
				{
					return LargeIntegerUnspecifiedValue;
				}
				else
				{
					try
					{
						// FromFileTimeUtc throws ArgumentOutOfRangeException, a kind of
						// ArgumentException, for values outside DateTime's range; the catch then
						// returns the plain number from the base class.
						var utcdate = DateTime.FromFileTimeUtc(AdsLargeInteger.ToInt64(value));
						var date = LocalizationContext.Current.ConvertToLocalDateTime(utcdate);
						return date.ToString(LocalizationContext.Current.CultureInfo);
					}
					catch (ArgumentException)
					{
						return base.ConvertToString(value);
					}
				}
			}

			/// <summary>
			/// The value has already been normalized to an ADSI large integer by
			/// ConvertToDisplayString; the special values get localized words instead of the
			/// invariant tokens.
			/// </summary>
			protected override string ConvertToDisplayStringCore(object value)
			{
				IADsLargeInteger largeInteger = (IADsLargeInteger) value;
				if (AdsLargeInteger.IsNever(largeInteger))
				{
					return LocalizationContext.Current.GetString(InjectableResourceId.Never);
				}
				if (AdsLargeInteger.IsUnspecified(largeInteger))
				{
					return LocalizationContext.Current.GetString(InjectableResourceId.Unspecified);
				}

				try
				{
					var utcdate = DateTime.FromFileTimeUtc(AdsLargeInteger.ToInt64(largeInteger));
					var date = LocalizationContext.Current.ConvertToLocalDateTime(utcdate); 
					return date.ToString(LocalizationContext.Current.CultureInfo);
				}
				catch (ArgumentException)
				{
					// This calls the public ConvertToString(object). It routes back through
					// ConvertToString(IADsLargeInteger), which hits the same range error and
					// returns the plain number.
					return base.ConvertToString(value);
				}
			}
		}




		/// <summary>
		/// Byte-array values. Strings are read as hex, or as UTF-8 text if they are not valid hex.
		/// The display form names the detected content type and its size rather than showing the
		/// bytes.
		/// </summary>
		private class BinaryPropertyValueConverter : PropertyValueConverter
		{
			public override object ConvertFromLdapSyntax(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				return ConvertLdapValueToByteArray(value);
			}

			public override object ConvertToLdapSyntax(object value)
			{
				return ConvertFromOtherAdsType(value);
			}

			/// <summary>
			/// Byte arrays pass through. Strings go through the overridable ConvertFromString, so
			/// GUID, SID and password subclasses can parse their own text forms.
			/// </summary>
			public override object ConvertFromOtherAdsType(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				if (value is byte[] byteValue)
				{
					return byteValue;
				}

				string stringValue = value as string;
				if (stringValue != null)
				{
					return ConvertFromString(stringValue);
				}

				// Other values are formatted in the context culture and encoded as UTF-8, so the
				// int 42 becomes the two bytes of "42".
				return Encoding.UTF8.GetBytes(Convert.ToString(value, LocalizationContext.Current.CultureInfo));
			}

			protected override string ConvertToStringCore(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				// Forwards to the byte-array overload, which is the extension point the GUID, SID,
				// password and logon-hours subclasses override.
				byte[] byteArray = (byte[]) value;
				return ConvertToStringCore(byteArray);
            }

            protected override string ConvertToDisplayStringCore(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				byte[] byteArray = (byte[]) value;
				return ConvertToDisplayStringCore(byteArray);
			}

			protected virtual  string ConvertToStringCore(byte[] value)
			{
				// Default string form is the hex text of the bytes, which ConvertFromString parses
				// back.
				return Transform.ToHexString(value);
			}

			/// <summary>
			/// Builds "{description} ({size})" from the content type detected from the bytes and
			/// their length; neither part depends on the exact byte values beyond that detection.
			/// </summary>
			protected virtual string ConvertToDisplayStringCore(byte[] value)
			{
				var parser = new MimeParser();
				var description = GetTypeString(MimeParser.Detect(value));

				var size = GetSize(value.Length);

				return string.Format(CultureInfo.InvariantCulture, "{0} ({1})", description, size);
			}

			/// <summary>
			/// Hex text is preferred; any exception from the hex parser makes the string be taken
			/// as UTF-8 text instead.
			/// </summary>
			protected virtual byte[] ConvertFromString(string value)
			{
				try
				{
					return Transform.FromHexString(value);
				}
				catch (Exception)
				{
					return Encoding.UTF8.GetBytes(value);
				}
			}

			/// <summary>
			/// Image types combine the uppercase enum name with the localized word for image, for
			/// example "PNG" plus that word; unrecognized content falls back to the generic
			/// binary-data text.
			/// </summary>
			private static string GetTypeString(MimeTypeEnum type)
			{
				switch (type)
				{
					case MimeTypeEnum.Bmp:
					case MimeTypeEnum.Gif:
					case MimeTypeEnum.Ico:
					case MimeTypeEnum.Jpeg:
					case MimeTypeEnum.Png:
					case MimeTypeEnum.Svg:
						return type.ToString().ToUpper(CultureInfo.InvariantCulture) + " " +
							LocalizationContext.Current.GetString(InjectableResourceId.Image);

					case MimeTypeEnum.Csv:
						return LocalizationContext.Current.GetString(InjectableResourceId.CsvDocument);

					case MimeTypeEnum.Pdf:
						return LocalizationContext.Current.GetString(InjectableResourceId.PdfDocument);

					case MimeTypeEnum.Ods:
					case MimeTypeEnum.Xls:
					case MimeTypeEnum.Xlsx:
						return LocalizationContext.Current.GetString(InjectableResourceId.Workbook);

					case MimeTypeEnum.Doc:
					case MimeTypeEnum.Docx:
					case MimeTypeEnum.Odt:
					case MimeTypeEnum.Rtf:
						return LocalizationContext.Current.GetString(InjectableResourceId.WordDocument);

					case MimeTypeEnum.Zip:
					case MimeTypeEnum.Zip7Z:
						return LocalizationContext.Current.GetString(InjectableResourceId.ZipArchive);

					case MimeTypeEnum.Rar:
						return LocalizationContext.Current.GetString(InjectableResourceId.RarArchive);

					default:
						return LocalizationContext.Current.GetString(InjectableResourceId.BinaryData);
				}
			}

			/// <summary>
			/// Picks the largest unit whose truncated count is above zero, checking terabytes,
			/// gigabytes, megabytes and kilobytes in turn, and shows plain bytes otherwise. A
			/// zero-length value shows as 0 bytes.
			/// </summary>
			private static string GetSize(int byteCount)
			{
				AdmByteQuantifiedSize size = new AdmByteQuantifiedSize(byteCount);

				int value = (int)size.GetTBytes();
				if (value > 0)
				{
					return string.Format(CultureInfo.InvariantCulture, "{0} {1}", value, Strings.TB);
				}

				value = (int) size.GetGBytes();
				if (value > 0)
				{
					return string.Format(CultureInfo.InvariantCulture, "{0} {1}", value, Strings.GB);
				}

				value = (int)size.GetMBytes();
				if (value > 0)
				{
					return string.Format(CultureInfo.InvariantCulture, "{0} {1}", value, Strings.MB);
				}

				value = size.GetKBytes();
				if (value > 0)
				{
					return string.Format(CultureInfo.InvariantCulture, "{0} {1}", value, Strings.KB);
				}

				value = size.GetBytes();
				return string.Format(CultureInfo.InvariantCulture, "{0} {1}", value, Strings.Bytes);
			}
		}

		/// <summary>
		/// Binary values known to hold GUIDs; only the text forms differ from the plain binary
		/// converter.
		/// </summary>
		private class GuidPropertyValueConverter : BinaryPropertyValueConverter
		{
			protected override string ConvertToStringCore(byte[] value)
			{
				try
				{
					// Guid(byte[]) needs exactly 16 bytes; any other length throws, and the hex
					// form is used instead. An empty format string gives the standard hyphenated
					// "D" layout.
					Guid guid = new Guid(value);
					return guid.ToString(string.Empty, LocalizationContext.Current.CultureInfo);
				}
				catch (Exception)
				{
					return base.ConvertToStringCore(value);
				}
			}

			protected override string ConvertToDisplayStringCore(byte[] value)
			{
				try
				{
					Guid guid = new Guid(value);
					return guid.ToString(string.Empty, LocalizationContext.Current.CultureInfo);
				}
				catch (ArgumentException)
				{
					// Only ArgumentException is caught here, so other exceptions from the GUID
					// conversion propagate to the caller.
					return base.ConvertToDisplayStringCore(value);
				}
			}

			/// <summary>
			/// Guid.ToByteArray uses the same byte order that Guid(byte[]) reads, so GUID text
			/// round-trips through these methods. Non-GUID text falls back to hex, then UTF-8.
			/// </summary>
			protected override byte[] ConvertFromString(string value)
			{
				try
				{
					Guid guid = new Guid(value);
					return guid.ToByteArray();
				}
				catch (Exception)
				{
					return base.ConvertFromString(value);
				}
			}
		}

		/// <summary>
		/// Binary security identifiers shown in their string form, with hex as the fallback when
		/// the bytes do not parse.
		/// </summary>
		private class SidPropertyValueConverter : BinaryPropertyValueConverter
		{
            protected override string ConvertToStringCore(byte[] value)
            {
                try
                {
                    // Reads the SID starting at offset 0 of the array; any failure falls back to
                    // hex.
                    return new Sid(value, 0).ToString();
                }
                catch (Exception)
                {
                    return base.ConvertToStringCore(value);
                }
            }

            /// <summary>
            /// Only ArgumentException is caught here, unlike the string form, which catches every
            /// exception.
            /// </summary>
            protected override string ConvertToDisplayStringCore(byte[] value)
            {
                try
                {
                    return new Sid(value, 0).ToString();
                }
                catch (ArgumentException)
                {
                    return base.ConvertToDisplayStringCore(value);
                }
            }

            /// <summary>
            /// Parses SID text and writes its binary form into a buffer sized by BinaryLength; text
            /// that is not a SID falls back to hex, then UTF-8.
            /// </summary>
            protected override byte[] ConvertFromString(string value)
            {
                try
                {
                   	var compose = new Sid(value);
       				var result = new byte[compose.BinaryLength];
       				compose.GetBinaryForm(result, 0);
       				return result;
                }
                catch (Exception)
				{
					return base.ConvertFromString(value);
				}
			}
		}

		/// <summary>
		/// Keeps this attribute as a string; a binary value is taken as a SID and turned into its
		/// string form before the string converter's usual handling.
		/// </summary>
		private class AdmUserOrGroupThatCanJoinComputerToDomainValueConverter : StringPropertyValueConverter
		{
			public override object ConvertFromOtherAdsType(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				var byteValue = value as byte[];
				if (byteValue != null)
				{
					return new Sid(byteValue, 0).ToString();
				}

				return base.ConvertFromOtherAdsType(value);
			}
		}

		/// <summary>
		/// Base for the two LDAP time syntaxes. Values are normalized to UTC DateTime, and
		/// file-time numbers are accepted as well as dates and date strings.
		/// </summary>
		private abstract class DateTimePropertyValueConverter : PropertyValueConverter
		{
			/// <summary>
			/// Checked in order: anything TryParseDateTime accepts, then an ADSI large integer,
			/// then a number or special token taken as a file time. The two special file-time
			/// values give null rather than a date, and other shapes raise InvalidCastException.
			/// </summary>
			public override object ConvertFromOtherAdsType(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				DateTime date;
				if (TryParseDateTime(value, out date))
				{
					// Dates are brought to UTC through the localization context, so local input is
					// shifted by the context's time zone rather than the machine's.
					return LocalizationContext.Current.ConverToUtcDateTime(date);
				}

				if (value is IADsLargeInteger adsValue)
				{
					if (AdsLargeInteger.IsNever(adsValue) || AdsLargeInteger.IsUnspecified(adsValue))
					{
						return null;
					}
					return DateTime.FromFileTimeUtc(AdsLargeInteger.ToInt64(adsValue));
				}

				long fileTime;
				if (TryParseTimestamp(value, out fileTime))
				{
					if (AdsLargeInteger.IsNever(fileTime) || AdsLargeInteger.IsUnspecified(fileTime))
					{
						return null;
					}
					return DateTime.FromFileTimeUtc(fileTime);
				}

				throw CreateCanNotConvertException(value.GetType(), typeof(DateTime));
			}

			/// <summary>
			/// UTC values are shifted into the context's local time before formatting; values of
			/// other kinds are formatted as they are.
			/// </summary>
			protected override string ConvertToStringCore(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				DateTime date = (DateTime) value;
				if (date.Kind == DateTimeKind.Utc)
				{
					date = LocalizationContext.Current.ConvertToLocalDateTime(date);
				}
				return date.ToString(LocalizationContext.Current.CultureInfo);
			}

			protected override string ConvertToDisplayStringCore(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				DateTime date = (DateTime) value;
				if (date.Kind == DateTimeKind.Utc)
				{
					date = LocalizationContext.Current.ConvertToLocalDateTime(date);
				}
				return date.ToString(LocalizationContext.Current.CultureInfo);
			}
		}

		/// <summary>
		/// Reads and writes the LDAP UTC-time text form, with parsing done by the shared Transform
		/// helpers.
		/// </summary>
		private class UtcTimePropertyValueConverter : DateTimePropertyValueConverter
		{
			public override object ConvertFromLdapSyntax(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				return Transform.ParseUtcTime(ConvertLdapValueToString(value));
			}

			public override object ConvertToLdapSyntax(object value)
			{
				object converted = ConvertFromOtherAdsType(value);
				// Null means the input was a "never" or "unspecified" file time; that input is
				// then written as its invariant string instead of a time string.
				if (converted == null)
				{
					return Convert.ToString(value, CultureInfo.InvariantCulture);
				}
				return Transform.ToUtcTime((DateTime) converted);
			}
		}

		/// <summary>
		/// Same as the UTC-time converter but using the generalized-time text form.
		/// </summary>
		private class GeneralizedTimePropertyValueConverter : DateTimePropertyValueConverter
		{
			public override object ConvertFromLdapSyntax(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				return Transform.ParseGeneralizedTime(ConvertLdapValueToString(value));
			}

			public override object ConvertToLdapSyntax(object value)
			{
				object converted = ConvertFromOtherAdsType(value);
				// Same null fallback as the UTC-time converter: special file-time input is written
				// as its own invariant string.
				if (converted == null)
				{
					return Convert.ToString(value, CultureInfo.InvariantCulture);
				}
				return Transform.ToGeneralizedTime((DateTime) converted);
			}
		}

		/// <summary>
		/// Security descriptors are stored in binary, accepted in ADSI, binary or SDDL form, and
		/// shown through AdmSecurityDescriptor.
		/// </summary>
		private class SecurityDescriptorPropertyValueConverter : PropertyValueConverter
		{
			public override object ConvertFromLdapSyntax(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				return ConvertLdapValueToByteArray(value);
			}

			public override object ConvertToLdapSyntax(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				// Raw bytes go to LDAP without change; any other form is normalized to an ADSI
				// descriptor and then serialized to binary.
				if (value.GetType() == typeof(byte[]))
				{
					return value;
				}
				else
				{
					return SecurityDescriptorConvertor.ConvertSecurityDescriptorToBinaryForm((IADsSecurityDescriptor)ConvertFromOtherAdsType(value));
				}
			}

			public override object ConvertFromOtherAdsType(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				// Accepted shapes in order: an ADSI descriptor passes as is, binary is parsed, and
				// a string is parsed as SDDL; others raise InvalidCastException.
				if (value is IADsSecurityDescriptor adsValue)
				{
					return adsValue;
				}

				if (value is byte[] byteValue)
				{
					return SecurityDescriptorConvertor.ConvertBinaryFormToSecurityDescriptor(byteValue);
				}

				if (value is string stringValue)
				{
					return SecurityDescriptorConvertor.ConvertSddlFormToSecurityDescriptor(stringValue);
				}

				throw CreateCanNotConvertException(value.GetType(), typeof(IADsSecurityDescriptor));
			}

			protected override string ConvertToStringCore(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				if (value is AdmSecurityDescriptor adsValue)
				{
					return adsValue.ToString();
				}

				// Anything that is not yet an AdmSecurityDescriptor is wrapped in one to get its
				// text form.
				return new AdmSecurityDescriptor(value).ToString();
			}
		}

		#region User parameters

		/// <summary>
		/// Handles the userParameters attribute. Values are kept in its encoded string form, while
		/// ConvertToString exposes the terminal service settings as readable Name=Value; pairs,
		/// which this converter can also parse back.
		/// </summary>
		private class UserParametersPropertyValueConverter : StringPropertyValueConverter
		{
			/// <summary>
			/// Pairs are written as Name=Value and ended by ';'. A ';' inside a value is doubled,
			/// so only a single ';' ends a pair.
			/// </summary>
			private const char nameValueSeparator = '=';
			private const char propertiesSeparator = ';';

			private const string allowLogonName = "AllowLogon";
			private const string brokenConnectionActionName = "BrokenConnectionAction";
			private const string connectClientDrivesAtLogonName = "ConnectClientDrivesAtLogon";
			private const string connectClientPrintersAtLogonName = "ConnectClientPrintersAtLogon";
			private const string defaultToMainPrinterName = "DefaultToMainPrinter";
			private const string enableRemoteControlName = "EnableRemoteControl";
			private const string homeDirectoryName = "HomeDirectory";
			private const string homeDriveName = "HomeDrive";
			private const string initialProgramName = "InitialProgram";
			private const string maxConnectionTimeName = "MaxConnectionTime";
			private const string maxDisconnectionTimeName = "MaxDisconnectionTime";
			private const string maxIdleTimeName = "MaxIdleTime";
			private const string profilePathName = "ProfilePath";
			private const string reconnectionActionName = "ReconnectionAction";
			private const string workDirectoryName = "WorkDirectory";

			/// <summary>
			/// Byte values are decoded from UTF-8. Strings already in the encoded form pass
			/// through. Strings that contain '=' and parse fully as settings pairs are re-encoded.
			/// Any other string, including one with an unknown name or a bad number, is returned
			/// unchanged.
			/// </summary>
			public override object ConvertFromOtherAdsType(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				UserParamsValue userParameter;
				string userParameterString;
				byte[] userParameterArray;

				if (value is string)
				{
					userParameterString = (string) value;
					if (UserParamsValue.IsUserParametersString(userParameterString))
					{
						return userParameterString;
					}

					// "foo=bar" contains '=' but fails on the unknown name, so the caller's
					// original string is kept rather than an error being raised.
					if (userParameterString.IndexOf(nameValueSeparator) < 0 ||
						!TryParseTerminalServiceSettings(userParameterString, out userParameter))
					{
						return value;
					}

					return userParameter.ToLdapValue();
				}
				else if (value is byte[])
				{
					userParameterArray = (byte[]) value;
					return Encoding.UTF8.GetString(userParameterArray);
				}

				throw CreateCanNotConvertException(value.GetType(), typeof (byte[]));
			}

			/// <summary>
			/// Only strings recognized as encoded userParameters are expanded into readable pairs;
			/// any other string is returned as it is.
			/// </summary>
			protected override string ConvertToStringCore(object value)
			{
				string str = (string) value;
				if (UserParamsValue.IsUserParametersString(str))
				{
					return ConvertToString(UserParamsValue.CreateFromLdapValue(str));
				}
				else
				{
					return str;
				}
			}

			/// <summary>
			/// Integer settings are always written, while string settings are written only when
			/// non-empty, so the output can omit HomeDirectory, HomeDrive, InitialProgram,
			/// ProfilePath and WorkDirectory.
			/// </summary>
			private static string ConvertToString(UserParamsValue value)
			{
				StringBuilder sb = new StringBuilder();
				AppendProperty(allowLogonName, value.AllowLogon, sb);
				AppendProperty(brokenConnectionActionName, value.BrokenConnectionAction, sb);
				AppendProperty(connectClientDrivesAtLogonName, value.ConnectClientDrivesAtLogon, sb);
				AppendProperty(connectClientPrintersAtLogonName, value.ConnectClientPrintersAtLogon, sb);
				AppendProperty(defaultToMainPrinterName, value.DefaultToMainPrinter, sb);
				AppendProperty(enableRemoteControlName, value.EnableRemoteControl, sb);
				if (!string.IsNullOrEmpty(value.HomeDirectory))
				{
					AppendProperty(homeDirectoryName, value.HomeDirectory, sb);
				}
				if (!string.IsNullOrEmpty(value.HomeDrive))
				{
					AppendProperty(homeDriveName, value.HomeDrive, sb);
				}
				if (!string.IsNullOrEmpty(value.InitialProgram))
				{
					AppendProperty(initialProgramName, value.InitialProgram, sb);
				}
				AppendProperty(maxConnectionTimeName, value.MaxConnectionTime, sb);
				AppendProperty(maxDisconnectionTimeName, value.MaxDisconnectionTime, sb);
				AppendProperty(maxIdleTimeName, value.MaxIdleTime, sb);
				if (!string.IsNullOrEmpty(value.ProfilePath))
				{
					AppendProperty(profilePathName, value.ProfilePath, sb);
				}
				AppendProperty(reconnectionActionName, value.ReconnectionAction, sb);
				if (!string.IsNullOrEmpty(value.WorkDirectory))
				{
					AppendProperty(workDirectoryName, value.WorkDirectory, sb);
				}

				return sb.ToString();
			}

			/// <summary>
			/// Integers are formatted in the context culture, matching the culture TryAddProperty
			/// uses to parse them back.
			/// </summary>
			private static void AppendProperty(string propertyName, int propertyValue, StringBuilder result)
			{
				AppendProperty(
					propertyName, propertyValue.ToString(LocalizationContext.Current.CultureInfo), result);
			}

			/// <summary>
			/// Escapes each ';' in the value by doubling it, so HomeDirectory "a;b" is written as
			/// "HomeDirectory=a;;b;"; the parser turns ";;" back into one ';'.
			/// </summary>
			private static void AppendProperty(string propertyName, string propertyValue, StringBuilder result)
			{
				result.Append(propertyName);
				result.Append(nameValueSeparator);

				string str = propertyValue;
				for (int i = 0; i < str.Length; i++)
				{
					char c = str[i];
					if (c == propertiesSeparator)
					{
						result.Append(propertiesSeparator);
					}
					result.Append(c);
				}

				result.Append(propertiesSeparator);
			}

			private enum ParseTerminalServiceSettingsState
			{
				ReadPropertyName,
				ReadPropertyValue,
			}

			/// <summary>
			/// Two-state scanner: text before '=' is the name and text up to a single ';' is the
			/// value. For example, "HomeDrive=H:;AllowLogon=1" yields HomeDrive "H:", and then
			/// AllowLogon 1 from the check after the loop. Any pair that fails makes the whole
			/// parse return false.
			/// </summary>
			private static bool TryParseTerminalServiceSettings(string str, out UserParamsValue result)
			{
				result = new UserParamsValue();

				ParseTerminalServiceSettingsState state = ParseTerminalServiceSettingsState.ReadPropertyName;
				string propertyName = null;
				string propertyValue = null;
				StringBuilder buffer = new StringBuilder();

				for (int i = 0; i < str.Length; i++)
				{
					char c = str[i];
					switch (state)
					{
						case ParseTerminalServiceSettingsState.ReadPropertyName:
							// Only the first '=' of a pair switches to reading the value; later
							// '=' characters in the value are kept as text.
							if (c == nameValueSeparator)
							{
								propertyName = buffer.ToString();
								buffer.Remove(0, buffer.Length);
								state = ParseTerminalServiceSettingsState.ReadPropertyValue;
							}
							else
							{
								buffer.Append(c);
							}
							break;

						case ParseTerminalServiceSettingsState.ReadPropertyValue:
							if (c == propertiesSeparator)
							{
								// A doubled ';' is an escaped semicolon. The index skips the
								// second one so it is not read as a pair end; for example "a;;b;"
								// reads the value "a;b".
								if ((i < str.Length - 1) && (str[i + 1] == propertiesSeparator))
								{
									buffer.Append(c);
									i++;
								}
								else
								{
									propertyValue = buffer.ToString();
									buffer.Remove(0, buffer.Length);

									if (!TryAddProperty(propertyName, propertyValue, result))
									{
										return false;
									}

									propertyName = null;
									propertyValue = null;
									state = ParseTerminalServiceSettingsState.ReadPropertyName;
								}
							}
							else
							{
								buffer.Append(c);
							}
							break;
					}
				}

				// Handles a final pair with no trailing ';'. Text after the last ';' that never
				// reached an '=' leaves propertyName null and is dropped.
				if ((propertyName != null) && !TryAddProperty(propertyName, buffer.ToString(), result))
				{
					return false;
				}

				return true;
			}

			/// <summary>
			/// Names match case-insensitively. An empty or unknown name gives false, and so does an
			/// integer field whose text int.Parse rejects, because the catch turns that into false.
			/// </summary>
			private static bool TryAddProperty(string propertyName, string propertyValue, UserParamsValue result)
			{
				if (string.IsNullOrEmpty(propertyName))
				{
					return false;
				}

				try
				{
					if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, allowLogonName))
					{
						result.AllowLogon = int.Parse(propertyValue, LocalizationContext.Current.CultureInfo);
					}
					else if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, brokenConnectionActionName))
					{
						result.BrokenConnectionAction = int.Parse(propertyValue, LocalizationContext.Current.CultureInfo);
					}
					else if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, connectClientDrivesAtLogonName))
					{
						result.ConnectClientDrivesAtLogon = int.Parse(
							propertyValue, LocalizationContext.Current.CultureInfo);
					}
					else if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, connectClientPrintersAtLogonName))
					{
						result.ConnectClientPrintersAtLogon = int.Parse(
							propertyValue, LocalizationContext.Current.CultureInfo);
					}
					else if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, defaultToMainPrinterName))
					{
						result.DefaultToMainPrinter = int.Parse(propertyValue, LocalizationContext.Current.CultureInfo);
					}
					else if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, enableRemoteControlName))
					{
						result.EnableRemoteControl = int.Parse(propertyValue, LocalizationContext.Current.CultureInfo);
					}
					else if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, homeDirectoryName))
					{
						result.HomeDirectory = propertyValue;
					}
					else if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, homeDriveName))
					{
						result.HomeDrive = propertyValue;
					}
					else if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, initialProgramName))
					{
						result.InitialProgram = propertyValue;
					}
					else if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, maxConnectionTimeName))
					{
						result.MaxConnectionTime = int.Parse(propertyValue, LocalizationContext.Current.CultureInfo);
					}
					else if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, maxDisconnectionTimeName))
					{
						result.MaxDisconnectionTime = int.Parse(propertyValue, LocalizationContext.Current.CultureInfo);
					}
					else if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, maxIdleTimeName))
					{
						result.MaxIdleTime = int.Parse(propertyValue, LocalizationContext.Current.CultureInfo);
					}
					else if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, profilePathName))
					{
						result.ProfilePath = propertyValue;
					}
					else if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, reconnectionActionName))
					{
						result.ReconnectionAction = int.Parse(propertyValue, LocalizationContext.Current.CultureInfo);
					}
					else if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, workDirectoryName))
					{
						result.WorkDirectory = propertyValue;
					}
					else
					{
						return false;
					}
				}
				catch (Exception)
				{
					return false;
				}

				return true;
			}
		}

		#endregion

		#region "Convert" passwords

		/// <summary>
		/// Passwords in unicodePwd form. Strings are converted with the ADSI helper instead of hex
		/// parsing.
		/// </summary>
		private class UnicodePwdPropertyValueConverter : BinaryPropertyValueConverter
		{
			protected override byte[] ConvertFromString(string value)
			{
				return AdsiConvert.ConvertPasswordToUnicodePwd(value);
			}

			protected override string ConvertToStringCore(byte[] value)
			{
				// ConvertToString still returns the decoded password text; only the display form
				// is masked.
				return AdsiConvert.ConvertPasswordFromUnicodePwd(value);
			}

			protected override  string ConvertToDisplayStringCore(byte[] value)
			{
				// Do not show real password.
				return "******";
			}
		}

		#endregion

		/// <summary>
		/// Group type integers shown as a scope word and a type word, separated by a comma.
		/// </summary>
		private class GroupTypePropertyValueConverter : Int32PropertyValueConverter
		{
			protected override string ConvertToDisplayStringCore(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				// The scope flags are tested in order: domain local, global, then universal, and
				// the first match wins. Security-enabled decides between security and
				// distribution. If no scope flag is set, the text starts with the comma.
				ADS_GROUP_TYPE_ENUM groupType = (ADS_GROUP_TYPE_ENUM) value;

				StringBuilder result = new StringBuilder();
				if ((groupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP) ==
				    ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP)
				{
					result.Append(LocalizationContext.Current.GetString(InjectableResourceId.Local));
				}
				else if ((groupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP) ==
				         ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP)
				{
					result.Append(LocalizationContext.Current.GetString(InjectableResourceId.Global));
				}
				else if ((groupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP) ==
				         ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP)
				{
					result.Append(LocalizationContext.Current.GetString(InjectableResourceId.Universal));
				}

				result.Append(",");

				if ((groupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_SECURITY_ENABLED) ==
				    ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_SECURITY_ENABLED)
				{
					result.Append(LocalizationContext.Current.GetString(InjectableResourceId.Security));
				}
				else
				{
					result.Append(LocalizationContext.Current.GetString(InjectableResourceId.Distribution));
				}


				return result.ToString();
			}
		}

		/// <summary>
		/// Initial passwords are kept as plain strings; only the display form is masked, whatever
		/// the value.
		/// </summary>
		private class AdmO365AccountInitialPasswordValueConverter : StringPropertyValueConverter
		{
			protected override string ConvertToDisplayStringCore(object value)
			{
				return "******";
			}
		}

		#endregion

		/// <summary>
		/// Integer bit sets shown as the comma-joined names of the descriptors whose bits are set;
		/// a value matching none gives an empty string.
		/// </summary>
		private class FlagsPropertyValueConverter : Int32PropertyValueConverter
		{
			public FlagsPropertyValueConverter(FlagDescriptor[] flagDescriptors)
			{
				if (flagDescriptors == null)
				{
					throw new ArgumentNullException("flagDescriptors");
				}

				// Holds the array passed in rather than a copy of it; its order sets the order of
				// names in the output.
				this.flagDescriptors = flagDescriptors;
			}

			protected override string ConvertToDisplayStringCore(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				int number = (int) value;
				StringBuilder result = new StringBuilder();
				for (int i = 0; i < flagDescriptors.Length; i++)
				{
					FlagDescriptor flag = flagDescriptors[i];

					// Every bit of a descriptor must be set for it to match, so a mask with
					// several bits needs all of them.
					if ((number & flag.Flag) == flag.Flag)
					{
						if (result.Length > 0)
						{
							result.Append(",");
						}
						result.Append(flag.DisplayName);
					}
				}
				return result.ToString();
			}


			private FlagDescriptor[] flagDescriptors;
		}

		/// <summary>
		/// Pairs a bit mask with the text shown when that mask is set.
		/// </summary>
		private class FlagDescriptor
		{
			public FlagDescriptor(int flag, string displayName)
			{
				this.flag = flag;
				this.displayName = displayName;
			}

			public int Flag
			{
				get { return flag; }
			}

			public string DisplayName
			{
				get { return displayName; }
			}


			private int flag;
			private string displayName;
		}

		#region Converting logon hours

		/// <summary>
		/// Logon hours stored as a binary bit vector. The display form is a localized summary of
		/// the allowed weekdays and hour ranges in the context's time zone and week order.
		/// </summary>
		private class LogonHoursPropertyValueConverter : BinaryPropertyValueConverter
		{
			/// <summary>
			/// Keeps the context current at construction time; the table instance is built by the
			/// type initializer, so it keeps the context of that moment.
			/// </summary>
			public LogonHoursPropertyValueConverter()
			{
				this.localizationContext = LocalizationContext.Current;
			}

			public LogonHoursPropertyValueConverter(LocalizationContext localizationContext)
			{
				this.localizationContext = localizationContext;
			}

			protected override string ConvertToDisplayStringCore(byte[] value)
			{
				// Value length should be 21 bytes (with bit for each hour of the week)
				// If value length does not equal 21 bytes -> return Not Available

				if (value.Length != ValueSize)
				{
					return localizationContext.GetString(InjectableResourceId.NotAvailable);
				}

				// BitArray numbers bits from the least significant bit of byte 0, so bit k is hour
				// k of the 168-hour week.
				var logonHoursBitVector = new BitArray(value);
				// The bit index is treated as a UTC hour of the week starting at Sunday 00:00, and
				// the context's offset moves it to local hours.
				var tzOffset = GetTimeZoneOffset();

				// First day of the week in the current culture
				var firstLogonHourInDay = (int)localizationContext.CultureInfo.DateTimeFormat.FirstDayOfWeek;

				var logonHoursAllowedOnDates = new List<LogonHoursDay>(DaysPerWeek);

				for (int i = 0; i < DaysPerWeek; i++)
				{
					int dayIndex = (i + firstLogonHourInDay) % DaysPerWeek; // 0, 1,...,6
					// Finds the bit for local midnight of the day. With Monday (1) and an offset
					// of +2, (24 - 2 + 168) % 168 = 22, which is Sunday 22:00 UTC; for Sunday (0)
					// it wraps to 166. Adding 168 keeps the value non-negative before the modulo.
					int logonHourInWeek = (dayIndex * HoursPerDay - tzOffset + HoursPerWeek) % HoursPerWeek;
					var day = new LogonHoursDay((DayOfWeek)dayIndex, logonHoursBitVector, logonHourInWeek, localizationContext);
					// Days with no allowed hours are left out, so all later steps see only allowed
					// days, still in culture order.
					if (day.Intervals.Count != 0)
					{
						logonHoursAllowedOnDates.Add(day);
					}
				}

				if (logonHoursAllowedOnDates.Count == 0)
				{
					return localizationContext.GetString(InjectableResourceId.Never);
				}

				// Fast path: when every allowed day has the same single interval, one phrase in
				// long form covers all of them, and a whole-day interval on all seven days becomes
				// the "anytime" text.
				if (logonHoursAllowedOnDates[0].Intervals.Count == 1)
				{
					LogonHoursInterval commonInterval = logonHoursAllowedOnDates[0].Intervals[0];
					if (logonHoursAllowedOnDates.All(x => x.Intervals.Count == 1 && commonInterval.Equals(x.Intervals[0])))
					{
						if (commonInterval.IsWholeDay && logonHoursAllowedOnDates.Count == DaysPerWeek)
						{
							return localizationContext.GetString(InjectableResourceId.Anytime);
						}

						var formatedDay = FormatDays(logonHoursAllowedOnDates.Select(x => x.DayOfWeek).ToArray(), false);
						var formatedInterval = commonInterval.ToString(false);
						return string.Format(localizationContext.CultureInfo, DayHoursFormat, formatedDay, formatedInterval);
					}
				}

				// Groups runs of adjacent allowed days sharing an interval. A day's list is stored
				// while the next allowed day has the same interval and is emitted as one "days
				// hours" phrase when the run ends. For example, Mon and Tue 9-17 with Wed 9-12
				// gives a Mon to Tue phrase and a Wed phrase.
				var daysForInterval = new Dictionary<LogonHoursInterval, List<DayOfWeek>>();
				var result = new StringBuilder();
				for (int i = 0; i < logonHoursAllowedOnDates.Count; ++i)
				{
					LogonHoursDay currentDay = logonHoursAllowedOnDates[i];
					LogonHoursDay nextDay = null;
					if (i < logonHoursAllowedOnDates.Count - 1)
					{
						nextDay = logonHoursAllowedOnDates[i + 1];
					}

					for (int j = 0; j < currentDay.Intervals.Count; ++j)
					{
						LogonHoursInterval currentDayInterval = currentDay.Intervals[j];
						List<DayOfWeek> daysList;
						// A list already stored for this interval means the previous day's run
						// continues; otherwise a new run starts with just this day.
						if (!daysForInterval.TryGetValue(currentDayInterval, out daysList))
						{
							daysList = new List<DayOfWeek>(DaysPerWeek);
						}

						daysList.Add(currentDay.DayOfWeek);

						// Adjacency is by position among allowed days, not by calendar, so days
						// without allowed hours between two days do not break a run here;
						// FormatDays splits such runs into ranges.
						if (nextDay != null && nextDay.Intervals.Contains(currentDayInterval))
						{
							if (!daysForInterval.ContainsKey(currentDayInterval))
							{
								daysForInterval.Add(currentDayInterval, daysList);
							}
						}
						else
						{
							// Ending the run removes the stored list, so a later reappearance of
							// the same interval starts a new run.
							daysForInterval.Remove(currentDayInterval);
							if (result.Length > 0)
							{
								result.Append(Separator);
							}
							result.AppendFormat(
								localizationContext.CultureInfo, DayHoursFormat, FormatDays(daysList, true),
								currentDayInterval.ToString(true));
						}
					}
				}
				return result.ToString();
			}

			/// <summary>
			/// Turns a day list into text: all seven days give the "everyday" text, and otherwise
			/// consecutive days collapse into ranges. For example, Mon, Tue, Wed, Fri becomes "Mon
			/// - Wed" and "Fri", joined by the "and" template.
			/// </summary>
			private string FormatDays(IList<DayOfWeek> days, bool isShortFormat)
			{
				StringBuilder result = new StringBuilder();

				if (days.Count == 7)
				{
					return localizationContext.GetString(InjectableResourceId.Everyday);
				}

				List<string> formatedDays = new List<string>();
				int startIndex = 0;
				for (int i = 0; i < days.Count; ++i)
				{
					var day = days[i];
					bool isLastDayOfTheInterval = false;

					if (i == days.Count - 1)
					{
						isLastDayOfTheInterval = true;
					}
					else
					{
						var nextDay = days[i + 1];
						// Day values wrap modulo 7, so Saturday (6) followed by Sunday (0)
						// continues a range.
						if ((((int)day + 1) % 7) != ((int)nextDay))
						{
							isLastDayOfTheInterval = true;
						}
					}

					if (isLastDayOfTheInterval)
					{
						// week day start from 0. 0 - Sunday, 1 - Monday and so on.
						var intervalStart = days[startIndex];
						var intervalEnd = day;

						if (intervalStart == intervalEnd)
						{
							formatedDays.Add(FormatDay(day, isShortFormat));
						}
						else
						{
							// Short form uses a plain dash; long form uses the localized "through"
							// template.
							var fmt = isShortFormat ? "{0} - {1}" : localizationContext.GetString(InjectableResourceId.ThroughTemplate);
							formatedDays.Add(string.Format(localizationContext.CultureInfo, fmt, FormatDay(intervalStart, isShortFormat), FormatDay(intervalEnd, isShortFormat)));
						}

						startIndex = i + 1;
					}
				}

				// A single range or day needs no joining template.
				if (formatedDays.Count == 1)
				{
					return formatedDays[0];
				}

				// All but the last part are joined with ", " and then combined with the last part
				// through the localized "and" template; for example "A, B" and "C" fill its two
				// slots.
				for (int i = 0; i < formatedDays.Count - 1; ++i)
				{
					if (result.Length != 0)
					{
						result.Append(Separator);
					}
					result.Append(formatedDays[i]);
				}

				return string.Format(localizationContext.CultureInfo, localizationContext.GetString(InjectableResourceId.AndTemplate), result, formatedDays[formatedDays.Count - 1]);
			}

			/// <summary>
			/// Short form uses the culture's abbreviated day names and long form its full names.
			/// </summary>
			private string FormatDay(DayOfWeek day, bool isShortFormat)
			{
				var c = localizationContext.CultureInfo;
				if (isShortFormat)
				{
					return c.DateTimeFormat.GetAbbreviatedDayName(day);
				}
				else
				{
					return c.DateTimeFormat.GetDayName(day);
				}
			}

			/// <summary>
			/// Uses the zone's base offset, so daylight saving time is not applied, and the int
			/// cast drops fractions, so an offset of +5:30 counts as 5 hours.
			/// </summary>
			private int GetTimeZoneOffset()
			{
				return (int)localizationContext.TimeZone.BaseUtcOffset.TotalHours;
			}

            // Nested class
			private class LogonHoursDay
			{
				/// <summary>
				/// Scans the 24 bits starting at the day's first bit, wrapping at 168, and collects
				/// runs of set bits as intervals of local hours with an exclusive end; for example,
				/// hours 9 to 16 set give the interval 9 to 17.
				/// </summary>
				public LogonHoursDay(DayOfWeek dayOfWeek, BitArray logonHours, int dayIndexInLogonHours, LocalizationContext localizationContext)
				{
					this.dayOfWeek = dayOfWeek;
					this.intervals = new List<LogonHoursInterval>();
					byte intervalStart = 0;
					byte intervalEnd = 0;
					for (int i = 0; i < HoursPerDay; ++i)
					{
						if (logonHours[(dayIndexInLogonHours + i) % HoursPerWeek])
						{
							// An end of 0 marks that no run is open; an open run always has an end
							// of at least 1, so the marker cannot clash with a real run.
							if (intervalEnd == 0)
							{
								intervalStart = (byte)i;
								intervalEnd = (byte)(i + 1);
							}
							else
							{
								++intervalEnd;
							}
						}
						else
						{
							if (intervalEnd != 0)
							{
								var interval = new LogonHoursInterval(intervalStart, intervalEnd, localizationContext);
								intervals.Add(interval);
								intervalEnd = 0;
							}
						}
					}

					// A run still open at the end of the day is closed at hour 24, so a fully
					// allowed day becomes the interval 0 to 24.
					if (intervalEnd != 0)
					{
						var interval = new LogonHoursInterval(intervalStart, intervalEnd, localizationContext);
						intervals.Add(interval);
					}
				}

				public DayOfWeek DayOfWeek { get { return dayOfWeek; } }

				public List<LogonHoursInterval> Intervals { get { return intervals; } }


				private DayOfWeek dayOfWeek;
				private List<LogonHoursInterval> intervals;
			}

            // Nested structure
			private struct LogonHoursInterval
			{
				public LogonHoursInterval(byte startTime, byte endTime, LocalizationContext localizationContext)
				{
					this.startTime = startTime;
					this.endTime = endTime;
					this.localizationContext = localizationContext;
				}

				/// <summary>
				/// True only for the span 0 to 24, which LogonHoursDay produces when all 24 bits of
				/// the day are set.
				/// </summary>
				public bool IsWholeDay { get { return startTime == 0 && endTime == HoursPerDay; } }

				/// <summary>
				/// Boxed comparison only matches another LogonHoursInterval and then defers to the
				/// typed Equals below.
				/// </summary>
				public override bool Equals(object obj)
				{
					if (obj == null)
					{
						return false;
					}
					if (obj.GetType() != typeof(LogonHoursInterval))
					{
						return false;
					}

					return Equals((LogonHoursInterval)obj);
				}

				/// <summary>
				/// Mixes the same two fields Equals compares, so equal intervals hash alike, as the
				/// grouping dictionary requires.
				/// </summary>
				public override int GetHashCode()
				{
					return startTime.GetHashCode() * 397
						   ^ endTime.GetHashCode();
				}

				public override string ToString()
				{
					return ToString(false);
				}

				public bool Equals(LogonHoursInterval other)
				{
					return startTime == other.startTime && endTime == other.endTime;
				}

				/// <summary>
				/// A whole day gives the lowercase "anytime" text; otherwise both ends use the
				/// culture's short time pattern, with a dash in short form or the "from to"
				/// template in long form.
				/// </summary>
				public string ToString(bool isShortFormat)
				{
					if (IsWholeDay)
					{
						return localizationContext.GetString(InjectableResourceId.AnytimeLowerCase);
					}

					var startTimeStr = FormatTime(startTime);
					var endTimeStr = FormatTime(endTime);
					var format = isShortFormat ? "{0} - {1}" : localizationContext.GetString(InjectableResourceId.FromToTemplate);

					return string.Format(localizationContext.CultureInfo, format, startTimeStr, endTimeStr);
				}

				/// <summary>
				/// Adds the hour to today's midnight to format it with the culture's short time
				/// pattern; an end hour of 24 rolls over to the next midnight and shows as
				/// midnight.
				/// </summary>
				private string FormatTime(byte hour)
				{
					var dateTime = DateTime.Today;
					dateTime = dateTime.AddHours(hour);
					return dateTime.ToString("t", localizationContext.CultureInfo);
				}


				private readonly byte startTime;
				private readonly byte endTime;
				private readonly LocalizationContext localizationContext;
			}


			/// <summary>
			/// The 21 bytes hold 168 bits, one for each hour of the week (24 x 7 = HoursPerWeek).
			/// </summary>
			private const int ValueSize = 21;
			private const int DaysPerWeek = 7;
			private const int HoursPerDay = 24;
			private const int HoursPerWeek = 24 * DaysPerWeek;
			private const string Separator = ", ";
			private const string DayHoursFormat = "{0} {1}";


			/// <summary>
			/// Supplies the culture, time zone and localized strings for all display text,
			/// including that of the nested day and interval types.
			/// </summary>
			private readonly LocalizationContext localizationContext;
		}

		#endregion

		#region Exchange value converters

		/// <summary>
		/// Shows the Exchange recipient type detail value as one localized type name when it
		/// exactly equals one of the listed values.
		/// </summary>
		private class ExchRecipientTypeDetailsPropertyValueConverter : LargeIntegerPropertyValueConverter
		{
			protected override string ConvertToDisplayStringCore(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

                // Converts to a 64-bit number because several listed values exceed the Int32
                // range.
                long val = AdsLargeInteger.ToInt64((IADsLargeInteger)value);
                switch (val)
                {
                    case 1L:
                        return LocalizationContext.Current.GetString(InjectableResourceId.RecipientTypeUserMailbox);
                    case 2L:
                        return LocalizationContext.Current.GetString(InjectableResourceId.RecipientTypeLinkedMailbox);
                    case 4L:
                        return LocalizationContext.Current.GetString(InjectableResourceId.RecipientTypeSharedMailbox);
                    case 8L:
                        return LocalizationContext.Current.GetString(InjectableResourceId.RecipientTypeLegacyMailbox);
                    case 16L:
                        return LocalizationContext.Current.GetString(InjectableResourceId.RecipientTypeRoomMailbox);
                    case 32L:
                        return LocalizationContext.Current.GetString(InjectableResourceId.RecipinetTypeEquipmentMailbox);
                    case 64L:
                        return LocalizationContext.Current.GetString(InjectableResourceId.RecipientTypeMailContact);
                    case 128L:
                        return LocalizationContext.Current.GetString(InjectableResourceId.RecipientTypeMailUser);
                    case 256L:
                        return LocalizationContext.Current.GetString(InjectableResourceId.RecipientTypeMailEnabledUniversalDistributionGroup);
                    case 512L:
                        return LocalizationContext.Current.GetString(InjectableResourceId.RecipientTypeMailEnabledNonUniversalDistributionGroup);
                    case 1024L:
                        return LocalizationContext.Current.GetString(InjectableResourceId.RecipientTypeMailEnabledUniversalSecurityGroup);
                    case 2048L:
                        return LocalizationContext.Current.GetString(InjectableResourceId.RecipientTypeDynamicDistributionGroup);
                    case 4096L:
                        return LocalizationContext.Current.GetString(InjectableResourceId.RecipientTypePublicFolder);
                    case 8192L:
                        return LocalizationContext.Current.GetString(InjectableResourceId.RecipientTypeSystemAttendantMailbox);
                    case 16384L:
                        return LocalizationContext.Current.GetString(InjectableResourceId.RecipientTypeSystemMailbox);
                    case 32768L:
                        return LocalizationContext.Current.GetString(InjectableResourceId.RecipientTypeCrossForestMailContact);
                    case 65536L:
                        return LocalizationContext.Current.GetString(InjectableResourceId.RecipientTypeUser);
                    case 131072L:
                        return LocalizationContext.Current.GetString(InjectableResourceId.RecipientTypeContact);
                    case 262144L:
                        return LocalizationContext.Current.GetString(InjectableResourceId.RecipientTypeUniversalDistributionGroup);
                    case 524288L:
                        return LocalizationContext.Current.GetString(InjectableResourceId.RecipientTypeUniversalSecurityGroup);
                    case 1048576L:
                        return LocalizationContext.Current.GetString(InjectableResourceId.RecipientTypeNonUniversalGroup);
                    case 2097152L:
                        return LocalizationContext.Current.GetString(InjectableResourceId.RecipientTypeDisabledUser);
                    case 4194304L:
                        return LocalizationContext.Current.GetString(InjectableResourceId.RecipientTypeMicrosoftExchange);
                    case 8388608L:
                        return LocalizationContext.Current.GetString(InjectableResourceId.RecipientTypeArbitrationMailbox);
                    case 16777216L:
                        return LocalizationContext.Current.GetString(InjectableResourceId.RecipientTypeMailboxPlan);
                    case 33554432L:
                        return LocalizationContext.Current.GetString(InjectableResourceId.RecipientTypeLinkedUser);
                    case 268435456L:
                        return LocalizationContext.Current.GetString(InjectableResourceId.RecipientTypeRoomList);
                    case 536870912L:
                        return LocalizationContext.Current.GetString(InjectableResourceId.RecipientTypeDiscoveryMailbox);
                    case 1073741824L:
                        return LocalizationContext.Current.GetString(InjectableResourceId.RecipientTypeRoleGroup);
                    case 2147483648L:
                        return LocalizationContext.Current.GetString(InjectableResourceId.RecipientTypeRemoteUserMailbox);
                    case 4294967296L:
                        return LocalizationContext.Current.GetString(InjectableResourceId.RecipientTypeComputer);
                    case 8589934592L:
                        return LocalizationContext.Current.GetString(InjectableResourceId.RecipientTypeRemoteRoomMailbox);
                    case 17179869184L:
                        return LocalizationContext.Current.GetString(InjectableResourceId.RecipientTypeRemoteEquipmentMailbox);
                    case 34359738368L:
                        return LocalizationContext.Current.GetString(InjectableResourceId.RecipientTypeRemoteSharedMailbox);
                    case 68719476736L:
                        return LocalizationContext.Current.GetString(InjectableResourceId.RecipientTypePublicFolderMailbox);
                    case 137438953472L:
                        return LocalizationContext.Current.GetString(InjectableResourceId.RecipientTypeTeamMailbox);
                    case 274877906944L:
                        return LocalizationContext.Current.GetString(InjectableResourceId.RecipientTypeRemoteTeamMailbox);
                    case 549755813888L:
                        return LocalizationContext.Current.GetString(InjectableResourceId.RecipientTypeMonitoringMailbox);
                    case 1099511627776L:
                        return LocalizationContext.Current.GetString(InjectableResourceId.RecipientTypeGroupMailbox);
                    case 2199023255552L:
                        return LocalizationContext.Current.GetString(InjectableResourceId.RecipientTypeLinkedRoomMailbox);
                    case 4398046511104L:
                        return LocalizationContext.Current.GetString(InjectableResourceId.RecipientTypeAuditLogMailbox);
                    case 8796093022208L:
                        return LocalizationContext.Current.GetString(InjectableResourceId.RecipientTypeRemoteGroupMailbox);
                }

                // Values that are not listed, including combinations of listed values, fall back
                // to the base display, which ends as the plain number in the context culture.
                return base.ConvertToDisplayStringCore(value);
            }
        }

        /// <summary>
        /// Shows the remote recipient type as the localized names of its set bits, comma-separated,
        /// checked from 128 down to 1.
        /// </summary>
        private class ExchRemoteRecipientTypePropertyValueConverter : LargeIntegerPropertyValueConverter
        {
            protected override string ConvertToDisplayStringCore(object value)
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                long number = AdsLargeInteger.ToInt64((IADsLargeInteger) value);
                StringBuilder result = new StringBuilder();

                // Each matched bit group is subtracted from the number, so whatever remains
                // afterwards is made of bits no branch recognized.
                if ((number & 128) != 0)
                {
                    result.Append(
                        LocalizationContext.Current.GetString(InjectableResourceId.RemoteRecipientTeamMailbox));
                    number -= 128;
                }

                // 96 is 64 and 32 together and is taken as one combined name before the single-bit
                // checks. For example, 97 shows the shared-mailbox name followed by the
                // provision-mailbox name.
                if ((number & 96) == 96)
                {
                    AddCommaSeparator(result);
                    result.Append(
                        LocalizationContext.Current.GetString(InjectableResourceId.RemoteRecipientSharedMailbox));
                    number -= 96;
                }

                if ((number & 64) != 0)
                {
                    AddCommaSeparator(result);
                    result.Append(
                        LocalizationContext.Current.GetString(InjectableResourceId.RemoteRecipientEquipmentMailbox));
                    number -= 64;
                }

                if ((number & 32) != 0)
                {
                    AddCommaSeparator(result);
                    result.Append(
                        LocalizationContext.Current.GetString(InjectableResourceId.RemoteRecipientRoomMailbox));
                    number -= 32;
                }

                if ((number & 16) != 0)
                {
                    AddCommaSeparator(result);
                    result.Append(
                        LocalizationContext.Current.GetString(InjectableResourceId.RemoteRecipientDeprovisionArchive));
                    number -= 16;
                }

                if ((number & 8) != 0)
                {
                    AddCommaSeparator(result);
                    result.Append(
                        LocalizationContext.Current.GetString(InjectableResourceId.RemoteRecipientDeprovisionMailbox));
                    number -= 8;
                }

                if ((number & 4) != 0)
                {
                    AddCommaSeparator(result);
                    result.Append(LocalizationContext.Current.GetString(InjectableResourceId.RemoteRecipientMigrated));
                    number -= 4;
                }

                if ((number & 2) != 0)
                {
                    AddCommaSeparator(result);
                    result.Append(
                        LocalizationContext.Current.GetString(InjectableResourceId.RemoteRecipientProvisionArchive));
                    number -= 2;
                }

                if ((number & 1) != 0)
                {
                    AddCommaSeparator(result);
                    result.Append(
                        LocalizationContext.Current.GetString(InjectableResourceId.RemoteRecipientProvisionMailbox));
                    number -= 1;
                }

                // Any bits left over make the method discard the text built so far and show the
                // plain number instead.
                if (number != 0)
                {
                    return base.ConvertToDisplayStringCore(value);
                }

                return result.ToString();
            }

            /// <summary>
            /// Adds ", " only between entries, so the first name has no leading separator.
            /// </summary>
            private static void AddCommaSeparator(StringBuilder stringBuilder)
            {
                if (stringBuilder.Length > 0)
                {
                    stringBuilder.Append(", ");
                }
            }
        }

        /// <summary>
        /// Shows the Exchange recipient display type as one localized name for each listed exact
        /// value.
        /// </summary>
        private class ExchRecipientDisplayTypePropertyValueConverter : Int32PropertyValueConverter
		{
			protected override string ConvertToDisplayStringCore(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				// Reads the bits as unsigned so that values with the high bit set, negative as
				// int, such as 0x80000006, match the unsigned cases.
				uint number = (uint) (int) value;
				switch (number)
				{
					case 0:
						return LocalizationContext.Current.GetString(InjectableResourceId.RecipientDisplayTypeMailboxUser);
					case 1:
						return LocalizationContext.Current.GetString(InjectableResourceId.RecipientDisplayTypeDistributionGroup);
					case 2:
						return LocalizationContext.Current.GetString(InjectableResourceId.RecipientDisplayTypePublicFolder);
					case 3:
						return LocalizationContext.Current.GetString(InjectableResourceId.RecipientDisplayTypeDynamicDistributionGroup);
					case 4:
						return LocalizationContext.Current.GetString(InjectableResourceId.RecipientDisplayTypeOrganization);
					case 5:
						return LocalizationContext.Current.GetString(InjectableResourceId.RecipientDisplayTypePrivateDistributionList);
					case 6:
						return LocalizationContext.Current.GetString(InjectableResourceId.RecipientDisplayTypeRemoteMailUser);
					case 7:
						return LocalizationContext.Current.GetString(InjectableResourceId.RecipientDisplayTypeConferenceRoomMailbox);
					case 8:
						return LocalizationContext.Current.GetString(InjectableResourceId.RecipientDisplayTypeEquipmentMailbox);
					case 10:
						return LocalizationContext.Current.GetString(InjectableResourceId.RecipientDisplayTypeArbitrationMailbox);
					case 11:
						return LocalizationContext.Current.GetString(InjectableResourceId.RecipientDisplayTypeMailboxPlan);
					case 12:
						return LocalizationContext.Current.GetString(InjectableResourceId.RecipientDisplayTypeLinkedUser);
					case 15:
						return LocalizationContext.Current.GetString(InjectableResourceId.RecipientDisplayTypeRoomList);
					case 16:
						return LocalizationContext.Current.GetString(InjectableResourceId.RecipientDisplayTypeTeamMailboxUser);
					case 17:
						return LocalizationContext.Current.GetString(InjectableResourceId.RecipientDisplayTypeGroupMailboxUser);
					case 18:
						return LocalizationContext.Current.GetString(InjectableResourceId.RecipientDisplayTypeSchedulingMailbox);
					case 0x40000000:
						return LocalizationContext.Current.GetString(InjectableResourceId.RecipientDisplayTypeACLableMailboxUser);
					case 0x40000006:
						return LocalizationContext.Current.GetString(InjectableResourceId.RecipientDisplayTypeACLableRemoteMailUser);
					case 0x40000009:
						return LocalizationContext.Current.GetString(InjectableResourceId.RecipientDisplayTypeSecurityDistributionGroup);
					case 0x40000010:
						return LocalizationContext.Current.GetString(InjectableResourceId.RecipientDisplayTypeACLableTeamMailboxUser);
					case 0x80000006:
						return LocalizationContext.Current.GetString(InjectableResourceId.RecipientDisplayTypeSyncedMailboxUser);
					case 0x80000101:
						return LocalizationContext.Current.GetString(InjectableResourceId.RecipientDisplayTypeSyncedUDGasUDG);
					case 0x80000106:
						return LocalizationContext.Current.GetString(InjectableResourceId.RecipientDisplayTypeSyncedUDGasContact);
					case 0x80000206:
						return LocalizationContext.Current.GetString(InjectableResourceId.RecipientDisplayTypeSyncedPublicFolder);
					case 0x80000306:
						return LocalizationContext.Current.GetString(InjectableResourceId.RecipientDisplayTypeSyncedDynamicDistributionGroup);
					case 0x80000606:
						return LocalizationContext.Current.GetString(InjectableResourceId.RecipientDisplayTypeSyncedRemoteMailUser);
					case 0x80000706:
						return LocalizationContext.Current.GetString(InjectableResourceId.RecipientDisplayTypeSyncedConferenceRoomMailbox);
					case 0x80000806:
						return LocalizationContext.Current.GetString(InjectableResourceId.RecipientDisplayTypeSyncedEquipmentMailbox);
					case 0x80000901:
						return LocalizationContext.Current.GetString(InjectableResourceId.RecipientDisplayTypeSyncedUSGasUDG);
					case 0x80000906:
						return LocalizationContext.Current.GetString(InjectableResourceId.RecipientDisplayTypeSyncedUSGasContact);
					case 0x80001006:
						return LocalizationContext.Current.GetString(InjectableResourceId.RecipientDisplayTypeSyncedTeamMailboxUser);
					case 0xC0000006:
						return LocalizationContext.Current.GetString(InjectableResourceId.RecipientDisplayTypeACLableSyncedMailboxUser);
					case 0xC0000606:
						return LocalizationContext.Current.GetString(InjectableResourceId.RecipientDisplayTypeACLableSyncedRemoteMailUser);
					case 0xC0000906:
						return LocalizationContext.Current.GetString(InjectableResourceId.RecipientDisplayTypeACLableSyncedUSGasContact);
					case 0xC0000909:
						return LocalizationContext.Current.GetString(InjectableResourceId.RecipientDisplayTypeSyncedUSGasUSG);
					case 0xC0001006:
						return LocalizationContext.Current.GetString(InjectableResourceId.RecipientDisplayTypeACLableSyncedTeamMailboxUser);
				}

				// Unlisted values fall back to the plain number in the context culture.
				return base.ConvertToDisplayStringCore(value);
			}
		}

		/// <summary>
		/// Shows 32-bit kilobyte counts as a quantified size.
		/// </summary>
		private class KBytesSizeInt32PropertyValueConverter : Int32PropertyValueConverter
		{
			protected override string ConvertToDisplayStringCore(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				int kb = (int) value;

				// Negative counts skip the size formatting and show as the plain number.
				if (kb < 0)
				{
					// -1 means "unlimited" value
					return kb.ToString(LocalizationContext.Current.CultureInfo);
				}

				// The size object is filled from the kilobyte count, and its own culture-aware
				// ToString picks the display unit.
				AdmByteQuantifiedSize size = new AdmByteQuantifiedSize();
				size.SetKBytes(kb);
				return size.ToString(LocalizationContext.Current.CultureInfo);
			}
		}

		/// <summary>
		/// Shows 64-bit kilobyte counts, read from the large integer, as a quantified size.
		/// </summary>
		private class KBytesSizeInt64PropertyValueConverter : LargeIntegerPropertyValueConverter
		{
			protected override string ConvertToDisplayStringCore(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				long kb = AdsLargeInteger.ToInt64((IADsLargeInteger) value);

				if (kb < 0)
				{
					// -1 means "unlimited" value
					return kb.ToString(LocalizationContext.Current.CultureInfo);
				}

				// Shifting left by 10 multiplies by 1024 to get bytes; for example, 2048 KB
				// becomes 2097152 bytes.
				AdmByteQuantifiedSize size = new AdmByteQuantifiedSize(kb<<10);
				return size.ToString(LocalizationContext.Current.CultureInfo);
			}
		}

		/// <summary>
		/// Shows a duration stored in seconds as whole days.
		/// </summary>
		private class GarbageCollPeriodPropertyValueConverter : Int32PropertyValueConverter
		{
			protected override string ConvertToDisplayStringCore(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				// Integer division drops partial days: 1209600 seconds gives 14 days, 100000 gives
				// 1 and the "one day" text, and anything under 86400 gives 0 days.
				int days = (int) value / (60*60*24);
				if (days == 1)
				{
					return LocalizationContext.Current.GetString(InjectableResourceId.OneDay);
				}
				return string.Format(LocalizationContext.Current.CultureInfo, LocalizationContext.Current.GetString(InjectableResourceId.DaysTemplate), days);
			}
		}

		#endregion

		#region Defalut converter

		/// <summary>
		/// Used for syntaxes with no dedicated converter. Values pass through unchanged in both
		/// directions except for writing to LDAP, where known runtime types are converted by the
		/// typed converters.
		/// </summary>
		private class DefaultPropertyValueConverter : PropertyValueConverter
		{
			public override object ConvertFromLdapSyntax(object value)
			{
				// LDAP values are returned as received, whether string or bytes.
				return value;
			}

			/// <summary>
			/// Null, strings and byte arrays go out unchanged. DateTime goes out as generalized
			/// time, bool as TRUE or FALSE, int as invariant digits, and ADSI large integers and
			/// DN-with objects through their converters. Anything else uses its own ToString, so a
			/// boxed long 5 is written as "5".
			/// </summary>
			public override object ConvertToLdapSyntax(object value)
			{
				if (value == null)
				{
					return value;
				}

				// Exact type checks are used for these types, so only a value of exactly this
				// runtime type takes the branch.
				if (value.GetType() == typeof (byte[]) || value.GetType() == typeof (string))
				{
					return value;
				}

				if (value.GetType() == typeof (DateTime))
				{
					return generalizedTimePropertyValueConverter.ConvertToLdapSyntax(value);
				}

				if (value.GetType() == typeof (bool))
				{
					return booleanPropertyValueConverter.ConvertToLdapSyntax(value);
				}

				if (value.GetType() == typeof (int))
				{
					return int32PropertyValueConverter.ConvertToLdapSyntax(value);
				}

				if (value is IADsLargeInteger)
				{
					return largeIntegerPropertyValueConverter.ConvertToLdapSyntax(value);
				}

				if (value is IADsDNWithBinary)
				{
					return dnWithBinaryPropertyValueConverter.ConvertToLdapSyntax(value);
				}

				if (value is IADsDNWithString)
				{
					return dnWithStringPropertyValueConverter.ConvertToLdapSyntax(value);
				}

				return value.ToString();
			}

			public override object ConvertFromOtherAdsType(object value)
			{
				return value;
			}

			protected override string ConvertToStringCore(object value)
			{
				// The string form comes from the ADSI type serializer chosen for the value's
				// runtime type, not from ToString.
				return AdsType.GetAdsType(value).Serialize(value);
			}
		}

		#endregion
	}
}
