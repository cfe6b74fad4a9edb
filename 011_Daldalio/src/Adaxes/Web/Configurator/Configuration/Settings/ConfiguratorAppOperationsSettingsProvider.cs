/*
 * Picks the operation settings class for a web interface configuration by its Type: the common
 * sign-in, web interface and configurator types each get their own settings class, and any other
 * type is rejected. A configurator configuration may nest another configuration. Settings for that
 * nested configuration are built through the base provider's GetHostAppOperationsSettings and then
 * wrapped, so resolution recurses through the nesting.
 */
using Autofac;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Common.Configuration;
using Daldalio.Adaxes.Web.Common.Configuration.Settings;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Configurator.Configuration.Settings;

[ServiceRegistration(typeof(IHostAppOperationsSettingsProvider), ServiceRegistrationScope.PerLifetimeScope)]
class ConfiguratorAppOperationsSettingsProvider : HostAppOperationsSettingsProvider
{
    protected override IHostAppOperationsSettings CreateHostAppOperationSettings(
        WebInterfaceConfigurationBase configuration)
    {
        switch (configuration.Type)
        {
            case WebInterfaceConfigurationType.CommonSignIn:
            {
                // The cast assumes that Type matches the concrete class; a mismatch throws
                // InvalidCastException.
                return new CommonSignInAppOperationsSettings((CommonSignInConfiguration)configuration);
            }
            case WebInterfaceConfigurationType.WebInterface:
            {
                return new WebUITypeAppOperationsSettings((WebInterfaceConfiguration)configuration);
            }
            case WebInterfaceConfigurationType.Configurator:
            {
                var config = (ConfiguratorConfiguration)configuration;

                IHostAppOperationsSettings nestedHostAppSettings = null;
                // Without a nested configuration the wrapper gets null, which makes it treat every
                // object type as readable.
                if (config.NestedConfiguration != null)
                {
                    nestedHostAppSettings = GetHostAppOperationsSettings(config.NestedConfiguration);
                }

                return new ConfiguratorAppOperationsSettings(nestedHostAppSettings);
            }
            default:
            {
                throw new System.NotSupportedException();
            }
        }
    }
}
