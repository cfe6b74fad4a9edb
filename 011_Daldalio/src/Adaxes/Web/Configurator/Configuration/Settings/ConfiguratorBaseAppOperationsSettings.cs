using Daldalio.Adaxes.Web.Configurator.AccessControl;
using Daldalio.Adaxes.Web.Core.Common.Settings;

namespace Daldalio.Adaxes.Web.Configurator.Configuration.Settings;

/// <summary>
/// Shared base that gives every configurator settings class the same reports restrictions.
/// </summary>
abstract class ConfiguratorBaseAppOperationsSettings : HostAppOperationsSettings
{
    protected ConfiguratorBaseAppOperationsSettings()
    {
        ReportsSettings = new ConfiguratorConfigurationRestrictorReportsSettings();
    }
}
