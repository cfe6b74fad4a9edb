/*
 * Supplies fixed sign-in settings for the "<Admc>" application. Only the ticket and sign-in
 * session lifetimes are read from advanced parameters, in minutes. Auto-logon is disabled, every
 * optional sign-in feature is null or false, and asking for SAML settings throws.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Management.WebInterface.SignIn;
using Daldalio.Adaxes.Management.WebInterface.TopLevelElements;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.AccessControl.Auth
{
    internal class AdmcAuthConfigurationProvider : AuthConfigurationProvider
    {
        public AdmcAuthConfigurationProvider(IAdmObject admObject) : base(admObject)
        {
        }

        public override string ConfigurationName => "<Admc>";

        /// <summary>
        /// Being expression-bodied, both lifetimes re-read their advanced parameter on every access
        /// rather than once at construction.
        /// </summary>
        public override TimeSpan TicketLifetime =>
            TimeSpan.FromMinutes(GetIntAdvancedParamValue("Security.AuthTicketLifeTime", 30, 1, 720));
        public override TimeSpan SignSessionLifetime =>
            TimeSpan.FromMinutes(GetIntAdvancedParamValue("Security.SignInSessionLifeTime", 10, 1));
        public override AutoLogonType LogonType => AutoLogonType.Disabled;
        public override SignInUsernameSettings? UsernameSettings => null;
        public override BruteForceProtectionSettings? BruteForceProtectionSettings => null;
        public override SignInTotpSettings? SignInTotpSettings => null;
        public override bool SelfPasswordResetEnabled => false;
        public override WebInterfaceSelectionSettings? PostAuthWebUISelectionSettings => null;
        /// <summary>
        /// Always throws, naming this configuration in the message, which is consistent with
        /// LogonType being Disabled.
        /// </summary>
        public override SignInSamlSettings GetSignInSamlSettingsSafe()
        {
            throw new InvalidOperationException(string.Format(Strings.ErrorSamlNotSupportedTemplate, ConfigurationName));
        }
    }
}
