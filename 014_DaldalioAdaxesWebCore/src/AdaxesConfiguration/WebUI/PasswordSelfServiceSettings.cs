using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
    public class PasswordSelfServiceSettings
    {
        private readonly bool forgotPasswordLinkEnabled;
        PasswordSelfServiceComponentSettings settings;

        /// <summary>
        /// settings is not null-checked, so Settings may be null.
        /// </summary>
        public PasswordSelfServiceSettings(
            bool forgotPasswordLinkEnabled, PasswordSelfServiceComponentSettings settings)
        {
            this.forgotPasswordLinkEnabled = forgotPasswordLinkEnabled;
            this.settings = settings;
        }

        /// <summary>
        /// Gets a value indicating whether "Forgot password?" link should be enabled.
        /// </summary>
        public bool ForgotPasswordLinkEnabled => forgotPasswordLinkEnabled;

        /// <summary>
        /// Encapsulates settings that are related to the password self-service component.
        /// </summary>
        public PasswordSelfServiceComponentSettings Settings => settings;
    }
}
