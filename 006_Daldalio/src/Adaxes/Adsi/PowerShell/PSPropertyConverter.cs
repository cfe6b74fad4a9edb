/*
 * A two-way mapping between a property's stored value and its PowerShell form, used when building
 * parameters and when loading results.
 */
namespace Daldalio.Adaxes.Adsi.PowerShell
{
    internal abstract class PSPropertyConverter
    {
        public abstract object ConvertToPowerShell(object value);

        public abstract object ConvertFromPowerShell(object psValue);
    }
}
