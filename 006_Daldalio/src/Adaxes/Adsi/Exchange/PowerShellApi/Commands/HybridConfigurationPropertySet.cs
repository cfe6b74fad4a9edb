/*
 * Registers no properties and adds nothing to PSPropertySet.
 */
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

internal class HybridConfigurationPropertySet : PSPropertySet
{
    public HybridConfigurationPropertySet()
    {
    }
}
