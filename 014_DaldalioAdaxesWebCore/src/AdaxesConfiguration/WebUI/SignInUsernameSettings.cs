/*
 * Holds the username options of the sign-in page: an optional default domain, a list of username
 * property names, example text and a remember-username switch. All values come from the
 * constructor and are only read afterwards.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
    using System;
    using System.Collections.ObjectModel;

    [Serializable]
    public class SignInUsernameSettings
    {
        private readonly bool defaultDomainEnabled;

        private readonly string defaultDomain;

        /// <summary>
        /// Never null, because the constructor turns a null array into an empty collection.
        /// </summary>
        private ReadOnlyCollection<string> usernameProperties;

        private readonly bool exampleTextEnabled;

        private readonly string exampleText;

        private readonly bool rememberUsernameEnabled;

        public SignInUsernameSettings(
            bool defaultDomainEnabled,
            string defaultDomain,
            string[] usernameProperties,
            bool exampleTextEnabled,
            string exampleText,
            bool rememberUsernameEnabled)
        {
            this.defaultDomainEnabled = defaultDomainEnabled;
            this.defaultDomain = defaultDomain;
            this.exampleTextEnabled = exampleTextEnabled;
            this.exampleText = exampleText;
            this.rememberUsernameEnabled = rememberUsernameEnabled;
            // ReadOnlyCollection wraps the given array rather than copying it, so later changes to
            // the caller's array still show through UsernameProperties. A null array becomes an
            // empty one, which the snapshot default relies on when it passes null.
            this.usernameProperties = new ReadOnlyCollection<string>(usernameProperties ?? Array.Empty<string>());
        }

        public bool DefaultDomainEnabled
        {
            get { return defaultDomainEnabled; }
        }

        public string DefaultDomain
        {
            get { return defaultDomain; }
        }

        public ReadOnlyCollection<string> UsernameProperties
        {
            get { return usernameProperties; }
        }

        public bool ExampleTextEnabled
        {
            get { return exampleTextEnabled; }
        }

        public string ExampleText
        {
            get { return exampleText; }
        }

        public bool RememberUsernameEnabled
        {
            get { return rememberUsernameEnabled; }
        }
    }
}
