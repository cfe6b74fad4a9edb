/*
 * Makes sure the browsing filter of a WebInterface configuration lists five object types that
 * cannot otherwise be added. Types already present, compared case-insensitively, keep their
 * configured settings. Only the missing types are appended, with default settings and an icon
 * index of -1. The filter is then rebuilt rather than edited in place, keeping its common
 * criteria.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider;

namespace Daldalio.Adaxes.Web.App.Configuration
{
    public class BrowsingFilterModifier : WebUIConfigurationModifier
    {
        /// <summary>
        /// The class name doubles as the modifier's identifier.
        /// </summary>
        private const string Identifier = nameof(BrowsingFilterModifier);

        public override string Id => Identifier;

        public override void ModifyConfiguration(WebInterfaceConfigurationBase configuration)
        {
            if (configuration == null)
                throw new ArgumentNullException(nameof(configuration));

            // non-WebInterface configurations use pre-defined browsing filter as it is not configurable
            if (configuration.Type != WebInterfaceConfigurationType.WebInterface)
                return;

            // Only WebInterface configurations reach this cast, and they are expected to be
            // WebInterfaceConfiguration.
            var config = (WebInterfaceConfiguration)configuration;

            // not allowed in browsing filter due to occasionally costs
            var objectTypesToAdd = new Dictionary<string, BrowsingObjectTypeSettingsDto>(StringComparer.OrdinalIgnoreCase)
            {
                {
                    "domainDns", new BrowsingObjectTypeSettingsDto
                    {
                        ObjectType = "domainDns", 
                        IsContainer = true, 
                        IconIndex = -1
                    }
                },
                {
                    "adm-BusinessUnit", new BrowsingObjectTypeSettingsDto
                    {
                        ObjectType = "adm-BusinessUnit", 
                        IsContainer = true, 
                        IconIndex = -1
                    }
                },
                {
                    "adm-Report", new BrowsingObjectTypeSettingsDto
                    {
                        ObjectType = "adm-Report", 
                        IconIndex = -1
                    }
                },
                {
                    "adm-ReportOverview", new BrowsingObjectTypeSettingsDto
                    {
                        ObjectType = "adm-ReportOverview", 
                        IconIndex = -1
                    }
                },
                {
                    "adm-BuiltinObjectContainer", new BrowsingObjectTypeSettingsDto
                    {
                        ObjectType = "adm-BuiltinObjectContainer", 
                        IsContainer = true, 
                        IconIndex = -1
                    }
                }
            };
            
            // Removing a type that is already configured leaves its settings as configured; a
            // casing difference such as DomainDNS still matches, and removing a key that is absent
            // does nothing.
            foreach (BrowsingObjectTypeSettingsDto objectType in config.BrowsingFilter.ObjectTypes)
            {
                objectTypesToAdd.Remove(objectType.ObjectType);
            }

            // When all five types are already configured, the filter object is left untouched.
            if (objectTypesToAdd.Count != 0)
            {
                // Configured types are copied first, so their order is kept and the added types
                // come after them.
                var list = new List<BrowsingObjectTypeSettingsDto>(config.BrowsingFilter.ObjectTypes);
                list.AddRange(objectTypesToAdd.Values);
                // The replacement filter carries only ObjectTypes and CommonCriteria from the old
                // one.
                config.BrowsingFilter = new BrowsingFilterSettingsDto
                {
                    ObjectTypes = list.ToArray(),
                    CommonCriteria = config.BrowsingFilter.CommonCriteria
                };
            }
        }
    }
}
