/*
 * Runs Get-User through the Exchange-object base, reading results into UserPropertySet; tagged
 * ExchangeOnlineCmdlet.
 */
using System.Management.Automation;
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

[ExchangeOnlineCmdlet]
internal class GetUserCommand : GetExchangeObjectCommand<UserPropertySet>
{
    public const string CmdletName = "Get-User";

    public override string Name
    {
        get { return CmdletName; }
    }
}
