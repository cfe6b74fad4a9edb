/*
 * Runs Get-UMDialPlan through the configuration-object base, reading results into
 * UMDialPlanPropertySet and exposing the name as CmdletName.
 */
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

internal class GetUMDialPlanCommand : GetConfigurationObjectCommandBase<UMDialPlanPropertySet>
{
    public const string CmdletName = "Get-UMDialPlan";

    #region GetConfigurationObjectCommandBase

    public override string Name
    {
        get
        {
            return CmdletName;
        }
    }

    #endregion
}
