/*
 * Defines the New-AdmUser cmdlet; its dynamic parameters are a NewAdmUserParameterSet, the type
 * the user executor casts Command.DynamicParameters to.
 */
using System.Management.Automation;
using Daldalio.Adaxes.PowerShellModule.Core;
using Daldalio.Adaxes.PowerShellModule.Directory;
using Daldalio.Adaxes.PowerShellModule.Resources;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
	[Cmdlet("New", "AdmUser", SupportsShouldProcess = true)]
	public class NewAdmUserCommand : NewAdmObjectBaseCommand<ADUser>
	{
		protected override CommandExecutor CreateExecutor()
		{
			return new NewAdmUserCommandExecutor(this);
		}
		
		protected override NewAdmObjectBaseParameterSet CreateDynamicParameters()
		{
			return new NewAdmUserParameterSet();
		}
	}
}
