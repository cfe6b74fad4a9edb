/*
 * Contract for loading and saving UI settings by Web interface name; saving reports an
 * OperationResult.
 */
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Common.UISettings
{
    public interface IAuthenticatedUserUISettingsPersist
    {
        AuthenticatedUserUISettings LoadSettings(string webUIName);

        OperationResult SaveSettings(AuthenticatedUserUISettings userUiSettings, string webUIName);
    }
}
