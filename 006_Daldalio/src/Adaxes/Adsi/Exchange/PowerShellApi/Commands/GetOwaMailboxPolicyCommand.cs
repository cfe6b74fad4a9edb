/*
 * Runs Get-OwaMailboxPolicy through the configuration-object base, reading results into
 * OwaMailboxPolicyPropertySet; tagged ExchangeOnlineCmdlet.
 */
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

[ExchangeOnlineCmdlet]
internal class GetOwaMailboxPolicyCommand : GetConfigurationObjectCommandBase<OwaMailboxPolicyPropertySet>
{
    public const string CmdletName = "Get-OwaMailboxPolicy";

    public override string Name
    {
        get { return CmdletName; }
    }
}
