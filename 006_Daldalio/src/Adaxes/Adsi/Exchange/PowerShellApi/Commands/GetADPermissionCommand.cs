/*
 * Runs Get-ADPermission through the generic permission command, with CreateEmptyAcePropertySet
 * supplying ADAcePropertySet as the entry type.
 */
using System.Management.Automation;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    internal class GetADPermissionCommand : GetPermissionCommand<ADAcePropertySet>
    {
        protected override ADAcePropertySet CreateEmptyAcePropertySet()
        {
            return new ADAcePropertySet();
        }

        public override string Name
        {
            get { return "Get-ADPermission"; }
        }
    }
}
