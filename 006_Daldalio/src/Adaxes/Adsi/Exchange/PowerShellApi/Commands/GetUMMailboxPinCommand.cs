/*
 * Runs Get-UMMailboxPIN for one identity. The base stores the result in the
 * UMMailboxPinPropertySet that CreateEmptyPropertySet supplies, and ResultPropertySet exposes it
 * typed.
 */
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

internal class GetUMMailboxPinCommand : GetIdentityPowerShellCommand
{
    public const string CmdletName = "Get-UMMailboxPIN";

    #region GetIdentityPowerShellCommand members

    public override string Name
    {
        get { return CmdletName; }
    }

    protected override PSPropertySet CreateEmptyPropertySet()
    {
        return new UMMailboxPinPropertySet();
    }

    #endregion GetIdentityPowerShellCommand members

    #region Parameters

    public UMMailboxPinPropertySet ResultPropertySet
    {
        // Casts the base's stored result to the type that CreateEmptyPropertySet creates.
        get { return (UMMailboxPinPropertySet)ResultPropertySetInternal; }
    }

    #endregion Parameters
}
