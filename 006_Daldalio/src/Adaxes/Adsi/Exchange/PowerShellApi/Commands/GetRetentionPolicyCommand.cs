/*
 * Runs Get-RetentionPolicy through the configuration-object base, reading results into
 * RetentionPolicyPropertySet; tagged ExchangeOnlineCmdlet.
 */
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

[ExchangeOnlineCmdlet]
internal class GetRetentionPolicyCommand : GetConfigurationObjectCommandBase<RetentionPolicyPropertySet>
{
    public const string CmdletName = "Get-RetentionPolicy";

    public override string Name
    {
        get { return CmdletName; }
    }
}
