using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Management.WebInterface.SignIn;

namespace Daldalio.Adaxes.Utils
{
    /// <summary>
    /// Options for username resolution pipeline.
    /// </summary>
    internal class ResolveUsernameOptions
    {
        /// <summary>
        /// Normal domain name attribute or the new cumulative domain name and netbios name attribute.
        /// </summary>
        public string DefaultDomain { get; set; }

        /// <summary>
        /// UsernameProperties.
        /// </summary>
        public string[] UsernameProperties { get; set; } // array of attribute names

        /// <summary>
        /// ThrowIfNotFound property.
        /// </summary>
        public bool ThrowIfNotFound { get; set; } // defaults to false

        /// <summary>
        /// Prefer Azure Entra ID property.
        /// </summary>
        public bool PreferAzureAD { get; set; } // defaults to false

        /// <summary>
        /// Initializes a new instance of the <see cref="ResolveUsernameOptions"/> class.
        /// </summary>
        public ResolveUsernameOptions()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResolveUsernameOptions"/> class.
        /// </summary>
        /// <param name="defaultDomain">Default Domain.</param>
        /// <param name="usernameProperties">Username Properties.</param>
        public ResolveUsernameOptions(string defaultDomain, string[] usernameProperties)
        {
            DefaultDomain = defaultDomain;
            UsernameProperties = usernameProperties;
        }

        /// <summary>
        /// Create username resolve options instance (used for lookups).
        /// </summary>
        /// <param name="usernameSettings">Username Settings.</param>
        public static ResolveUsernameOptions Create(SignInUsernameSettings usernameSettings)
        {
            // The default domain stays null unless the feature is enabled and exactly one suitable
            // domain is found.
            ManagedDomain defaultDomain = null;
            if (usernameSettings != null && usernameSettings.DefaultDomainEnabled)
            {
                // With no configured domain, a default is chosen only when exactly one managed
                // domain is operating. If two or more are operating, the result is no default
                // rather than an arbitrary pick.
                if (string.IsNullOrEmpty(usernameSettings.DefaultDomain))
                {
                    foreach (var d in ManagedDomainServices.AllManagedDomains)
                    {
                        if (!d.Status.IsOperating)
                        {
                            continue;
                        }

                        if (defaultDomain == null)
                        {
                            defaultDomain = d;
                        }
                        else
                        {
                            // A second operating domain makes the choice ambiguous, so the search
                            // stops with no default.
                            defaultDomain = null;
                            break;
                        }
                    }
                }
                else if (!ManagedDomainServices.TryGetManagedDomain(usernameSettings.DefaultDomain, out defaultDomain) ||
                         !defaultDomain.Status.IsOperating)
                {
                    // A configured domain that is unknown or not operating is dropped rather than
                    // used.
                    defaultDomain = null;
                }
            }

            // UsernameProperties is passed through even when the default domain feature is off or
            // the settings are null.
            var usernameProperties = usernameSettings?.UsernameProperties;

            return new ResolveUsernameOptions(defaultDomain?.Name, usernameProperties);
        }
    }
}
