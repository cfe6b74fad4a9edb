/*
 * Runs Get-ManagedFolderMailboxPolicy through the configuration-object base, reading results into
 * ManagedFolderMailboxPolicyPropertySet.
 */
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

internal class GetManagedFolderMailboxPolicyCommand : GetConfigurationObjectCommandBase<ManagedFolderMailboxPolicyPropertySet>
{
    public override string Name
    {
        get { return "Get-ManagedFolderMailboxPolicy"; }
    }
}
