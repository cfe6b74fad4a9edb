/*
 * Runs Get-MsolUserRole for the one user principal name given at construction, and types the
 * results as RolePropertySet.
 */
using System.Management.Automation;
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365.Commands
{
    internal class GetMsolUserRoleCommand : GetPowerShellCommand<RolePropertySet>
    {
        public GetMsolUserRoleCommand(string userPrincipalName)
        {
            this.userPrincipalName = userPrincipalName;
        }

        public override string Name
        {
            get { return "Get-MsolUserRole"; }
        }

        protected override void AddPSCommandParameters(PSCommand psCommand)
		{
			// Added unconditionally, unlike the filters in GetMsolUserCommand, so a null or empty
			// name is still passed as the value.
			psCommand.AddParameter("UserPrincipalName", userPrincipalName);
		}

		private string userPrincipalName;
    }
}
