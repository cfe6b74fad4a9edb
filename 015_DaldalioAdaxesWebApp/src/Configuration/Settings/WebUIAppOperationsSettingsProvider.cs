/*
 * Chooses the operation-settings class for a web interface configuration and is registered through
 * ServiceRegistration as the single instance of IHostAppOperationsSettingsProvider.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Web.Common.Configuration.Settings;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using static Daldalio.Adaxes.Web.Core.Utils.DI.ServiceRegistrationScope;  

namespace Daldalio.Adaxes.Web.App.Configuration.Settings;

[ServiceRegistration( typeof(IHostAppOperationsSettingsProvider), SingleInstance )]
internal class WebUIAppOperationsSettingsProvider : HostAppOperationsSettingsProvider
{
    /// <summary>
    /// Dispatches on configuration.Type. CommonSignIn gets CommonSignInAppOperationsSettings.
    /// WebInterface gets RestApiAppOperationsSettings when IsRestApiApp() is true and
    /// WebUITypeAppOperationsSettings otherwise. The casts assume that Type matches the runtime
    /// class.
    /// </summary>
    protected override IHostAppOperationsSettings? CreateHostAppOperationSettings(WebInterfaceConfigurationBase configuration)
    {
        switch (configuration.Type)
        {
            case WebInterfaceConfigurationType.CommonSignIn:
                return new CommonSignInAppOperationsSettings((CommonSignInConfiguration) configuration);

            case WebInterfaceConfigurationType.WebInterface:
                if (configuration.IsRestApiApp())
                    return new RestApiAppOperationsSettings((WebInterfaceConfiguration)configuration);
                else
                    return new WebUITypeAppOperationsSettings((WebInterfaceConfiguration)configuration);
        }

        // Any other configuration type gets no settings object.
        return null;
    }
}
