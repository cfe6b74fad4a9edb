/*
 * Runs Get-MobileDeviceMailboxPolicy through the configuration-object base, reading results into
 * MobileMailboxPolicyPropertySet; tagged ExchangeOnlineCmdlet.
 */
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

[ExchangeOnlineCmdlet]
internal class GetMobileDeviceMailboxPolicyCommand : GetConfigurationObjectCommandBase<MobileMailboxPolicyPropertySet>
{
    public const string CmdletName = "Get-MobileDeviceMailboxPolicy";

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
