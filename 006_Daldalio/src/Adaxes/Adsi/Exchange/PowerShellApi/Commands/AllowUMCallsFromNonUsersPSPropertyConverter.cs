/*
 * Converts the interop flag for unified messaging calls from non-users to and from the two
 * PowerShell strings "None" and "SearchEnabled". Both directions fall back to None. A null or
 * unlisted enum value is reported as "None", and a null or unmatched string becomes the NONE flag
 * without raising an error. A single shared converter is exposed through Instanse.
 */
using System;
using System.Globalization;
using System.Management.Automation;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	using Daldalio.Adaxes.Adsi.PowerShell;
	using AdoExchange = Daldalio.Adaxes.Interop.Adsi.Exchange;

	internal class AllowUMCallsFromNonUsersPSPropertyConverter : PSPropertyConverter
	{
		private const string NoneValue = "None";
		private const string SearchEnabledValue = "SearchEnabled";

		private static readonly AllowUMCallsFromNonUsersPSPropertyConverter instanse =
			new AllowUMCallsFromNonUsersPSPropertyConverter();

		public override object ConvertToPowerShell(object value)
		{
			if (value == null)
			{
				return NoneValue;
			}

			// Unboxing requires value to be this enum or its underlying integer type. Any other
			// boxed type throws InvalidCastException.
			switch ((AdoExchange.ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_ENUM)value)
			{
				case AdoExchange.ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_ENUM.ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_NONE:
					return NoneValue;
				case AdoExchange.ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_ENUM.ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_SEARCHENABLED:
					return SearchEnabledValue;
				// Any numeric value other than the two listed members is reported to PowerShell as
				// "None".
				default:
					return NoneValue;
			}
		}

		public override object ConvertFromPowerShell(object psValue)
		{
			if (psValue == null)
			{
				return AdoExchange.ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_ENUM.ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_NONE;
			}

			// Any PowerShell value is first turned into its invariant-culture string, so
			// non-string inputs can still be matched against the two names.
			string stringValue = (string)LanguagePrimitives.ConvertTo(
				psValue, typeof(string), CultureInfo.InvariantCulture);

			// The default is NONE, so a string such as "Foo" matches neither branch and quietly
			// yields NONE.
			AdoExchange.ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_ENUM result =
				AdoExchange.ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_ENUM.ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_NONE;

			// The comparison ignores case, so "searchenabled" is accepted the same as
			// "SearchEnabled".
			if (StringComparer.CurrentCultureIgnoreCase.Equals(stringValue, NoneValue))
			{
				result = AdoExchange.ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_ENUM.ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_NONE;
			}
			else if (StringComparer.CurrentCultureIgnoreCase.Equals(stringValue, SearchEnabledValue))
			{
				result = AdoExchange.ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_ENUM.ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_SEARCHENABLED;
			}

			return result;
		}

		public static AllowUMCallsFromNonUsersPSPropertyConverter Instanse
		{
			get
			{
				return instanse;
			}
		}
	}
}
