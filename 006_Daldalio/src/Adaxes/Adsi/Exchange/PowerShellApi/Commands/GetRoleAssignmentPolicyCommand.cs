/*
 * Runs Get-RoleAssignmentPolicy through the configuration-object base, reading results into
 * RoleAssignmentPolicyPropertySet.
 */
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

internal class GetRoleAssignmentPolicyCommand : GetConfigurationObjectCommandBase<RoleAssignmentPolicyPropertySet>
{
    #region GetConfigurationObjectCommandBase

    public override string Name
    {
        get
        {
            return "Get-RoleAssignmentPolicy";
        }
    }

    #endregion
}
