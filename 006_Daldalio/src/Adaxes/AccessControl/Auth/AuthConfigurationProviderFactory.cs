/*
 * Selects the AuthConfigurationProvider for a client application name or for a SAML identity
 * provider entity ID. Both methods bind the backend "WebUIConfigurationContainer" with the service
 * client context. Names are compared ignoring case. Three fixed names map to providers built on
 * their client-app objects, and "CommonSignIn" maps to the common sign-in config. Any other name
 * is taken as a web interface configuration name. The SAML lookup checks each web interface first,
 * then the common config, and throws when neither matches.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebInterface;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Management.WebInterface;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.AccessControl.Auth
{
    internal class AuthConfigurationProviderFactory : IAuthConfigurationProviderFactory
    {
        public AuthConfigurationProvider CreateByApplicationName(string appName)
        {
            // Bound before the name checks; only the configurator, "CommonSignIn" and
            // per-interface branches use it.
            var configContainer =
                (IAdmWebInterfaceConfigurationContainer)AdmObjectBinder.BindToBackendContainer(
                    "WebUIConfigurationContainer", PipelineProcessor.ServiceClientContext, false, null);
            if (string.Equals("<Web Interface Configurator>", appName, StringComparison.OrdinalIgnoreCase))
            {
                return new ConfiguratorAuthConfigurationProvider(
                    AdmObjectBinder.BindToObject(AdmClientAppContainer.WebUIConfiguratorPath, PipelineProcessor.ServiceClientContext),
                    configContainer);
            }
            if (string.Equals("<REST API>", appName, StringComparison.OrdinalIgnoreCase))
            {
                return new RestApiAuthConfigurationProvider(
                       AdmObjectBinder.BindToObject(AdmClientAppContainer.RestApiPath, PipelineProcessor.ServiceClientContext));
            }
            if (string.Equals("<Admc>", appName, StringComparison.OrdinalIgnoreCase))
            {
                return new AdmcAuthConfigurationProvider(
                    AdmObjectBinder.BindToObject(AdmClientAppContainer.AdmcPath, PipelineProcessor.ServiceClientContext));
            }
            else if (string.Equals("CommonSignIn", appName, StringComparison.OrdinalIgnoreCase))
            {
                var commonConfig = configContainer.GetCommonSignInConfig();
                // For web interface providers the second argument is the source of sign-in
                // settings: the common config here and when an interface opts into common
                // settings, otherwise the interface's own config.
                return new WebUIAuthConfigurationProvider(commonConfig, commonConfig);
            }
            else
            {
                // Any name not matched above is passed to GetConfig as a web interface
                // configuration name.
                var webUIConfig = (IAdmWebInterfaceConfiguration)configContainer.GetConfig(appName);
                if (WebInterfaceConfigHelper.GetUseCommonSignInSettings((IAdmObject)webUIConfig))
                {
                    var commonConfig = configContainer.GetCommonSignInConfig();
                    return new WebUIAuthConfigurationProvider(webUIConfig, commonConfig);
                }
                else
                {
                    return new WebUIAuthConfigurationProvider(webUIConfig, webUIConfig);
                }
            }
        }

        public AuthConfigurationProvider CreateBySamlProviderEntityId(string providerEntityId)
        {
            var configContainer =
                (IAdmWebInterfaceConfigurationContainer)AdmObjectBinder.BindToBackendContainer(
                    "WebUIConfigurationContainer", PipelineProcessor.ServiceClientContext, false, null);
            // The first matching interface in enumeration order wins, so if two interfaces share
            // an entity ID the earlier one is returned.
            foreach (IAdmWebInterfaceConfiguration config in configContainer.GetAllWebInterfaceConfigs())
            {
                // Interfaces that use common sign-in settings are skipped; their SAML requests can
                // still match the common config checked after the loop, which then serves as both
                // arguments.
                if (WebInterfaceCommonConfigHelper.GetEnabled((IAdmObject)config) &&
                    !WebInterfaceConfigHelper.GetUseCommonSignInSettings((IAdmObject)config) &&
                    DoesConfigurationHasSamlProviderId(config, providerEntityId))
                {
                    return new WebUIAuthConfigurationProvider(config, config);
                }
            }
            var commonSignInConfig = configContainer.GetCommonSignInConfig();
            if (WebInterfaceCommonConfigHelper.GetEnabled((IAdmObject)commonSignInConfig) &&
                DoesConfigurationHasSamlProviderId(commonSignInConfig, providerEntityId))
            {
                return new WebUIAuthConfigurationProvider(commonSignInConfig, commonSignInConfig);
            }

            // Reached when no enabled interface with its own settings and no enabled common config
            // has SAML auto-logon for this entity ID.
            throw new InvalidSamlResponseException(string.Format(AccessControlStrings.ErrorNoWebUIToProcessSamlRequestsTemplate, providerEntityId));

            // True only when auto-logon is SAML and the SAML settings exist with an entity ID
            // equal ignoring case; for example, "Idp-A" matches "idp-a", but a non-SAML type
            // returns false before the IDs are compared.
            static bool DoesConfigurationHasSamlProviderId(IAdmTop config, string providerEntityId)
            {
                var autoLogonSettings = WebInterfaceCommonConfigHelper.GetSignInAutoLogon((IAdmObject)config);
                
                if (autoLogonSettings.AutoLogonType != AutoLogonType.Saml)
                {
                    return false;
                }

                if (autoLogonSettings.SamlSettings == null ||
                    !string.Equals(autoLogonSettings.SamlSettings.ProviderEntityId, providerEntityId, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }

                return true;
            }
        }
    }
}
