/*
 * Runs Get-UMMailbox for one identity. The base stores the result in the UMMailboxPropertySet that
 * CreateEmptyPropertySet supplies, and ResultPropertySet exposes it typed.
 */
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

internal class GetUMMailboxCommand : GetIdentityPowerShellCommand
{
    public const string CmdletName = "Get-UMMailbox";

    #region GetIdentityPowerShellCommand members

    public override string Name
    {
        get { return CmdletName; }
    }

    protected override PSPropertySet CreateEmptyPropertySet()
    {
        return new UMMailboxPropertySet();
    }

    #endregion GetIdentityPowerShellCommand members

    #region Parameters

    public UMMailboxPropertySet ResultPropertySet
    {
        // Casts the base's stored result to the type that CreateEmptyPropertySet creates.
        get { return (UMMailboxPropertySet)ResultPropertySetInternal; }
    }

    #endregion Parameters
}
