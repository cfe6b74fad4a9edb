/*
 * Converts integer properties that may be unlimited. Limited values go to PowerShell unchanged and
 * come back as int, while the unlimited case is left to the base converter.
 */
using System.Globalization;
using System.Management.Automation;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

internal class IntUnlimitedValuePSPropertyConverter : UnlimitedValuePSPropertyConverter
{
    /// <summary>
    /// A single shared instance, since the class holds no per-use state.
    /// </summary>
    private static readonly IntUnlimitedValuePSPropertyConverter instance = new();

    protected override object ConvertToPowerShellNotUnlimitedValue(object value)
    {
        return value;
    }

    protected override object ConvertFromPowerShellNotUnlimitedValue(object psValue)
    {
        // Conversion uses the invariant culture, so the text "250" gives 250 on any machine.
        return LanguagePrimitives.ConvertTo(psValue, typeof(int), CultureInfo.InvariantCulture);
    }

    public static IntUnlimitedValuePSPropertyConverter Instance
    {
        get { return instance; }
    }
}
