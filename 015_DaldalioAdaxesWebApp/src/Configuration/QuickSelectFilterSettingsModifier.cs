/*
 * A configuration modifier that removes disabled entries from the quick-select and filter item
 * lists of a web interface configuration. The settings object is replaced with a new one holding
 * both filtered lists only when at least one list actually lost an item, and configurations of
 * other types are left as they are.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing;

namespace Daldalio.Adaxes.Web.App.Configuration
{
    public class QuickSelectFilterSettingsModifier : WebUIConfigurationModifier
    {
        public override string Id => id;

        public override void ModifyConfiguration(WebInterfaceConfigurationBase configuration)
        {
            if (configuration == null)
                throw new ArgumentNullException(nameof(configuration));

            if (configuration.Type != WebInterfaceConfigurationType.WebInterface)
                return;

            var webInterfaceConfiguration = (WebInterfaceConfiguration)configuration;
            // Nothing is changed when either list is null.
            if (webInterfaceConfiguration.QuickSelectAndFilter.SelectItems == null || webInterfaceConfiguration.QuickSelectAndFilter.FilterItems == null)
                return;

            var selectItems = RemoveDisabledItems(webInterfaceConfiguration.QuickSelectAndFilter.SelectItems);
            var filterItems = RemoveDisabledItems(webInterfaceConfiguration.QuickSelectAndFilter.FilterItems);

            // RemoveDisabledItems returns the same instance when nothing is disabled, so a
            // reference comparison is enough to tell whether a rebuild is needed.
            if (!ReferenceEquals(selectItems, webInterfaceConfiguration.QuickSelectAndFilter.SelectItems) ||
                !ReferenceEquals(filterItems, webInterfaceConfiguration.QuickSelectAndFilter.FilterItems))
            {
                webInterfaceConfiguration.QuickSelectAndFilter = new QuickSelectFilterSettingsDto()
                {
                    SelectItems = selectItems.ToArray(),
                    FilterItems = filterItems.ToArray(),
                };
            }
        }

        /// <summary>
        /// Example: [A enabled, B disabled, C enabled] gives a new list [A, C] in the original
        /// order, while a list with every item enabled comes back as the same object.
        /// </summary>
        static IReadOnlyList<QuickSelectFilterItemDto> RemoveDisabledItems(IReadOnlyList<QuickSelectFilterItemDto> items)
        {
            bool hasDisabled = items.Any(x => !x.Enabled);
            if (!hasDisabled)
                return items;

            var filteredItems = new List<QuickSelectFilterItemDto>(items.Count);
            foreach (var item in items)
            {
                if (item.Enabled)
                    filteredItems.Add(item);
            }

            return filteredItems;
        }

        private const string id = "QuickSelectFilterSettingsModifier";
    }
}
