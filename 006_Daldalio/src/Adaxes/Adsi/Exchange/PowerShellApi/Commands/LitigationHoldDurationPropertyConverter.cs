/*
 * Converts a litigation-hold duration between PowerShell and a whole number of days. Both an
 * unlimited value and a null input map to 0 days.
 */
using System;
using System.Globalization;
using System.Management.Automation;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

internal class LitigationHoldDurationPropertyConverter : UnlimitedValuePSPropertyConverter
{
    protected override object ConvertToPowerShellNotUnlimitedValue(object value)
    {
        return value;
    }

    protected override object ConvertFromPowerShellNotUnlimitedValue(object psValue)
    {
        if (psValue == null)
        {
            // With no duration, the result is 0, the same as the unlimited value.
            return 0;
        }

        var psObject = psValue as PSObject;
        // An Exchange EnhancedTimeSpan is first turned into its text, so it can then be parsed as
        // a TimeSpan.
        if (psObject != null && PowerShellHelper.IsInstanceOfType(psObject, "Microsoft.Exchange.Data.EnhancedTimeSpan"))
        {
            psValue = psObject.ToString();
        }

        // Only whole days are kept, so a span of 1.12:00:00 yields 1.
        return ((TimeSpan)LanguagePrimitives.ConvertTo(psValue, typeof(TimeSpan), CultureInfo.InvariantCulture)).Days;
    }

    protected override object UnlimitedValue
    {
        // 0 days stands for unlimited, so a real zero and unlimited cannot be told apart.
        get { return 0; }
    }
}
