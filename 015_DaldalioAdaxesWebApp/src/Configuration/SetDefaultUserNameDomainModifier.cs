/*
 * A configuration modifier that rewrites the sign-in username settings so that the default domain
 * is one the service actually manages. When a default domain is enabled, the nearest available
 * service is asked for its managed domains. A configured domain is kept only if it is among them;
 * with none configured, the single running domain is used. The old settings object is read but
 * never changed; a new one replaces it, and the default-domain flag is cleared when no domain is
 * found.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Models.ServiceConfiguration.ManagedDomains;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider;
using Daldalio.Adaxes.Web.Core.Utils.Logging;

namespace Daldalio.Adaxes.Web.App.Configuration
{
    public class SetDefaultUserNameDomainModifier : WebUIConfigurationModifier
    {
        public SetDefaultUserNameDomainModifier(IAdaxesServiceProvider adaxesServiceProvider, ILogger logger)
        {
            if (adaxesServiceProvider == null)
                throw new ArgumentNullException(nameof(adaxesServiceProvider));
            if (logger == null)
                throw new ArgumentNullException(nameof(logger));

            this.adaxesServiceProvider = adaxesServiceProvider;
            this.logger = logger;
        }


        public override string Id => id;


        public override void ModifyConfiguration(WebInterfaceConfigurationBase configuration)
        {
            if (configuration == null)
                throw new ArgumentNullException(nameof(configuration));

            //  Copy existing username settings not to modify them while fetching managed domains

            SignInUsernameSettingsDto usernameSettings = configuration.SignInUsernameSettings;

            // Only the enabled flag, the domain, the remember flag and the property array are
            // copied into locals; the example text fields are read straight from the old object
            // when the new one is built.
            bool defDomainEnabled = usernameSettings.DefaultDomainEnabled;
            string defaultDomain = null;
            bool rememberUsername = usernameSettings.RememberUsername;
            string[] usernameProperties = null;

            if (usernameSettings.UsernameProperties != null)
            {
                usernameProperties = new string[usernameSettings.UsernameProperties.Length];
                usernameSettings.UsernameProperties.CopyTo(usernameProperties, 0);
            }


            //  Update username settings with actual domain

            if (defDomainEnabled)
            {
                // The service is contacted only when a default domain is enabled, and an empty
                // result turns the feature off in the new settings.
                IAdaxesService service = adaxesServiceProvider.GetNearestAvailableService();
                defaultDomain = GetDefaultDomain(service, usernameSettings);
                defDomainEnabled = !String.IsNullOrEmpty(defaultDomain);
            }

            // A fresh DTO is assigned instead of editing the old one, so holders of the previous
            // settings object keep seeing its original values.
            configuration.SignInUsernameSettings = new SignInUsernameSettingsDto()
            {
                DefaultDomainEnabled = defDomainEnabled,
                DefaultDomain = defaultDomain,
                UsernameProperties = usernameProperties,
                ExampleTextEnabled = usernameSettings.ExampleTextEnabled,
                ExampleText = usernameSettings.ExampleText,
                RememberUsername = rememberUsername,
            };
        }

        /// <summary>
        /// There are three outcomes: the configured domain if the service manages it (compared
        /// ignoring case), null with a warning if it does not, or, with none configured, the name
        /// of the only running domain.
        /// </summary>
        private string GetDefaultDomain(IAdaxesService service, SignInUsernameSettingsDto usernameSettings)
        {
            IReadOnlyList<ManagedDomainInfo> domains;
            try
            {
                domains = service.ManagedDomains;
            }
            catch (Exception)
            {
                // If reading the managed domains throws, the configured domain is returned without
                // being checked, and this may be null or empty.
                return usernameSettings.DefaultDomain;
            }
            

            if (!String.IsNullOrEmpty(usernameSettings.DefaultDomain))
            {
                string defaultDomain = usernameSettings.DefaultDomain;

                bool found = false;
                foreach (ManagedDomainInfo domain in domains)
                {
                    if (StringComparer.OrdinalIgnoreCase.Equals(domain.Name, defaultDomain))
                    {
                        found = true;
                        break;
                    }
                }

                if (found) return defaultDomain;

                //  Though service has no managed domain specified in configuration
                //  user will have no possibility to specify domain name explicitly.
                //  So we should warn administrator about this.
                logger.Warning(10002, defaultDomain);

                return null;
            }

            //  Service has no default domain specified.
            //  Try to take the only domain.

            var writableDomains = new List<ManagedDomainInfo>(domains.Count);
            // Only domains whose status is Running are counted when choosing the single domain.
            foreach (ManagedDomainInfo domain in domains)
            {
                if (domain.Status == ManagedDomainStatus.Running)
                    writableDomains.Add(domain);
            }

            // Exactly one running domain gives its name; zero or several give null, which disables
            // the default domain.
            if (writableDomains.Count == 1)
                return writableDomains[0].Name;

            return null;
        }

        private const string id = "SetDefaultUserNameDomainModifier";
        /// <summary>
        /// The provider is kept rather than a service, so each ModifyConfiguration call asks for
        /// the nearest available service again.
        /// </summary>
        private readonly IAdaxesServiceProvider adaxesServiceProvider;
        private readonly ILogger logger;
    }
}
