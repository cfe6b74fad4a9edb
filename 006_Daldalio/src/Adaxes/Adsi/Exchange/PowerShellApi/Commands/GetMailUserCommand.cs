/*
 * Wraps the Get-MailUser cmdlet, reading results into MailEnabledUserPropertySet through the
 * shared mail-parameters base; tagged ExchangeOnlineCmdlet.
 */
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

[ExchangeOnlineCmdlet]
internal class GetMailUserCommand : GetMailParametersCommandBase<MailEnabledUserPropertySet>
{
    public const string CmdletName = "Get-MailUser";

    public override string Name
    {
        get { return CmdletName; }
    }
}
