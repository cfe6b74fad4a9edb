/*
 * Runs Get-RemoteMailbox through the mail-parameters base, reading results into
 * RemoteMailboxPropertySet.
 */
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

internal class GetRemoteMailboxCommand : GetMailParametersCommandBase<RemoteMailboxPropertySet>
{
    #region GetRemoteMailboxCommand members

    public override string Name
    {
        get { return "Get-RemoteMailbox"; }
    }

    #endregion GetRemoteMailboxCommand members
}
