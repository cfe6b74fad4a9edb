/*
 * Wraps the Get-MailContact cmdlet, reading mail-contact results into MailEnabledPersonPropertySet
 * through the shared mail-parameters base; tagged ExchangeOnlineCmdlet.
 */
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

[ExchangeOnlineCmdlet]
internal class GetMailContactCommand : GetMailParametersCommandBase<MailEnabledPersonPropertySet>
{
    public const string CmdletName = "Get-MailContact";

    public override string Name
    {
        get { return CmdletName; }
    }
}
