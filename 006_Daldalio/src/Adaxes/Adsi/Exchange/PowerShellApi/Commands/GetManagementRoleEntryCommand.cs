/*
 * Runs Get-ManagementRoleEntry for an entry identifier fixed at construction, reading each
 * returned object into ExchangeRoleEntryPropertySet.
 */
using System.Management.Automation;
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

internal class GetManagementRoleEntryCommand : GetPowerShellCommand<ExchangeRoleEntryPropertySet>
{
    public const string CmdletName = "Get-ManagementRoleEntry";

    private readonly string roleEntryIdParameter;

    public GetManagementRoleEntryCommand(string roleEntryIdParameter)
    {
        this.roleEntryIdParameter = roleEntryIdParameter;
    }

    #region GetPowerShellCommand members

    public override string Name
    {
        get { return CmdletName; }
    }

    protected override void AddPSCommandParameters(PSCommand psCommand)
    {
        // The constructor argument is sent as Identity, and this override does not call the base
        // method.
        psCommand.AddParameter("Identity", roleEntryIdParameter);
    }

    #endregion
}
