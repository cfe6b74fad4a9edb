using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Configurator.Configuration;

/// <summary>
/// Provides access to Web UI settings used by the Configurator.
/// </summary>
public interface IWebUIConfiguratorSettingsProvider
{
    /// <summary>
    /// Supplies the settings whose IsAutologonEnabled value goes into the initial data sent to the
    /// client.
    /// </summary>
    WebInterfaceConfiguratorSettings GetConfiguratorSettings();
}
