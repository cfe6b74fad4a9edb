/*
 * Maps moderation-notification settings between the interop enum and the PowerShell strings
 * Always, Internal and Never. ConvertToPowerShell casts the value to the enum and returns the
 * matching string. ConvertFromPowerShell converts any input to a string with the invariant culture
 * and compares it case-insensitively against the three names. A single shared instance is exposed
 * through Instance.
 */
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using System;
using System.Globalization;
using System.Management.Automation;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

internal class SendModerationNotificationsPSPropertyConverter : PSPropertyConverter
{
private static readonly SendModerationNotificationsPSPropertyConverter instance = new();

protected const string AlwaysValue   = "Always";
protected const string InternalValue = "Internal";
protected const string NeverValue    = "Never";

	public override object ConvertToPowerShell(object value)
	{
		// An enum value outside the three named members reaches default and throws
		// ArgumentOutOfRangeException.
		switch ((ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ENUM)value)
		{
			case ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ENUM.ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_NEVER:
				return NeverValue;
			case ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ENUM.ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_INTERNAL:
				return InternalValue;
			case ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ENUM.ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ALWAYS:
				return AlwaysValue;
			default:
				throw new ArgumentOutOfRangeException("value");
		}
	}

	public override object ConvertFromPowerShell(object psValue)
	{
		// The comparisons below are ordinal and ignore case, so "internal" or "INTERNAL" both
		// match InternalValue.
		string value = (string)LanguagePrimitives.ConvertTo(psValue, typeof(string), CultureInfo.InvariantCulture);

		if (StringComparer.OrdinalIgnoreCase.Equals(value, InternalValue))
		{
			return ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ENUM.ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_INTERNAL;
		}

		if (StringComparer.OrdinalIgnoreCase.Equals(value, NeverValue))
		{
			return ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ENUM.ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_NEVER;
		}

		if (StringComparer.OrdinalIgnoreCase.Equals(value, AlwaysValue))
		{
			return ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ENUM.ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ALWAYS;
		}

		// Any text that matches none of the three names, for example "Sometimes", yields Always
		// instead of an error.
		return ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ENUM.ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ALWAYS;
	}

	public static SendModerationNotificationsPSPropertyConverter Instance
	{
		get { return instance; }
	}
}
