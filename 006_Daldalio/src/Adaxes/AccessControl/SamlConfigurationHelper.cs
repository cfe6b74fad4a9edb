using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using System;
using System.Globalization;

namespace Daldalio.Adaxes.AccessControl
{
    /// <summary>
    /// Provides helper methods for obtaining SAML configuration from
    /// Adaxes authentication configuration.
    /// </summary>
    internal static class SamlConfigurationHelper
    {
        /// <summary>
        /// Checks whether SAML settings should be copied from a configuration
        /// that contains the specified property value.
        /// </summary>
        /// <param name="propertyValue">
        /// A <see cref="IAdmWebUITypeConfiguration.SignInPageSettings">SignInPageSettings</see>,
        /// <see cref="IAdmWebUITypeConfiguration.SignInUseCommonSettingsEnabled">SignInUseCommonSettingsEnabled</see>
        /// or <see cref="IAdmWebUITypeConfiguration.RedirectTo">RedirectTo</see> property value.
        /// </param>
        /// <returns>Whether SAML settings should be copied.</returns>
        /// <remarks>
        /// This method contract on behaviour is a bit weak.
        /// It isn't validating whether the passed param is a settings property value.
        /// An instance of <see cref="ArgumentException"/> will be thrown if
        /// the specified property value is null or an empty string.
        /// </remarks>
        public static bool IsSamlSettingsShouldBeCopied(string propertyValue)
        {
            // Null or empty input throws ArgumentException before any comparison is made.
            ExceptionHelper.ThrowIfNullOrEmpty(propertyValue, nameof(propertyValue));

            // The comparison is ordinal, so a value differing only in letter case does not match.
            const string commonSignInConfigurationName = "CommonSignIn";

            if (string.Compare(propertyValue, commonSignInConfigurationName, StringComparison.Ordinal) == 0)
                return true;

            // Any string in a format Guid.TryParse accepts counts. The parsed value itself is not
            // used.
            Guid tempGuid;
            if (Guid.TryParse(propertyValue, out tempGuid))
                return true;

            return false;
        }

        /// <summary>
        /// Resolves the named configuration from the web UI configuration container, then defers to
        /// the overload below.
        /// </summary>
        public static IAdmWebUISignInSamlSettings GetSignInSamlSettingsFrom(string configurationName, bool throwIfEmpty = false)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(configurationName, nameof(configurationName));

            var configurationContainer = (IAdmWebUIConfigurationContainer)WebUIConfigurationHelper.GetConfigurationContainer();
            var configuration = configurationContainer.GetConfiguration(configurationName);

            return GetSignInSamlSettingsFrom(configuration, throwIfEmpty);
        }

        public static IAdmWebUISignInSamlSettings GetSignInSamlSettingsFrom(IAdmWebUIConfiguration configuration, bool throwIfEmpty = false)
        {
            ExceptionHelper.ThrowIfNull(configuration, nameof(configuration));

            var typeConfiguration = configuration as IAdmWebUITypeConfiguration;
            // A type configuration that uses the common sign-in settings is swapped for the common
            // sign-in page. SAML settings then come from that page, not from the passed
            // configuration.
            if (typeConfiguration != null && typeConfiguration.SignInUseCommonSettingsEnabled)
                configuration = ((IAdmWebUIConfigurationContainer)WebUIConfigurationHelper.GetConfigurationContainer()).GetCommonSignInPage();

            // The cast throws InvalidCastException if the auto-logon settings object does not
            // implement the second interface.
            var logonSettings = (IAdmWebUISignInAutoLogonSettings2)configuration.SignInAutoLogonSettings;

            if (throwIfEmpty)
            {
                // The name in the error message is the RDN value of the configuration actually
                // read, which is the common sign-in page after a swap.
                var configurationRdn = new Rdn(((IADs)configuration).Name);
                ValidateSettings(logonSettings, configurationRdn.Value);
            }

            return logonSettings.SamlSettings;
        }

        private static void ValidateSettings(IAdmWebUISignInAutoLogonSettings2 logonSettings, string configurationName)
        {
            if (!HasSamlSettings(logonSettings))
            {
                throw new InvalidOperationException(string.Format(
                    CultureInfo.CurrentCulture,
                    Strings.ErrorConfigurationDoesNotHaveSamlSettings,
                    configurationName));
            }
        }

        private static bool HasSamlSettings(IAdmWebUISignInAutoLogonSettings2 logonSettings)
        {
            // Settings count as present only when the auto-logon type is SAML and both the
            // provider sign-in URL and the certificate are non-empty.
            if (logonSettings.AutoLogonType != ADM_WEBUI_AUTOLOGONTYPE_ENUM.ADM_WEBUI_AUTOLOGONTYPE_ENUM_SAML)
                return false;

            var validator = logonSettings.SamlSettings;
            return validator != null
                && !string.IsNullOrEmpty(validator.ProviderSignInUrl)
                && !string.IsNullOrEmpty(validator.ProviderCertificate);
        }
    }
}
