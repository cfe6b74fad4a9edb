/*
 * Parses the managed-domain configuration section into a case-insensitive map from domain name to
 * its allowed domain controllers, plus the Azure AD settings. The static instance is built from
 * ManagedDomainSettingsConfigurationSection.Instance when the type is first used.
 * GetAllowedDomainControllers returns null for any domain without a non-empty list.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Directory.Connectors.Azure;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Directory.Configuration
{
    internal class ManagedDomainConfigurationSettings
    {
        /// <summary>
        /// Built once during type initialization; an exception while reading the section surfaces
        /// as a TypeInitializationException.
        /// </summary>
        private static readonly ManagedDomainConfigurationSettings instance =
            new ManagedDomainConfigurationSettings(ManagedDomainSettingsConfigurationSection.Instance);

        private readonly Dictionary<string, AllowedDCCollection> allowedDomainControllers;
        private readonly AzureADConfigurationSettings azureAD;

        public ManagedDomainConfigurationSettings(Dictionary<string, AllowedDCCollection> allowedDomainControllers, AzureADConfigurationSettings azureAD)
        {
            this.allowedDomainControllers = allowedDomainControllers;
            this.azureAD = azureAD;
        }

        public ManagedDomainConfigurationSettings(ManagedDomainSettingsConfigurationSection configurationSection)
        {
            allowedDomainControllers = new Dictionary<string, AllowedDCCollection>(StringComparer.OrdinalIgnoreCase);
            foreach (System.Configuration.KeyValueConfigurationElement element in configurationSection.AllowedDomainControllers)
            {
                var domain = element.Key;
                // The first entry with a usable list wins, and a later duplicate key, compared
                // without case, is skipped. An earlier entry whose list came out empty was never
                // added, so a later duplicate can still be added.
                if (allowedDomainControllers.ContainsKey(domain))
                {
                    continue;
                }

                if (!string.IsNullOrEmpty(element.Value))
                {
                    // Values are comma-separated and trimmed, and blank items are dropped: " dc1,
                    // ,dc2 " gives dc1 and dc2.
                    var allowedDCStrings = element.Value.Split(',');
                    var allowedDCs = new List<string>(allowedDCStrings.Length);
                    for (var i = 0; i < allowedDCStrings.Length; i++)
                    {
                        var trimmedValue = allowedDCStrings[i].Trim();
                        if (!string.IsNullOrEmpty(trimmedValue))
                        {
                            allowedDCs.Add(trimmedValue);
                        }
                    }

                    // A value made only of commas and spaces adds nothing.
                    if (allowedDCs.Count > 0)
                    {
                        allowedDomainControllers.Add(domain, new AllowedDCCollection(allowedDCs));
                    }
                }
            }

            azureAD = new AzureADConfigurationSettings(configurationSection.AzureAD);
        }

        public static ManagedDomainConfigurationSettings Instance
        {
            get { return instance; }
        }

        public AllowedDCCollection GetAllowedDomainControllers(string domainName)
        {
            AllowedDCCollection allowedDomainControllers;
            // Lookups ignore case; a null domainName makes TryGetValue throw
            // ArgumentNullException.
            if (!this.allowedDomainControllers.TryGetValue(domainName, out allowedDomainControllers))
            {
                return null;
            }

            return allowedDomainControllers;
        }

        public AzureADConfigurationSettings AzureAD
        {
            get
            {
                return azureAD;
            }
        }
    }
}
