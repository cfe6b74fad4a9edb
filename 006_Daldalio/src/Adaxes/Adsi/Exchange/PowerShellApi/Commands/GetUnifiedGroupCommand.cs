/*
 * Runs Get-UnifiedGroup through the mail-parameters base, reading results into
 * UnifiedGroupPropertySet; tagged ExchangeOnlineCmdlet.
 */
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

[ExchangeOnlineCmdlet]
internal class GetUnifiedGroupCommand : GetMailParametersCommandBase<UnifiedGroupPropertySet>
{
    public const string CmdletName = "Get-UnifiedGroup";

    public override string Name
    {
        get { return CmdletName; }
    }
}
