/*
 * Runs Get-UMMailboxPolicy through the configuration-object base, reading results into
 * UMMailboxPolicyPropertySet and exposing the name as CmdletName.
 */
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

internal class GetUMMailboxPolicyCommand : GetConfigurationObjectCommandBase<UMMailboxPolicyPropertySet>
{
    public const string CmdletName = "Get-UMMailboxPolicy";

    #region GetConfigurationObjectCommandBase

    public override string Name
    {
        get
        {
            return CmdletName;
        }
    }

    #endregion
}
