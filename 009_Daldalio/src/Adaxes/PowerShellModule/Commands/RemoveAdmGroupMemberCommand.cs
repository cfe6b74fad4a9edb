/*
 * Defines the cmdlet that takes members out of a group. It runs SetAdmGroupMemberCommandExecutor
 * with ChangeGroupMembershipOperation.Remove and supplies SetAdmGroupMembersParameterSet as its
 * dynamic parameters.
 */
using System.Management.Automation;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    [Cmdlet(VerbsCommon.Remove, AdmConstants.AdmGroupMemberNoun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
    public class RemoveAdmGroupMemberCommand : SetAdmObjectPropertiesBaseCommand
    {
        protected override CommandExecutor CreateExecutor()
        {
            return new SetAdmGroupMemberCommandExecutor(ChangeGroupMembershipOperation.Remove, this);
        }

		protected override PropertyParameterSet CreateDynamicParameters()
		{
			return new SetAdmGroupMembersParameterSet();
		}
	}
}
