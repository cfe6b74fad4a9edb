/*
 * Runs Get-Recipient through the Exchange-object base, reading results into
 * ReducedRecipientPropertySet; tagged ExchangeOnlineCmdlet.
 */
using System.Management.Automation;
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

[ExchangeOnlineCmdlet]
internal class GetRecipientCommand : GetExchangeObjectCommand<ReducedRecipientPropertySet>
{
    public const string CmdletName = "Get-Recipient";

    public override string Name
    {
        get { return CmdletName; }
    }
}
