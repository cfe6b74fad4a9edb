/*
 * Runs Get-ManagementRoleAssignment for a role assignee fixed at construction, reading each
 * returned object into ExchangeRoleAssignmentPropertySet. It is tagged ExchangeOnlineCmdlet.
 */
using System.Management.Automation;
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

[ExchangeOnlineCmdlet]
internal class GetManagementRoleAssignmentCommand : GetPowerShellCommand<ExchangeRoleAssignmentPropertySet>
{
    public const string CmdletName = "Get-ManagementRoleAssignment";

    private readonly string roleAssignee;

    public GetManagementRoleAssignmentCommand(string roleAssignee)
    {
        this.roleAssignee = roleAssignee;
    }

    #region GetPowerShellCommand members

    public override string Name
    {
        get { return CmdletName; }
    }

    protected override void AddPSCommandParameters(PSCommand psCommand)
    {
        // This override does not call the base method, so RoleAssignee is the only parameter it
        // adds.
        psCommand.AddParameter("RoleAssignee", roleAssignee);
    }

    #endregion
}
