/*
 * Derives the sign-in username hints: whether custom username handling applies, whether to
 * remember the username, and which example text to show. When no custom example is enabled, the
 * example falls back to one of two fixed strings.
 */
using Daldalio.Adaxes.Utils;
using System;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;

namespace Daldalio.Adaxes.Web.Common.Configuration.Bootstrap
{
    public class PreauthUsernameSettings
    {
        private readonly bool isCustomAllowed;
        private readonly bool rememberEnabled;

        private readonly string exampleText;

        public PreauthUsernameSettings(
            SignInUsernameSettingsDto usernameSettings)
        {
            if (usernameSettings == null)
            {
                throw new ArgumentNullException("usernameSettings");
            }

            // && binds tighter than ||, so this means (default domain enabled and set) or username
            // properties present. Example: DefaultDomainEnabled true with a null DefaultDomain and
            // no username properties gives false.
            isCustomAllowed =
                usernameSettings.DefaultDomainEnabled && usernameSettings.DefaultDomain != null ||
                !usernameSettings.UsernameProperties.IsNullOrEmpty();

            rememberEnabled = usernameSettings.RememberUsername;

            // An enabled example with a null ExampleText yields null. When the example is
            // disabled, the fallback depends on isCustomAllowed, so that value must be computed
            // first.
            if (usernameSettings.ExampleTextEnabled)
            {
                exampleText = usernameSettings.ExampleText;
            }
            else
            {
                exampleText = isCustomAllowed ?
                    "SignIn.UserNameWithDefaultDomainExample" :
                    "SignIn.UserNameExample";
            }
        }

        public bool IsCustomAllowed { get => isCustomAllowed; }
        public bool RememberEnabled { get => rememberEnabled; }
        public string ExampleText { get => exampleText; }
    }
}
