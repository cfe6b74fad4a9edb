/*
 * Converts durations between PowerShell and TimeSpan. Outgoing values pass through unchanged, and
 * incoming values become TimeSpan under the invariant culture. An Exchange EnhancedTimeSpan object
 * is first reduced to its string form, which is then parsed.
 */
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Utils;
using System;
using System.Globalization;
using System.Management.Automation;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

internal class TimeSpanPropertyConverter : PSPropertyConverter
{
private static readonly TimeSpanPropertyConverter instance = new();

	public override object ConvertToPowerShell(object value)
	{
		return value;
	}

	public override object ConvertFromPowerShell(object psValue)
	{
		if (psValue == null)
		{
			// A null input stays null and never reaches LanguagePrimitives.ConvertTo.
			return null;
		}

		PSObject psObject = psValue as PSObject;

		if (psObject != null && PowerShellHelper.IsInstanceOfType(psObject, "Microsoft.Exchange.Data.EnhancedTimeSpan"))
		{
			psValue = psObject.ToString();
		}

		return LanguagePrimitives.ConvertTo(psValue, typeof(TimeSpan), CultureInfo.InvariantCulture);
	}

	public static TimeSpanPropertyConverter Instance
	{
		get { return instance; }
	}
}
