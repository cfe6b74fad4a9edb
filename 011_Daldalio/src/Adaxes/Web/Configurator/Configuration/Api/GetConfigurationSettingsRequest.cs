using MediatR;
using System;
using System.Threading;
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Configurator.Configuration.Api
{
    /// <summary>
    /// Provides the request for configuration settings.
    /// </summary>
    public class GetConfigurationSettingsRequest : IRequest<object>
    {
        private string configurationName;
        private string settingsUnitName;

        /// <summary>
        /// Creates a new instance of the <see cref="GetConfigurationSettingsRequest"/> class with specified parameters.
        /// </summary>
        /// <param name="configurationName">The configuration name.</param>
        /// <param name="settingsUnitName">The settings unit name.</param>
        public GetConfigurationSettingsRequest(string configurationName, string settingsUnitName)
        {
            this.configurationName = configurationName;
            this.settingsUnitName = settingsUnitName;
        }

        /// <summary>
        /// Gets the configuration name.
        /// </summary>
        public string ConfigurationName => configurationName;

        /// <summary>
        /// Gets the settings unit name.
        /// </summary>
        public string SettingsUnitName => settingsUnitName;
    }

    /// <summary>
    /// Gets configuration settings request handler.
    /// </summary>
    [ServiceRegistration(typeof(IRequestHandler<GetConfigurationSettingsRequest, object>))]
    public class GetConfigurationSettingsRequestHandler : IRequestHandler<GetConfigurationSettingsRequest, object>
    {
        private readonly IDirectoryObjectProvider directoryObjectProvider;

        /// <summary>
        /// Creates a new instance of the <see cref="GetConfigurationSettingsRequestHandler"/> class.
        /// </summary>
        /// <param name="directoryObjectProvider">Directory object provider.</param>
        public GetConfigurationSettingsRequestHandler(IDirectoryObjectProvider directoryObjectProvider)
        {
            // Fails fast at construction, so the handler never runs without a provider.
            this.directoryObjectProvider = directoryObjectProvider ?? throw new ArgumentNullException(nameof(directoryObjectProvider));
        }

        /// <summary>
        /// Handles the request about configuration settings and returns the requested unit (of configuration settings).
        /// </summary>
        /// <param name="request">The request for configuration settings.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The requested settings unit</returns>
        public async Task<object> Handle(GetConfigurationSettingsRequest request, CancellationToken cancellationToken)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // The result may be null when the unit name is unknown or does not apply to this kind
            // of configuration; null is not treated as an error here.
            return await this.GetConfigurationSettingsUnit(request.ConfigurationName, request.SettingsUnitName);
        }

        /// <summary>
        /// Returns the common sign-in setting unit (of configuration settings).
        /// </summary>
        /// <param name="configuration">The sing-in configuration.</param>
        /// <param name="settingsUnitName">The settings unit name.</param>
        /// <returns></returns>
        private static object GetCommonSignInSettingsByItsName(
            IWebUICommonSignInConfiguration configuration,
            string settingsUnitName
            )
        {
            switch (settingsUnitName)
            {
                case "passwordSelfServiceSettings":
                    return configuration.PasswordSelfServiceSettings;
                case "signInTargetWebUISelectionSettings":
                    return configuration.SignInTargetWebUISelectionSettings;
            }
            return null;
        }

        /// <summary>
        /// Returns appropriate unit of the retrieved configuration settings.
        /// </summary>
        /// <param name="configurationName">The configuration name.</param>
        /// <param name="settingsUnitName">The settings unit name.</param>
        /// <returns></returns>
        private async Task<object> GetConfigurationSettingsUnit(string configurationName, string settingsUnitName)
        {
            try
            {
                var configContainer = await this.directoryObjectProvider
                    .GetWellKnownObjectAsync<IWebUIConfigurationContainer>(WellKnownDirectoryObject.WebUIConfigurationContainer);
                // The result of GetConfiguration is not checked here; a null configuration makes
                // GetSettingsByItsName throw ArgumentNullException rather than
                // ItemNotFoundException.
                var configuration = configContainer.GetConfiguration(configurationName);
                return GetSettingsByItsName(configuration, settingsUnitName);
            }
            catch (DirectoryObjectNotFoundException ex)
            {
                // A missing container or configuration is reported as ItemNotFoundException so
                // callers can tell "not found" apart from other failures; only the message is
                // carried over.
                throw new ItemNotFoundException(ex.Message);
            }
        }

        /// <summary>
        /// Returns by it's name the requested unit of configuration settings.
        /// </summary>
        /// <param name="configuration">The common configuration (maybe particular: type or single configurator, + sign-in configurators).</param>
        /// <param name="settingsUnitName">The settings unit name.</param>
        /// <returns></returns>
        private static object GetSettingsByItsName(IWebUIConfiguration configuration, string settingsUnitName)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }
            if (string.IsNullOrEmpty(settingsUnitName))
            {
                // An empty name is rejected with ArgumentNullException too, not ArgumentException.
                throw new ArgumentNullException(nameof(settingsUnitName));
            }

            object settingsUnit = null;
            // Names are matched case-sensitively in camelCase, for example "translations" matches
            // but "Translations" falls through to the type-specific lookup. The cases here are the
            // units shared by every configuration kind.
            switch (settingsUnitName)
            {
                case "accessControlForWebServers":
                    settingsUnit = configuration.AccessControlForWebServers;
                    break;
                case "advancedParameters":
                    settingsUnit = configuration.AdvancedParameters;
                    break;
                case "designColorsSettings":
                    settingsUnit = configuration.DesignColorsSettings;
                    break;
                case "designFaviconSettings":
                    settingsUnit = configuration.DesignFaviconSettings;
                    break;
                case "designLogoSettings":
                    settingsUnit = configuration.DesignLogoSettings;
                    break;
                case "helpSupportLinkSettings":
                    settingsUnit = configuration.HelpSupportLinkSettings;
                    break;
                case "signInAutoLogonSettings":
                    settingsUnit = configuration.SignInAutoLogonSettings;
                    break;
                case "signInBruteForceProtectionSettings":
                    settingsUnit = configuration.SignInBruteForceProtectionSettings;
                    break;
                case "signInPageCustomizationSettings":
                    settingsUnit = configuration.SignInPageCustomizationSettings;
                    break;
                case "signInUsernameSettings":
                    settingsUnit = configuration.SignInUsernameSettings;
                    break;
                case "translations":
                    settingsUnit = configuration.Translations;
                    break;
                default:
                    settingsUnit = GetSpecificTypeSettingsByItsName(configuration, settingsUnitName);
                    break;
            }
            return settingsUnit;
        }

        /// <summary>
        /// Returns by it's name the requested unit of settings (specific to the concrete type of configuration).
        /// </summary>
        /// <param name="configuration">The common configuration (maybe particular: type or single configurator, + sign-in configurators).</param>
        /// <param name="settingsUnitName">The settings unit name.</param>
        /// <returns></returns>
        private static object GetSpecificTypeSettingsByItsName(
            IWebUIConfiguration configuration,
            string settingsUnitName
            )
        {
            object ret = null;
            // A type configuration is checked first; a common sign-in configuration is only tried
            // when the object is not a type configuration. Any other kind yields null for every
            // name not handled above.
            var typeConfiguration = configuration as IWebUITypeConfiguration;
            if (typeConfiguration != null)
            {
                ret = GetWebUITypeSettingsByItsName(typeConfiguration, settingsUnitName);
            }
            else
            {
                var commonSignInConfiguration = configuration as IWebUICommonSignInConfiguration;
                if (commonSignInConfiguration != null)
                {
                    ret = GetCommonSignInSettingsByItsName(commonSignInConfiguration, settingsUnitName);
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns by it's name the requested unit of configuration settings (we can face with this type in Web UI node).
        /// </summary>
        /// <param name="configuration">The corresponding configuration settings.</param>
        /// <param name="settingsUnitName">The settings unit name.</param>
        /// <returns></returns>
        private static object GetWebUITypeSettingsByItsName(
            IWebUITypeConfiguration configuration,
            string settingsUnitName
            )
        {
            // These units exist only on type configurations; for example, asking for
            // "searchSettings" on a common sign-in configuration returns null.
            switch (settingsUnitName)
            {
                case "accessControlForUsers":
                    return configuration.AccessControlForUsers;
                case "actionsSettings":
                    return configuration.ActionsSettings;
                case "browsingAccountPasswordStatusSettings":
                    return configuration.BrowsingAccountPasswordStatusSettings;
                case "browsingColumnsSettings":
                    return configuration.BrowsingColumnsSettings;
                case "browsingFilterOptionsSettings":
                    return configuration.BrowsingFilterOptionsSettings;
                case "browsingNavigationSettings":
                    return configuration.BrowsingNavigationSettings;
                case "browsingUserImagesSettings":
                    return configuration.BrowsingUserImagesSettings;
                case "componentsSettings":
                    return configuration.ComponentsSettings;
                case "designThemeSettings":
                    return configuration.DesignThemeSettings;
                case "homePageCardsSettings":
                    return configuration.HomePageCardsSettings;
                case "homePageChartsSettings":
                    return configuration.HomePageChartsSettings;
                case "homePageContentSettings":
                    return configuration.HomePageContentSettings;
                case "homePageHeaderSettings":
                    return configuration.HomePageHeaderSettings;
                case "managementExecutionLogSettings":
                    return configuration.ManagementExecutionLogSettings;
                case "managementFormsViewsSettings":
                    return configuration.ManagementFormsViewsSettings;
                case "managementOperationsSettings":
                    return configuration.ManagementOperationsSettings;
                case "mouseoverPopupSettings":
                    return configuration.MouseoverPopupSettings;
                case "pageFooterSettings":
                    return configuration.PageFooterSettings;
                case "quickSelectFilterSettings":
                    return configuration.QuickSelectFilterSettings;
                case "reportsSettings":
                    return configuration.ReportsSettings;
                case "searchSettings":
                    return configuration.SearchSettings;
            }
            return null;
        }
    }
}
