/*
 * Translates the member depart type in both directions between its interop enum and the PowerShell
 * text "Closed" or "Open". Reading keeps null as null and throws on any enum value other than
 * these two. Writing falls back to CLOSED for null or unrecognised text. One shared instance is
 * exposed through Instance.
 */
using System;
using System.Globalization;
using System.Management.Automation;

using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	/// <summary>
	/// Property converter for MsExchHogMemberDepartType.
	/// </summary>
	internal class MemberDepartTypePSPropertyConverter : PSPropertyConverter
	{
		private const string ClosedValue = "Closed";
		private const string OpenValue = "Open";

		/// <inheritdoc />
		public override object ConvertToPowerShell(object value)
		{
			if (value == null)
			{
				return null;
			}

			// Any enum value besides CLOSED and OPEN reaches the default branch and throws
			// ArgumentOutOfRangeException instead of producing text.
			switch ((ADM_EXCHANGE_MEMBERDEPARTTYPE_ENUM)value)
			{
				case ADM_EXCHANGE_MEMBERDEPARTTYPE_ENUM.ADM_EXCHANGE_MEMBERDEPARTTYPE_CLOSED:
					return ClosedValue;
				case ADM_EXCHANGE_MEMBERDEPARTTYPE_ENUM.ADM_EXCHANGE_MEMBERDEPARTTYPE_OPEN:
					return OpenValue;
				default:
					throw new ArgumentOutOfRangeException("value");
			}
		}

		/// <inheritdoc />
		public override object ConvertFromPowerShell(object psValue)
		{
			// CLOSED is both the starting value and the fallback: it is returned for null and kept
			// when the text matches neither name, so "Opened" yields CLOSED.
			var type = ADM_EXCHANGE_MEMBERDEPARTTYPE_ENUM.ADM_EXCHANGE_MEMBERDEPARTTYPE_CLOSED;

			if (psValue == null)
			{
				return type;
			}

			var stringPsValue = (string)LanguagePrimitives.ConvertTo(psValue, typeof(string), CultureInfo.InvariantCulture);

			// The comparison is ordinal and ignores case, so "open" and "OPEN" both map to OPEN.
			if (StringComparer.OrdinalIgnoreCase.Equals(stringPsValue, ClosedValue))
			{
				type = ADM_EXCHANGE_MEMBERDEPARTTYPE_ENUM.ADM_EXCHANGE_MEMBERDEPARTTYPE_CLOSED;
			}
			else if (StringComparer.OrdinalIgnoreCase.Equals(stringPsValue, OpenValue))
			{
				type = ADM_EXCHANGE_MEMBERDEPARTTYPE_ENUM.ADM_EXCHANGE_MEMBERDEPARTTYPE_OPEN;
			}

			return type;
		}

		/// <summary>Gets the singleton instance of this class.</summary>
		public static MemberDepartTypePSPropertyConverter Instance
		{
			get
			{
				return instance;
			}
		}

		// Singleton instance.
		private static readonly MemberDepartTypePSPropertyConverter instance = new MemberDepartTypePSPropertyConverter();
	}
}
