/*
 * Translates attribute values between the raw forms ADSI returns and accepts and the forms the web
 * layer uses, and maps ADSI type codes to DirectoryPropertyType and back. For each call a
 * converter is chosen first by attribute name (objectGuid, userParameters, SID attributes) and
 * then by property type; when none applies, values pass through unchanged. Reading goes through
 * FromAdsiValue(s) and writing through ToAdsiValue(s), both working element by element. The crypto
 * manager is used only when writing SecuritySensitive values.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Common.AccessControl;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	public class DirectoryPropertyValueConverter : IDirectoryPropertyValueConverter
	{
		/// <summary>
		/// Handed to SecuritySensitiveConverter, which decrypts values before they are written.
		/// </summary>
		private readonly ICryptoManager cryptoManager;

		public DirectoryPropertyValueConverter(ICryptoManager cryptoManager)
		{
			if (cryptoManager == null)
			{
				throw new ArgumentNullException("cryptoManager");
			}

			this.cryptoManager = cryptoManager;
		}

		public DirectoryPropertyType FromAdsType(ADSTYPEENUM adsType)
		{
			return ToDirectoryPropertyType(adsType);
		}

		public ADSTYPEENUM ToAdsType(DirectoryPropertyType propertyType)
		{
			return FromDirectoryPropertyType(propertyType);
		}

		public object[] FromAdsiValues(string propertyName, ADSTYPEENUM adsType, object[] values)
		{
			// Null and empty arrays come back as they are, which also keeps values[0] below in
			// range.
			if (values == null || values.Length == 0)
			{
				return values;
			}

			// With no declared type, the type is inferred from the first value alone and applied
			// to every value.
			if (adsType == ADSTYPEENUM.ADSTYPE_UNKNOWN)
			{
				adsType = Daldalio.Adaxes.Adsi.AdsType.GetAdsType(values[0]).Type;
			}

			var converter = GetTypeConvertor(propertyName, adsType);
			if (converter == null)
			{
				// The same array instance is returned, not a copy, when no conversion applies.
				return values;
			}

			var result = new object[values.Length];
			for (int i = 0; i < values.Length; ++i)
			{
				result[i] = converter.FromAdsType(values[i]);
			}

			return result;
		}

		public object FromAdsiValue(string propertyName, ADSTYPEENUM adsType, object value)
		{
			// Wraps the value in a one-element array and unwraps the first result.
			return this.FromAdsiValues(propertyName, adsType, new[] { value })[0];
		}

		public object ToAdsiValue(string propertyName, DirectoryPropertyType propertyType, object value)
		{
			return this.ToAdsiValues(propertyName, propertyType, new[] { value })[0];
		}

		public object[] ToAdsiValues(string propertyName, DirectoryPropertyType propertyType, object[] values)
		{
			// Here the type arrives as DirectoryPropertyType, so SecuritySensitive can match;
			// ToDirectoryPropertyType never yields it, so the read path never selects that
			// converter.
			var converter = this.GetTypeConvertor(propertyName, propertyType);
			if (converter == null)
			{
				return values;
			}

			var result = new object[values.Length];
			for (int i = 0; i < values.Length; ++i)
			{
				result[i] = converter.ToAdsType(values[i]);
			}

			return result;
		}

		private AdsTypeConvertor GetTypeConvertor(string propertyName, ADSTYPEENUM type)
		{
			return this.GetTypeConvertor(propertyName, ToDirectoryPropertyType(type));
		}

		private AdsTypeConvertor GetTypeConvertor(string propertyName, DirectoryPropertyType type)
		{
			// Name checks run before the type switch, so objectGuid is converted as a GUID
			// whatever type is reported. A new converter instance is built on every call.
			if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, "objectGuid"))
			{
				return new GuidConverter();
			}

			if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, "userParameters"))
			{
				return new UserParametersConverter();
			}

			if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, "adm-UserOrGroupThatCanJoinComputerToDomain")
				|| StringComparer.OrdinalIgnoreCase.Equals(propertyName, "objectSid")
				|| StringComparer.OrdinalIgnoreCase.Equals(propertyName, "msExchMasterAccountSid"))
			{
				return new SidConverter();
			}

			// Only these four types get a type-based converter; all others, including Unknown,
			// return null and the caller passes the values through.
			switch (type)
			{
				case DirectoryPropertyType.LargeInteger:
					return new LargeIntegerConverter();
				case DirectoryPropertyType.SecuritySensitive:
					return new SecuritySensitiveConverter(this.cryptoManager);
				case DirectoryPropertyType.DnWithBinary:
					return new DnWithBinaryConverter();
				case DirectoryPropertyType.DnWithString:
					return new DnWithStringConverter();

				default:
					return null;
			}
		}

		/// <summary>
		/// Any ADSI type without a case here maps to Unknown; for the listed types this mapping and
		/// FromDirectoryPropertyType are exact inverses.
		/// </summary>
		private DirectoryPropertyType ToDirectoryPropertyType(ADSTYPEENUM adsType)
		{
			switch (adsType)
			{			
				case ADSTYPEENUM.ADSTYPE_DN_STRING:
					return DirectoryPropertyType.DnString;

				case ADSTYPEENUM.ADSTYPE_CASE_EXACT_STRING:
					return DirectoryPropertyType.CaseExactString;

				case ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING:
					return DirectoryPropertyType.CaseIgnoreString;

				case ADSTYPEENUM.ADSTYPE_PRINTABLE_STRING:
					return DirectoryPropertyType.PrintableString;

				case ADSTYPEENUM.ADSTYPE_NUMERIC_STRING:
					return DirectoryPropertyType.NumericString;

				case ADSTYPEENUM.ADSTYPE_BOOLEAN:
					return DirectoryPropertyType.Boolean;

				case ADSTYPEENUM.ADSTYPE_INTEGER:
					return DirectoryPropertyType.Integer;

				case ADSTYPEENUM.ADSTYPE_OCTET_STRING:
					return DirectoryPropertyType.OctetString;

				case ADSTYPEENUM.ADSTYPE_UTC_TIME:
					return DirectoryPropertyType.UtcTime;

				case ADSTYPEENUM.ADSTYPE_LARGE_INTEGER:
					return DirectoryPropertyType.LargeInteger;
			
				case ADSTYPEENUM.ADSTYPE_NT_SECURITY_DESCRIPTOR:
					return DirectoryPropertyType.SecurityDescriptor;

				case ADSTYPEENUM.ADSTYPE_DN_WITH_BINARY:
					return DirectoryPropertyType.DnWithBinary;

				case ADSTYPEENUM.ADSTYPE_DN_WITH_STRING:
					return DirectoryPropertyType.DnWithString;

				default:
					return DirectoryPropertyType.Unknown;
			}
		}

		/// <summary>
		/// SecuritySensitive, Unknown and any other unlisted type map to ADSTYPE_UNKNOWN.
		/// </summary>
		private ADSTYPEENUM FromDirectoryPropertyType(DirectoryPropertyType propertyType)
		{
			switch (propertyType)
			{			
				case DirectoryPropertyType.DnString:
					return ADSTYPEENUM.ADSTYPE_DN_STRING;

				case DirectoryPropertyType.CaseExactString:
					return ADSTYPEENUM.ADSTYPE_CASE_EXACT_STRING;

				case DirectoryPropertyType.CaseIgnoreString:
					return ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING;

				case DirectoryPropertyType.PrintableString:
					return ADSTYPEENUM.ADSTYPE_PRINTABLE_STRING;

				case DirectoryPropertyType.NumericString:
					return ADSTYPEENUM.ADSTYPE_NUMERIC_STRING;

				case DirectoryPropertyType.Boolean:
					return ADSTYPEENUM.ADSTYPE_BOOLEAN;

				case DirectoryPropertyType.Integer:
					return ADSTYPEENUM.ADSTYPE_INTEGER;

				case DirectoryPropertyType.OctetString:
					return ADSTYPEENUM.ADSTYPE_OCTET_STRING;

				case DirectoryPropertyType.UtcTime:
					return ADSTYPEENUM.ADSTYPE_UTC_TIME;

				case DirectoryPropertyType.LargeInteger:
					return ADSTYPEENUM.ADSTYPE_LARGE_INTEGER;
			
				case DirectoryPropertyType.SecurityDescriptor:
					return ADSTYPEENUM.ADSTYPE_NT_SECURITY_DESCRIPTOR;

				case DirectoryPropertyType.DnWithBinary:
					return ADSTYPEENUM.ADSTYPE_DN_WITH_BINARY;

				case DirectoryPropertyType.DnWithString:
					return ADSTYPEENUM.ADSTYPE_DN_WITH_STRING;

				default:
					return ADSTYPEENUM.ADSTYPE_UNKNOWN;
			}
		}

		// Adsi conversion classes 

		private abstract class AdsTypeConvertor
		{
			/// <summary>
			/// Each converter handles one value: FromAdsType reads the ADSI form, ToAdsType
			/// produces the form to write.
			/// </summary>
			public abstract object FromAdsType(object value);
			public abstract object ToAdsType(object value);
		}

		private class GuidConverter : AdsTypeConvertor
		{
			public override object FromAdsType(object value)
			{
				// Anything other than a byte array, including null, yields null; a byte array
				// whose length is not 16 makes the Guid constructor throw.
				var bytes = value as byte[];
				if (bytes == null)
				{
					return null;
				}

				var guid = new Guid(bytes);

				// An empty format string gives the default hyphenated 32-digit form, formatted
				// without regard to culture.
				return guid.ToString(string.Empty, CultureInfo.InvariantCulture);
			}

			public override object ToAdsType(object value)
			{
				if (value == null)
				{
					return null;
				}

				try
				{
					// Accepts any object whose ToString parses as a GUID; unparsable text yields
					// null instead of an exception.
					var guid = new Guid(value.ToString());
					return guid.ToByteArray();
				}
				catch (FormatException)
				{
					return null;
				}
			}
		}

		private class UserParametersConverter : AdsTypeConvertor
		{
			public override object FromAdsType(object value)
			{
				// The cast throws for a non-string value. A string not recognised as user
				// parameters produces a UserParametersValue with its defaults, where logon, drive
				// and printer mapping, main printer and remote control are 1.
				if (UserParamsValue.IsUserParametersString((string)value))
				{
					var userParamValue = UserParamsValue.CreateFromLdapValue(value);
					return new UserParametersValue(
						userParamValue.AllowLogon,
						userParamValue.BrokenConnectionAction,
						userParamValue.ConnectClientDrivesAtLogon,
						userParamValue.ConnectClientPrintersAtLogon,
						userParamValue.DefaultToMainPrinter,
						userParamValue.EnableRemoteControl,
						userParamValue.HomeDirectory,
						userParamValue.HomeDrive,
						userParamValue.InitialProgram,
						userParamValue.MaxConnectionTime,
						userParamValue.MaxDisconnectionTime,
						userParamValue.MaxIdleTime,
						userParamValue.ProfilePath,
						userParamValue.ReconnectionAction,
						userParamValue.WorkDirectory);
				}

				return new UserParametersValue();
			}

			public override object ToAdsType(object value)
			{
				var userParametersValue = (UserParametersValue)value;
				var userParamValue = new UserParamsValue();

				// These members are object-typed; "as string" turns any non-string into null, and
				// only non-null values overwrite what the new UserParamsValue holds.
				if (userParametersValue.HomeDirectory != null)
				{
					userParamValue.HomeDirectory = userParametersValue.HomeDirectory as string;
				}

				if (userParametersValue.InitialProgram != null)
				{
					userParamValue.InitialProgram = userParametersValue.InitialProgram as string;
				}

				if (userParametersValue.ProfilePath != null)
				{
					userParamValue.ProfilePath = userParametersValue.ProfilePath as string;
				}

				if (userParametersValue.WorkDirectory != null)
				{
					userParamValue.WorkDirectory = userParametersValue.WorkDirectory as string;
				}

				// An empty drive letter is skipped, leaving the UserParamsValue's own value in
				// place.
				if (!string.IsNullOrEmpty(userParametersValue.HomeDrive))
				{
					userParamValue.HomeDrive = userParametersValue.HomeDrive;
				}

				// Numeric settings are always copied, zeros included.
				userParamValue.AllowLogon = userParametersValue.AllowLogon;
				userParamValue.BrokenConnectionAction = userParametersValue.BrokenConnectionAction;
				userParamValue.ConnectClientDrivesAtLogon = userParametersValue.ConnectClientDrivesAtLogon;
				userParamValue.ConnectClientPrintersAtLogon = userParametersValue.ConnectClientPrintersAtLogon;
				userParamValue.DefaultToMainPrinter = userParametersValue.DefaultToMainPrinter;
				userParamValue.EnableRemoteControl = userParametersValue.EnableRemoteControl;
				userParamValue.MaxConnectionTime = userParametersValue.MaxConnectionTime;
				userParamValue.MaxDisconnectionTime = userParametersValue.MaxDisconnectionTime;
				userParamValue.MaxIdleTime = userParametersValue.MaxIdleTime;
				userParamValue.ReconnectionAction = userParametersValue.ReconnectionAction;
				return userParamValue.ToLdapValue();
			}
		}

		private class LargeIntegerConverter : AdsTypeConvertor
		{
			public override object FromAdsType(object value)
			{
				// COM IADsLargeInteger objects are unpacked to a long; any other value goes
				// through Convert.ToInt64, which turns null into 0 and throws on non-numeric text.
				var adsLargeInteger = value as IADsLargeInteger;

				if (adsLargeInteger != null)
				{
					return new LargeInteger(AdsLargeInteger.ToInt64(adsLargeInteger));
				}
				return new LargeInteger(Convert.ToInt64(value));
			}

			public override object ToAdsType(object value)
			{
				var largeInteger = value as LargeInteger;
				// Values that are not LargeInteger are handed back unchanged.
				if (largeInteger == null)
				{
					return value;
				}

				return new AdsLargeInteger(largeInteger.ToLong());
			}
		}

		private class DnWithBinaryConverter : AdsTypeConvertor
		{
			public override object FromAdsType(object value)
			{
				var dnWithBinary = value as IADsDNWithBinary;

				// Only the COM DN-with-binary object becomes its string form; any other value
				// yields null.
				if (dnWithBinary != null)
				{
					return dnWithBinary.ToString();
				}
				return null;
			}

			public override object ToAdsType(object value)
			{
				// The cast throws for a non-string value; null is passed through.
				var stringVal = (string)value;
				if (stringVal == null)
				{
					return value;
				}

				return new AdsDNWithBinary(stringVal);
			}
		}

		private class DnWithStringConverter : AdsTypeConvertor
		{
			public override object FromAdsType(object value)
			{
				// The COM DN-with-string object becomes its string form; any other value yields
				// null.
				var dnWithString = value as IADsDNWithString;

				if (dnWithString != null)
				{
					return dnWithString.ToString();
				}

				return null;
			}

			public override object ToAdsType(object value)
			{
				var stringVal = (string)value;

				if (stringVal == null)
				{
					return value;
				}

				return new AdsDNWithString(stringVal);
			}
		}


		private class SecuritySensitiveConverter : AdsTypeConvertor
		{
			private readonly ICryptoManager cryptoManager;

			public SecuritySensitiveConverter(ICryptoManager cryptoManager)
			{
				this.cryptoManager = cryptoManager;
			}

			public override object FromAdsType(object value)
			{
				// Reads pass through; values are decrypted only on the way back to ADSI.
				return value;
			}

			public override object ToAdsType(object value)
			{
				var securitySensitiveValue = value as SecuritySensitiveData;
				if (securitySensitiveValue != null)
				{
					// Decrypt runs in place on the caller's object before its Value is read.
					securitySensitiveValue.Decrypt(this.cryptoManager);
					return securitySensitiveValue.Value;
				}

				return value;
			}
		}

		private class SidConverter : AdsTypeConvertor
		{
			public override object FromAdsType(object value)
			{
				if (value == null)
				{
					return null;
				}

				// Reads a binary SID from offset 0 and returns its string form; a value that is
				// not a byte array makes the cast throw.
				var sid = new Sid((byte[])value, 0);
				return sid.ToString();
			}

			public override object ToAdsType(object value)
			{
				// Values to write are returned unchanged.
				return value;
			}
		}
	}
}
