/*
 * Runs Get-SharingPolicy through the configuration-object base, reading results into
 * SharingPolicyPropertySet.
 */
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

internal class GetSharingPolicyCommand : GetConfigurationObjectCommandBase<SharingPolicyPropertySet>
{
    #region GetConfigurationObjectCommandBase

    public override string Name
    {
        get
        {
            return "Get-SharingPolicy";
        }
    }

    #endregion
}
