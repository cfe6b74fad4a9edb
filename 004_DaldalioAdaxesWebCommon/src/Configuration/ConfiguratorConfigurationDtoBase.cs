/*
 * Builds a fixed set of configurator settings from WebInterfaceConfiguratorSettings: an accent
 * color, brute-force protection with only captcha among its countermeasures, and auto logon that
 * follows the autologon flag. It also sets a sign-in page with only language selection enabled and
 * remembered usernames with no username properties. The type is always Configurator and the name
 * always the configurator constant, and the name can't be assigned. NestedConfiguration is left
 * for the caller to fill in.
 */
using System;

using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
    public class ConfiguratorConfigurationDtoBase : WebInterfaceConfigurationDtoBase
    {
        public ConfiguratorConfigurationDtoBase(WebInterfaceConfiguratorSettings settings)
        {
            if (settings == null)
                throw new ArgumentNullException("settings");

            Colors = new ColorsSettingsDto
            {
                AccentColor = 0x28abe1,
            };
            BruteForceProtection = GetSignInBruteForceProtectionSettings();
            AutoLogon = new AutoLogonSettingsDto
            {
                LogonType = settings.IsAutologonEnabled ? AutoLogonType.Windows : AutoLogonType.Disabled,
            };
            SignInPageCustomization = new SignInPageCustomizationDto
            {
                TopPartHtmlEnabled = false,
                TopPartHtml = null,
                BottomPartHtmlEnabled = false,
                BottomPartHtml = null,
                HelpSupportLinksEnabled = false,
                LanguageSelectionEnabled = true,
            };
            // The username property list is empty, not null.
            SignInUsernameSettings = new SignInUsernameSettingsDto
            {
                UsernameProperties = [],
                RememberUsername = true
            };
        }

        public override WebInterfaceConfigurationType Type => WebInterfaceConfigurationType.Configurator;

        public override string Name
        {
            get => ConfiguratorConfiguration.ConfigurationName;
            // Any assignment to Name throws, so code that copies names onto DTOs can't set one on
            // this type.
            set => throw new InvalidOperationException();
        }

        public WebInterfaceConfigurationBase NestedConfiguration { get; set; }


        #region Helpers

        private static BruteForceProtectionSettingsDto GetSignInBruteForceProtectionSettings()
        {
            // The delay and security-question attempt counts are zero and the question texts are
            // null, in line with their disabled flags.
            return new BruteForceProtectionSettingsDto
            {
                Enabled = true,
                CaptchaEnabled = true,
                DelayResponseEnabled = false,
                DelayResponseAttemptsCount = 0,
                SecurityQuestionEnabled = false,
                SecurityQuestionAttemptsCount = 0,
                SecurityQuestionText = null,
                SecurityQuestionAnswer = null,
                ShowGenericErrorMessageEnabled = false,
                InvalidLoginWarningLimit = 10000,
            };
        }
        #endregion
    }
}
