/*
 * Supplies sign-in settings for a web interface configuration from two directory objects. The
 * object passed to the base class provides the configuration name, advanced parameters and the
 * type check for post-sign-in selection. configurationHolder provides the sign-in, auto-logon,
 * TOTP, brute-force and password self-service settings. The getters read live values on each
 * access and store nothing but the two objects. GetSignInSamlSettingsSafe is the single validation
 * point that SAML sign-in depends on.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebInterface;
using Daldalio.Adaxes.Management.WebInterface;
using Daldalio.Adaxes.Management.WebInterface.SignIn;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.AccessControl.Auth
{
    internal class WebUIAuthConfigurationProvider : AuthConfigurationProvider
    {
        public WebUIAuthConfigurationProvider(IAdmTop admObject, IAdmTop configurationHolder)
            : base((IAdmObject)admObject)
        {
            this.configurationHolder = (IAdmObject)configurationHolder;
        }

        /// <summary>
        /// Value of the leaf RDN of the object's DN, for example "Portal" for CN=Portal,CN=Configs.
        /// </summary>
        public override string ConfigurationName => AdmObject.ObjectInfo.DN.Leaf.Value;

        /// <summary>
        /// Both lifetimes are read as whole minutes through GetIntAdvancedParamValue. The ticket
        /// call passes 30, 1 and 720, while the sign-in session call passes 10, 1 and null.
        /// </summary>
        public override TimeSpan TicketLifetime =>
            TimeSpan.FromMinutes(
                GetIntAdvancedParamValue("Security.AuthTicketLifeTime", 30, 1, 720));

        public override TimeSpan SignSessionLifetime =>
            TimeSpan.FromMinutes(
                GetIntAdvancedParamValue("Security.SignInSessionLifeTime", 10, 1, null));

        public override AutoLogonType LogonType
            => WebInterfaceCommonConfigHelper.GetSignInAutoLogon(configurationHolder).AutoLogonType;

        public override SignInUsernameSettings UsernameSettings
            => WebInterfaceCommonConfigHelper.GetSignInUsernameSettings(configurationHolder);

        public override BruteForceProtectionSettings BruteForceProtectionSettings
            => WebInterfaceCommonConfigHelper.GetBruteForceProtection(configurationHolder);

        public override SignInTotpSettings SignInTotpSettings
            => WebInterfaceCommonConfigHelper.GetSignInAutoLogon(configurationHolder).TotpSettings;

        public override bool SelfPasswordResetEnabled
        {
            get
            {
                // A common sign-in configuration exposes a forgot-password link flag. Otherwise
                // the holder's component settings decide whether password self-service is enabled.
                if (this.configurationHolder is Interop.Adsi.Management.WebInterface.IAdmCommonSignInConfiguration)
                {
                    return WebInterfaceCommonConfigHelper.GetPasswordSelfServiceSettings(
                        this.configurationHolder).ForgotPasswordLinkEnabled;
                }

                return WebInterfaceConfigHelper.GetComponents(this.configurationHolder)
                    .PasswordSelfServiceEnabled;
            }
        }

        public override WebInterfaceSelectionSettings PostAuthWebUISelectionSettings
        {
            get
            {
                // The type test is on the base object, but the selection is read from
                // configurationHolder. Any other object type yields null.
                if (AdmObject is Interop.Adsi.Management.WebInterface.IAdmCommonSignInConfiguration)
                {
                    return CommonSignInConfigHelper.GetWebInterfaceSelection(this.configurationHolder, null);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Throws InvalidOperationException with the configuration name when auto-logon is not
        /// SAML, when the settings are absent, or when the sign-in URL or certificate is empty.
        /// Entity IDs are not checked, so callers must handle an empty EntityId themselves.
        /// </summary>
        public override SignInSamlSettings GetSignInSamlSettingsSafe()
        {
            var autoLogon = WebInterfaceCommonConfigHelper.GetSignInAutoLogon(configurationHolder);
            if (autoLogon.AutoLogonType != AutoLogonType.Saml)
            {
                throw new InvalidOperationException(
                    string.Format(
                        System.Globalization.CultureInfo.CurrentCulture,
                        Resources.Strings.ErrorConfigurationDoesNotHaveSamlSettings,
                        ConfigurationName));
            }

            var samlSettings = autoLogon.SamlSettings;

            if (samlSettings == null
                || string.IsNullOrEmpty(samlSettings.ProviderSignInUrl)
                || string.IsNullOrEmpty(samlSettings.ProviderCertificate))
            {
                throw new InvalidOperationException(
                    string.Format(
                        System.Globalization.CultureInfo.CurrentCulture,
                        Resources.Strings.ErrorConfigurationDoesNotHaveSamlSettings,
                        ConfigurationName));
            }

            return samlSettings;
        }

        /// <summary>
        /// Source of the sign-in settings, which can be a different object from the one passed to
        /// the base class.
        /// </summary>
        private readonly IAdmObject configurationHolder;
    }
}
