/*
 * Translates the member join type between its interop enum and the PowerShell text "Closed",
 * "Open" or "ApprovalRequired". ConvertToPowerShell keeps null as null and rejects any other enum
 * value with ArgumentOutOfRangeException. ConvertFromPowerShell turns the incoming object into
 * text and picks the enum by name, defaulting to CLOSED. Callers share the single instance from
 * Instance.
 */
using System;
using System.Globalization;
using System.Management.Automation;

using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	/// <summary>
	/// Property converter for MsExchHogMemberJoinType.
	/// </summary>
	internal class MemberJoinTypePSPropertyConverter : PSPropertyConverter
	{
		private const string ClosedValue = "Closed";
		private const string OpenValue = "Open";
		private const string ApprovalRequiredValue = "ApprovalRequired";

		/// <inheritdoc />
		public override object ConvertToPowerShell(object value)
		{
			if (value == null)
			{
				return null;
			}
			
			switch ((ADM_EXCHANGE_MEMBERJOINTYPE_ENUM)value)
			{
				case ADM_EXCHANGE_MEMBERJOINTYPE_ENUM.ADM_EXCHANGE_MEMBERJOINTYPE_CLOSED:
					return ClosedValue;
				case ADM_EXCHANGE_MEMBERJOINTYPE_ENUM.ADM_EXCHANGE_MEMBERJOINTYPE_OPEN:
					return OpenValue;
				case ADM_EXCHANGE_MEMBERJOINTYPE_ENUM.ADM_EXCHANGE_MEMBERJOINTYPE_APPROVALREQUIRED:
					return ApprovalRequiredValue;
				default:
					throw new ArgumentOutOfRangeException("value");
			}
		}

		/// <inheritdoc />
		public override object ConvertFromPowerShell(object psValue)
		{
			// Null input and text that matches none of the three names both return CLOSED; for
			// example, "Approval" gives CLOSED rather than APPROVALREQUIRED.
			var type = ADM_EXCHANGE_MEMBERJOINTYPE_ENUM.ADM_EXCHANGE_MEMBERJOINTYPE_CLOSED;

			if (psValue == null)
			{
				return type;
			}

			// The input is first converted to a string with invariant culture, so values that
			// reach this method as other types can still be compared by name.
			var stringPsValue = (string)LanguagePrimitives.ConvertTo(psValue, typeof(string), CultureInfo.InvariantCulture);

			if (StringComparer.OrdinalIgnoreCase.Equals(stringPsValue, ClosedValue))
			{
				type = ADM_EXCHANGE_MEMBERJOINTYPE_ENUM.ADM_EXCHANGE_MEMBERJOINTYPE_CLOSED;
			}
			else if (StringComparer.OrdinalIgnoreCase.Equals(stringPsValue, OpenValue))
			{
				type = ADM_EXCHANGE_MEMBERJOINTYPE_ENUM.ADM_EXCHANGE_MEMBERJOINTYPE_OPEN;
			}
			else if (StringComparer.OrdinalIgnoreCase.Equals(stringPsValue, ApprovalRequiredValue))
			{
				type = ADM_EXCHANGE_MEMBERJOINTYPE_ENUM.ADM_EXCHANGE_MEMBERJOINTYPE_APPROVALREQUIRED;
			}

			return type;
		}

		/// <summary>Gets the singleton instance of this class.</summary>
		public static MemberJoinTypePSPropertyConverter Instance
		{
			get
			{
				return instance;
			}
		}

		// Singleton instance.
		private static readonly MemberJoinTypePSPropertyConverter instance = new MemberJoinTypePSPropertyConverter();
	}
}
