/*
 * Copies the shared common sign-in settings into each web interface configuration that has
 * UseCommonSignInSettings set. The settings are read once from the common sign-in directory object
 * in the web UI configuration container and cached under a lock. ModifyConfiguration then assigns
 * the username, auto-logon, brute-force protection and sign-in page customization values from that
 * cache. The nested changes tracker compares the object's USN with a stored snapshot and clears
 * the cache when the two differ, so the next ModifyConfiguration reloads the settings from the
 * directory.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.Logging;
using Daldalio.Adaxes.Web.Core.Resources;
using LogStrings = Daldalio.Adaxes.Web.Core.Utils.LogStrings;

namespace Daldalio.Adaxes.Web.App.Configuration;

public class UseCommonSignInSettingsModifier : WebUIConfigurationModifier
{
    private const string Identifier = "UseCommonSignInSettingsModifier";
    /// <summary>
    /// Cached settings: null until first needed, reset to null by the changes tracker, and read or
    /// written only while holding syncRoot.
    /// </summary>
    private SignInConfigurationSettings? signInConfigurationSettings;
    private readonly IDirectoryObjectProvider objectProvider;
    private readonly ILogger logger;
    /// <summary>
    /// Built in the constructor with a reference to this modifier, so it can reach
    /// GetCommonSignInConfig, the logger and the cache reset.
    /// </summary>
    private readonly ModifierChangesTracker changesTracker;
    /// <summary>
    /// Lock that guards signInConfigurationSettings, shared by the loader and by the reset.
    /// </summary>
    private readonly object syncRoot = new();

    public UseCommonSignInSettingsModifier(
        IDirectoryObjectProvider admObjectProvider,
        ILogger logger)
    {
        this.objectProvider = admObjectProvider;
        this.logger = logger;

        this.changesTracker = new ModifierChangesTracker(this);
    }

    public override string Id
    {
        get { return Identifier; }
    }

    public override int Priority
    {
        get { return 99; }
    }

    public override void ModifyConfiguration(WebInterfaceConfigurationBase configuration)
    {
        if (configuration == null)
            throw new ArgumentNullException(nameof(configuration));
            
        // Only WebInterface configurations are changed; any other type, common sign-in included,
        // passes through untouched.
        if (configuration.Type == WebInterfaceConfigurationType.WebInterface)
        {
            WebInterfaceConfiguration conf = (WebInterfaceConfiguration)configuration;
            if (conf.UseCommonSignInSettings)
            {
                SignInConfigurationSettings settings = this.GetSignInConfigurationSettings();

                // The four DTOs are assigned by reference from the shared cache, so every
                // configuration that uses common settings holds the same instances. A null DTO in
                // the cache replaces the configuration's own value with null.
                conf.SignInUsernameSettings = settings.SignInUsernameSettings;
                conf.AutoLogon = settings.SignInAutoLogonSettings;
                conf.BruteForceProtection = settings.SignInBruteForceProtectionSettings;
                conf.SignInPageCustomization = settings.SignInPageCustomizationSettings;
            }
        }
    }

    public override IDirectoryChangesTracker GetChangesTracker()
    {
        return this.changesTracker;
    }

    private SignInConfigurationSettings GetSignInConfigurationSettings()
    {
        // Holding the lock across the check and the load means concurrent callers read the
        // directory object at most once per cache reset.
        lock (this.syncRoot)
        {
            if (this.signInConfigurationSettings == null)
            {
                ICommonSignInConfigurationDirectoryObject commonSignInConfigObject = this.GetCommonSignInConfig();

                // Requests only these four properties, and the cast assumes that GetConfiguration
                // returns a CommonSignInConfigurationDto.
                CommonSignInConfigurationDto dto = (CommonSignInConfigurationDto)commonSignInConfigObject.GetConfiguration(
                    new[]
                    {
                        "signInUsernameSettings",
                        "signInPageCustomization",
                        "autoLogon",
                        "bruteForceProtection"
                    },
                    false);

                this.signInConfigurationSettings = new SignInConfigurationSettings(
                    dto.SignInUsernameSettings,
                    dto.AutoLogon,
                    dto.BruteForceProtection,
                    dto.SignInPageCustomization);
            }

            return this.signInConfigurationSettings;
        }
    }

    /// <summary>
    /// Called by the tracker when the USN has changed, so that the next
    /// GetSignInConfigurationSettings call reloads from the directory.
    /// </summary>
    private void ResetSignInConfigurationSettings()
    {
        lock (this.syncRoot)
        {
            this.signInConfigurationSettings = null;
        }
    }

    /// <summary>
    /// Resolves the container and the common sign-in object on every call without caching, so
    /// loading and USN checks both go through the provider.
    /// </summary>
    private ICommonSignInConfigurationDirectoryObject GetCommonSignInConfig()
    {
        IWebInterfaceConfigurationDirectoryContainer configurationContainer = 
            objectProvider.GetWellKnownObject<IWebInterfaceConfigurationDirectoryContainer> (WellKnownDirectoryObject.WebUIConfigurationContainer);

        return configurationContainer.GetCommonSignInConfiguration();
    }

    /// <summary>
    /// Immutable holder for the four sign-in DTOs, any of which may be null.
    /// </summary>
    private class SignInConfigurationSettings
    {
        private readonly SignInUsernameSettingsDto? signInUsernameSettings;
        private readonly AutoLogonSettingsDto? signInAutoLogonSettings;
        private readonly BruteForceProtectionSettingsDto? signInBruteForceProtectionSettings;
        private readonly SignInPageCustomizationDto? signInPageCustomizationSettings;

        public SignInConfigurationSettings(SignInUsernameSettingsDto? signInUsernameSettings, AutoLogonSettingsDto? signInAutoLogonSettings,
            BruteForceProtectionSettingsDto? signInBruteForceProtectionSettings, SignInPageCustomizationDto? signInPageCustomizationSettings)
        {
            this.signInUsernameSettings = signInUsernameSettings;
            this.signInAutoLogonSettings = signInAutoLogonSettings;
            this.signInBruteForceProtectionSettings = signInBruteForceProtectionSettings;
            this.signInPageCustomizationSettings = signInPageCustomizationSettings;
        }

        public SignInUsernameSettingsDto? SignInUsernameSettings { get { return this.signInUsernameSettings; } }
        public AutoLogonSettingsDto? SignInAutoLogonSettings { get { return this.signInAutoLogonSettings; } }
        public BruteForceProtectionSettingsDto? SignInBruteForceProtectionSettings { get { return this.signInBruteForceProtectionSettings; } }
        public SignInPageCustomizationDto? SignInPageCustomizationSettings { get { return this.signInPageCustomizationSettings; } }
    }

    private class ModifierChangesTracker : IDirectoryChangesTracker
    {
        private readonly UseCommonSignInSettingsModifier modifier;
        public ModifierChangesTracker(UseCommonSignInSettingsModifier modifier)
        {
            this.modifier = modifier;
        }

        /// <summary>
        /// The comparison uses long.Equals(object), which is true only when stateSnapshot is a
        /// boxed long with the same value. With a snapshot of 1200 and a current USN of 1200, the
        /// result is up to date. With a current USN of 1201, the cache is cleared and the result is
        /// false, carrying 1201 as the new snapshot. A null or non-long snapshot counts as changed.
        /// </summary>
        public TrackDirectoryChangesResult IsUpToDate(object stateSnapshot)
        {
            this.modifier.logger.Trace(LogStrings.EnterMethodTemplate, nameof(UseCommonSignInSettingsModifier) + ".ModifierChangesTracker.IsUpToDate");

            ICommonSignInConfigurationDirectoryObject adaxesCommonSignInConfigContainer = this.modifier.GetCommonSignInConfig();

            long newUsn = adaxesCommonSignInConfigContainer.GetUsnNumber();

            if (newUsn.Equals(stateSnapshot))
            {
                this.modifier.logger.Trace(LogStrings.ExitMethodWithResultTemplate, nameof(UseCommonSignInSettingsModifier) + ".ModifierChangesTracker.IsUpToDate", true);
                return new TrackDirectoryChangesResult(true, newUsn);
            }
            else
            {
                this.modifier.ResetSignInConfigurationSettings();

                this.modifier.logger.Trace(LogStrings.ExitMethodWithResultTemplate, nameof(UseCommonSignInSettingsModifier) + ".ModifierChangesTracker.IsUpToDate", false);
                return new TrackDirectoryChangesResult(false, newUsn);
            }
        }

        /// <summary>
        /// Runs the synchronous check and wraps its result, so the directory call still blocks the
        /// caller.
        /// </summary>
        public Task<TrackDirectoryChangesResult> IsUpToDateAsync(object stateSnapshot)
        {
            return Task.FromResult(IsUpToDate(stateSnapshot));
        }
    }
}
