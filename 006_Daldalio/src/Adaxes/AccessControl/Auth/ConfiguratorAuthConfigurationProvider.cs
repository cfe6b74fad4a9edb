/*
 * Supplies fixed sign-in settings for the Web Interface Configurator: 30-minute tickets, 10-minute
 * sign sessions, and Windows automatic logon only when the container's configurator configuration
 * enables it. It provides no username, brute-force, TOTP, self-service reset or post-sign-in
 * selection settings.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebInterface;
using Daldalio.Adaxes.Management.WebInterface.SignIn;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.AccessControl.Auth
{
    class ConfiguratorAuthConfigurationProvider : AuthConfigurationProvider
    {
        private readonly IAdmWebInterfaceConfigurationContainer webUIConfigContainer;


        public ConfiguratorAuthConfigurationProvider(
            IAdmObject configuratorClientApp, IAdmWebInterfaceConfigurationContainer webUIConfigContainer) 
            : base(configuratorClientApp)
        {
            this.webUIConfigContainer = webUIConfigContainer;
        }


        public override string ConfigurationName => "<Web Interface Configurator>";

        public override TimeSpan TicketLifetime => TimeSpan.FromMinutes(30);

        public override TimeSpan SignSessionLifetime => TimeSpan.FromMinutes(10);

        /// <summary>
        /// Read from the container on every access, so a change to AutoLogonEnabled takes effect
        /// without recreating the provider.
        /// </summary>
        public override AutoLogonType LogonType => this.webUIConfigContainer.ConfiguratorConfig.AutoLogonEnabled
                                                                 ? AutoLogonType.Windows
                                                                 : AutoLogonType.Disabled;

        public override SignInUsernameSettings? UsernameSettings => null;

        public override BruteForceProtectionSettings? BruteForceProtectionSettings => null;

        public override SignInTotpSettings? SignInTotpSettings => null;

        public override bool SelfPasswordResetEnabled => false;

        public override WebInterfaceSelectionSettings? PostAuthWebUISelectionSettings => null;

        /// <summary>
        /// Always throws InvalidOperationException with a message naming this configuration, which
        /// has no SAML settings to return.
        /// </summary>
        public override SignInSamlSettings GetSignInSamlSettingsSafe()
        {
            throw new InvalidOperationException(
                String.Format(CultureInfo.CurrentCulture, Strings.ErrorConfigurationDoesNotHaveSamlSettings, this.ConfigurationName));
        }
    }
}
