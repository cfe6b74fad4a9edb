/*
 * Translates the three rich-text-format enum values to and from the strings Never, Always and
 * UseDefaultSettings used on the PowerShell side. A single shared instance is exposed through
 * Instance, since the converter keeps no per-object state.
 */
using System;
using System.Globalization;
using System.Management.Automation;

using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	/// <summary>
	/// Converts the ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM to the string that represents it in the console API. 
	/// </summary>
	internal class UseMapiRichTextFormatTypePSPropertyConverter : Daldalio.Adaxes.Adsi.PowerShell.PSPropertyConverter
	{
		private static readonly UseMapiRichTextFormatTypePSPropertyConverter instance = 
			new UseMapiRichTextFormatTypePSPropertyConverter();

		private const string AlwaysValue = "Always";
		private const string NeverValue = "Never";
		private const string UseDefaultSettingsValue = "UseDefaultSettings";

		public static UseMapiRichTextFormatTypePSPropertyConverter Instance
		{
			get
			{
				return instance;
			}
		}

		public override object ConvertToPowerShell(object value)
		{
			// Null passes through as null, while any value outside the three known members throws
			// ArgumentOutOfRangeException.
			if (value == null)
			{
				return null;
			}

			switch ((ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM)value)
			{
				case ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM.ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_NEVER:
					return NeverValue;

				case ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM.ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ALWAYS:
					return AlwaysValue;

				case ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM.ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_USEDEFAULTSETTINGS:
					return UseDefaultSettingsValue;

				default:
					throw new ArgumentOutOfRangeException("value");
			}
		}

		public override object ConvertFromPowerShell(object psValue)
		{
			// UseDefaultSettings is the starting result, so null input and any string that matches
			// none of the three names both come back as UseDefaultSettings instead of failing.
			ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM result = 
				ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM.ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_USEDEFAULTSETTINGS;

			if (psValue == null)
			{
				return result;
			}

			// The input is first turned into a string with the invariant culture, so non-string
			// PowerShell values are matched by their text.
			string str = (string)LanguagePrimitives.ConvertTo(psValue, typeof(string), CultureInfo.InvariantCulture);

			// Comparison ignores case under the current culture, so "always" yields the Always
			// member.
			if (StringComparer.CurrentCultureIgnoreCase.Equals(str, NeverValue))
			{
				result = ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM.ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_NEVER;
			}
			else if (StringComparer.CurrentCultureIgnoreCase.Equals(str, AlwaysValue))
			{
				result = ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM.ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ALWAYS;
			}
			else if (StringComparer.CurrentCultureIgnoreCase.Equals(str, UseDefaultSettingsValue))
			{
				result = ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM.ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_USEDEFAULTSETTINGS;
			}

			return result;
		}
	}
}
