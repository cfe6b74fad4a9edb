/*
 * Exposes "App" and "Configurator" Web API actions that read and update the signed-in user's UI
 * settings. Every action first resolves the full current settings through ReadUISettings. That
 * method returns defaults for users without a managed-domain principal, then prefers a cache keyed
 * by account SID and active configuration name, then falls back to the persisted store. Setters
 * overwrite only their own fields and save the whole pair under the active configuration name.
 * SetApp also refreshes the cache after a successful save.
 */
using System;
using System.Web.Http;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.AccessControl;

namespace Daldalio.Adaxes.Web.Common.UISettings.Controllers
{
    public class UISettingsController : ApiController
    {
        private readonly IAuthenticatedUserUISettingsPersist settingsPersist;
        /// <summary>
        /// Holds settings recently saved by SetApp, keyed by account SID and configuration name.
        /// ReadUISettings checks it before the persisted store.
        /// </summary>
        private readonly IAuthenticatedUserUISettingsCache lastUpdatedSettingsCache;
        private readonly AppHttpRequestState requestState;

        public UISettingsController(
            IAuthenticatedUserUISettingsPersist settingsPersist,
            IAuthenticatedUserUISettingsCache lastUpdatedSettingsCache,
            AppHttpRequestState requestState)
        {
            if (settingsPersist == null)
                throw new ArgumentNullException("settingsPersist");
            if (lastUpdatedSettingsCache == null)
                throw new ArgumentNullException("lastUpdatedSettingsCache");
            if (requestState == null)
                throw new ArgumentNullException("requestState");

            this.settingsPersist = settingsPersist;
            this.lastUpdatedSettingsCache = lastUpdatedSettingsCache;
            this.requestState = requestState;
        }

        /// <summary>
        /// Returns culture, default state and expand mode from the web-interface half, plus the
        /// application theme from the user half.
        /// </summary>
        [HttpGet]
        [ActionName("App")]
        public AuthenticatedUserAppSettingsModel GetApp()
        {
            AuthenticatedUserUISettings settings = ReadUISettings();

            return new AuthenticatedUserAppSettingsModel(
                settings.WebUiSettings.CultureName,
                settings.WebUiSettings.DefaultState,
                settings.WebUiSettings.ExpandMode,
                settings.UserSettings.AppTheme);
        }

        [HttpPost]
        [ActionName("App")]
        public OperationResult SetApp(AuthenticatedUserAppSettingsModel userSettings)
        {
            if (userSettings == null)
                throw new ArgumentNullException("userSettings");

            // Reads the full current settings first, so values not carried by the model, such as
            // the configurator theme, are preserved when the whole pair is saved.
            AuthenticatedUserUISettings settings = ReadUISettings();

            settings.WebUiSettings.CultureName = userSettings.CultureName;
            settings.WebUiSettings.DefaultState = userSettings.DefaultState;
            settings.WebUiSettings.ExpandMode = userSettings.ExpandMode;
            settings.UserSettings.AppTheme = userSettings.Theme;

            // The active configuration name serves as the web-interface name, so the settings land
            // under "WebUISettings.<name>".
            OperationResult result = this.settingsPersist.SaveSettings(settings, this.requestState.ActiveConfiguration.Name);

            // The cache is updated only after a successful save, so a failed save leaves the cache
            // unchanged.
            if (result.ResultType == OperationResultType.Success)
                this.lastUpdatedSettingsCache.SetSettings(this.requestState.Principal.AccountInfo.ObjectSid, this.requestState.ActiveConfiguration.Name, settings);

            return result;
        }

        [HttpGet]
        [ActionName("Configurator")]
        public AuthenticatedUserConfigSettingsModel GetConfigurator()
        {
            // Only the configurator theme from the user half is exposed here.
            AuthenticatedUserUISettings settings = ReadUISettings();

            return new AuthenticatedUserConfigSettingsModel(settings.UserSettings.ConfigTheme);
        }

        [HttpPost]
        [ActionName("Configurator")]
        public OperationResult SetConfigurator(AuthenticatedUserConfigSettingsModel userSettings)
        {
            if (userSettings == null)
                throw new ArgumentNullException("userSettings");

            // Same read-modify-save pattern as SetApp; only the configurator theme changes.
            AuthenticatedUserUISettings settings = ReadUISettings();

            settings.UserSettings.ConfigTheme = userSettings.Theme;

            return this.settingsPersist.SaveSettings(settings, this.requestState.ActiveConfiguration.Name);
        }

        private AuthenticatedUserUISettings ReadUISettings()
        {
            // With no principal, or an account outside the managed domain, fresh defaults are
            // returned without consulting the cache or the store.
            if (this.requestState.Principal == null || !this.requestState.Principal.AccountInfo.IsFromManagedDomain)
                return new AuthenticatedUserUISettings(new AuthenticatedWebInterfaceSettings(), new AuthenticatedUserSettings());

            var setting = this.lastUpdatedSettingsCache.GetSettings(this.requestState.Principal.AccountInfo.ObjectSid, this.requestState.ActiveConfiguration.Name);

            // A cached entry takes precedence over the persisted store.
            if (setting != null)
                return setting;

            return this.settingsPersist.LoadSettings(this.requestState.ActiveConfiguration.Name);
        }
    }
}
