/*
 * Returns the host application operation settings that apply to a given web interface
 * configuration.
 */
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Common.Settings;

namespace Daldalio.Adaxes.Web.Common.Configuration.Settings
{
    public interface IHostAppOperationsSettingsProvider
    {
        IHostAppOperationsSettings GetHostAppOperationsSettings(WebInterfaceConfigurationBase configuration);
    }
}
