/*
 * Supplies the sign-in configuration for the REST API on top of AuthConfigurationProvider, passing
 * the directory object to the base constructor. Ticket and sign-in session lifetimes are read as
 * minutes from named advanced parameters. Automatic logon is disabled, self password reset is off,
 * and the username, brute-force, TOTP and post-sign-in web UI settings are returned as null.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Management.WebInterface.SignIn;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.AccessControl.Auth
{
    /// <summary>
    /// Authentication configuration provider for the REST API.
    /// </summary>
    internal class RestApiAuthConfigurationProvider(IAdmObject admObject) : AuthConfigurationProvider(admObject)
    {
        /// <inheritdoc/>
        public override string ConfigurationName => "<REST API>";

        /// <inheritdoc/>
        public override TimeSpan TicketLifetime => TimeSpan.FromMinutes(GetIntAdvancedParamValue("Security.AuthTicketLifeTime", 30, 1, 720));

        /// <inheritdoc/>
        public override TimeSpan SignSessionLifetime => TimeSpan.FromMinutes(GetIntAdvancedParamValue("Security.SignInSessionLifeTime", 10, 1));

        /// <inheritdoc/>
        public override AutoLogonType LogonType => AutoLogonType.Disabled;

        /// <inheritdoc/>
        public override SignInUsernameSettings UsernameSettings => null;

        /// <inheritdoc/>
        public override BruteForceProtectionSettings BruteForceProtectionSettings => null;

        /// <inheritdoc/>
        public override Management.WebInterface.SignIn.SignInTotpSettings SignInTotpSettings => null;

        /// <inheritdoc/>
        public override bool SelfPasswordResetEnabled => false;

        /// <inheritdoc/>
        public override WebInterfaceSelectionSettings PostAuthWebUISelectionSettings => null;

        /// <summary>
        /// Always throws <see cref="InvalidOperationException"/>.
        /// SAML is not supported by the REST API.
        /// </summary>
        /// <returns>Never returns.</returns>
        /// <exception cref="InvalidOperationException">Always.</exception>
        public override SignInSamlSettings GetSignInSamlSettingsSafe()
        {
            // SAML settings can never be obtained here; the error message names this configuration
            // through ConfigurationName.
            throw new InvalidOperationException(string.Format(
                System.Globalization.CultureInfo.CurrentCulture,
                Strings.ErrorSamlNotSupportedTemplate,
                ConfigurationName));
        }
    }
}
