/*
 * Base for the bootstrap configuration snapshots. Its protected constructor copies the settings
 * read from WebInterfaceConfigurationBase into read-only fields: identity, auto logon, logo state,
 * colors, help links, sign-in page settings and redirection hosts. Derived classes must supply
 * ExecutionLogSettings and may assign SignOutIdlePeriod through its protected setter. Everything
 * else is fixed once this constructor returns.
 */
using System;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Utils;
using WebGrease.Css.Extensions;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

namespace Daldalio.Adaxes.Web.Common.Configuration.Bootstrap
{
    public abstract class BootstrapWebInterfaceConfigurationBase
    {
        protected BootstrapWebInterfaceConfigurationBase(WebInterfaceConfigurationBase config)
        {
            if (config == null)
            {
                throw new ArgumentNullException("config");
            }

            name = config.Name;
            displayName = config.DisplayName;
            type = config.Type;

            // config.AutoLogon, config.Logo and config.AdvancedParameters are dereferenced without
            // checks, so a null value in any of them throws NullReferenceException here.
            autoLogonType = config.AutoLogon.LogonType;
            totpSettings = config.AutoLogon.TotpSettings;

            isLogoEnabled = config.Logo.LogoEnabled;
            // Only whether logo bytes are present is kept, not the bytes themselves; a null
            // LogoBytes marks the default logo.
            isDefaultLogo = config.Logo.LogoBytes == null;

            requestSigningEnabled = config.AdvancedParameters.RequestSigningEnabled;

            colors = config.Colors;
            helpAndSupportLinks = config.HelpAndSupportLinks;
            // Sign-in page customization, username settings and brute-force protection are passed
            // together. PreauthPageSettings throws ArgumentNullException if any of them is null.
            preAuthPageSettings = new PreauthPageSettings(
                config.SignInPageCustomization,
                config.SignInUsernameSettings,
                config.BruteForceProtection);

            // The null-conditional keeps a null host list as null instead of calling
            // ToSafeReadOnlyCollection on it, so AllowedForRedirectionHosts can be null.
            allowedForRedirectionHosts = config.AdvancedParameters.AllowedForRedirectionHosts
                ?.ToSafeReadOnlyCollection();
        }

        public string Name { get => name; }
        public string DisplayName { get => displayName; }
        public WebInterfaceConfigurationType Type { get => type; }

        public AutoLogonType AutoLogonType { get => autoLogonType; }

        public bool IsLogoEnabled { get => isLogoEnabled; }
        public bool IsDefaultLogo { get => isDefaultLogo; }

        public bool RequestSigningEnabled { get => requestSigningEnabled; }

        public ColorsSettingsDto Colors { get => colors; }
        public HelpSupportLinkSettingsDto HelpAndSupportLinks { get => helpAndSupportLinks; }

        public PreauthPageSettings PreauthPageSettings { get => preAuthPageSettings; }

        public ReadOnlyCollection<string> AllowedForRedirectionHosts { get => allowedForRedirectionHosts; }

        public SignInTotpSettingsDto TotpSettings { get => totpSettings; }

        /// <summary>
        /// Can be set only from derived classes; when none assigns it, it reads 0.
        /// </summary>
        public int SignOutIdlePeriod { get => signOutIdlePeriod; protected set => signOutIdlePeriod = value; }
        public abstract ExecutionLogSettingsDto ExecutionLogSettings { get; }

        private readonly string name;
        private readonly string displayName;
        private readonly WebInterfaceConfigurationType type;

        private readonly AutoLogonType autoLogonType;

        private readonly bool isLogoEnabled;
        private readonly bool isDefaultLogo;

        private readonly bool requestSigningEnabled;

        private readonly ColorsSettingsDto colors;
        private readonly HelpSupportLinkSettingsDto helpAndSupportLinks;
        private readonly PreauthPageSettings preAuthPageSettings;
        private readonly ReadOnlyCollection<string> allowedForRedirectionHosts;

        private readonly SignInTotpSettingsDto totpSettings;
        int signOutIdlePeriod;
    }
}
