/*
 * Supplies default search settings for a distinguished-name field. A static table maps well-known
 * directory attribute names, ignoring case, to the object classes they usually refer to. Create
 * writes the matching list into the caller's data when it has no objectTypes entry and then
 * applies fixed defaults. GetObjectTypes returns a copy of a table entry.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Daldalio.Adaxes.Web.Search;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Settings.Helpers;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionFieldParams.DnString
{
    internal static class DataFactory
    {
        private static readonly CultureInfo ic = CultureInfo.InvariantCulture;

        /// <summary>
        /// Each entry gets its own array from the helpers below, so no two keys share an array
        /// instance.
        /// </summary>
        private static Dictionary<string, string[]> defaultObjectTypes =
            new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
            {
                { "assistant", UserContact() },
                { "manager", UserContact() },
                { "secretary", UserContact() },
                { "managedBy", UserGroup() },
                { "directReports", UserContact() },
                { "seeAlso", CommonSet() },
                { "managedObjects", CommonSet() },
                { "physicalLocationObject", new [] { "physicalLocation" } },
                { "homeMDB", new [] { "msExchPrivateMDB" } },
                { "domainID", new [] { "domain" } },
                { "addressBookRoots", new [] { "organizationalUnit" } },
                { "defaultGroup", new [] { "group" } },
                { "memberOf", new [] { "group" } },
                { "member", CommonSet() }
            };

        private static string[] UserContact() { return new[] { "user", "contact" }; }
        private static string[] UserGroup() { return new[] { "user", "group" }; }
        private static string[] CommonSet()
        {
            return new[] {
                "user",
                "group",
                "organizationalUnit",
                "computer",
                "contact"
            };
        }

        internal static Dictionary<string, string> Create(string propertyName, Dictionary<string, string> data)
        {
            // Gives the text "False", used for every disabled option below.
            var isFalse = false.ToString(ic);
            var scotAll = SearchObjectTypes.AllObjectTypes.ToString("G");
            var defaults = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { "baseContainerDNEnabled", isFalse },
                { "baseContainerDN", "" },
                { "objectTypeFilterEnabled", isFalse },
                { "commonObjectTypes", scotAll },
                { "objectTypes", ""/* will be replaced if predefined */},
                { "ldapFilterEnabled", isFalse },
                { "ldapFilter", "" },
                { "autoStartSearch", isFalse }
            };
            string[] predefinedObjectTypes;
            // Mutates the caller's dictionary. For example, propertyName "manager" with no
            // objectTypes key stores "user,contact". The table lookup is skipped when the key is
            // already present, so a null propertyName only throws when objectTypes is absent.
            if (!data.ContainsKey("objectTypes")
                && defaultObjectTypes.TryGetValue(propertyName, out predefinedObjectTypes))
                    data["objectTypes"] = string.Join(",", predefinedObjectTypes);

            // For predefined property names, objectTypes is already in data at this point, before
            // the defaults are applied.
            return data.WithDefaults(defaults);
        }

        public static string[] GetObjectTypes(string propertyName)
        {
            // Unknown names yield an empty array. ToArray returns a copy, so callers can change
            // the result without touching the table.
            if (!defaultObjectTypes.ContainsKey(propertyName))
                return new string[0];
            var objectTypes = defaultObjectTypes[propertyName];
            return objectTypes.ToArray();
        }
    }
}
