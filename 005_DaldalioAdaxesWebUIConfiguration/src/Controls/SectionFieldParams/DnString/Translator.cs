/*
 * Converts the field's settings between a flat string dictionary and the editor's ViewModel.
 * Reading applies simple keys through a lookup table, then decodes the commonObjectTypes flags,
 * then the comma-separated objectTypes list. In that list, user, group, contact and computer
 * become check boxes and the remaining entries stay as custom types. Writing folds the check boxes
 * into one flags value and emits all eight keys.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.Search;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionFieldParams.DnString
{
    internal static class Translator
    {
        private const StringComparison oic = StringComparison.OrdinalIgnoreCase;
        private static readonly StringComparer cmp = StringComparer.OrdinalIgnoreCase;
        private static readonly CultureInfo ic = CultureInfo.InvariantCulture;
        /// <summary>
        /// Keys match ignoring case. autoStartSearch is stored inverted: "True" sets
        /// DoNotAutoSearch false, and unreadable text parses as false and so sets it true.
        /// </summary>
        private static readonly Dictionary<string, Action<string, ViewModel>> toVmMap =
            new Dictionary<string, Action<string, ViewModel>>(StringComparer.OrdinalIgnoreCase)
        {
            { "baseContainerDNEnabled", (v, r) => { r.BaseContainerDNChecked = GetBool(v); } },
            { "baseContainerDN", (v, r) => { r.BaseContainerDN = v; } },
            { "objectTypeFilterEnabled", (v, r) => { r.ObjectTypesChecked = GetBool(v); } },
            { "ldapFilterEnabled", (v, r) => { r.LdapFilterChecked = GetBool(v); } },
            { "ldapFilter", (v, r) => { r.LdapFilter = v; } },
			{ "autoStartSearch", (v, r) => { r.DoNotAutoSearch = !GetBool(v); } },
        };

        /// <summary>
        /// Unknown keys are skipped. The object type steps only ever set flags to true, so both
        /// sources add up. UsersCheckState and GroupsCheckState are set here only for plain user or
        /// group entries; Presenter.UpdateModel derives them from the child flags.
        /// </summary>
        internal static ViewModel Translate(Dictionary<string, string> data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            var result = new ViewModel();
            foreach (string key in data.Keys)
            {
                string value = data[key];
                Action<string, ViewModel> setter;
                if (Translator.toVmMap.TryGetValue(key, out setter))
                {
                    setter(value, result);
                }
            }

            TranslateCommonObjectTypes(data, result);
            TranslateObjectTypes(data, result);

            return result;
        }

        private static void TranslateCommonObjectTypes(Dictionary<string, string> data, ViewModel result)
        {
            string valueString;
            if (false == data.TryGetValue("commonObjectTypes", out valueString))
            {
                return;
            }

            SearchObjectTypes commonObjectTypes;
            try
            {
                // Case-insensitive, so it accepts the names that Translate(ViewModel) writes with
                // "G". Any parse failure falls back to no flags.
                commonObjectTypes = (SearchObjectTypes)Enum.Parse(typeof(SearchObjectTypes), valueString, true);
            }
            catch (Exception)
            {
                commonObjectTypes = (SearchObjectTypes)0;
            }
            // A flag that is absent leaves its check box untouched rather than clearing it.
            if (commonObjectTypes.Has(SearchObjectTypes.UsersEnabled))
            {
                result.UsersEnabledChecked = true;
            }
            if (commonObjectTypes.Has(SearchObjectTypes.UsersDisabled))
            {
                result.UsersDisabledChecked = true;
            }
            if (commonObjectTypes.Has(SearchObjectTypes.GroupsSecurity))
            {
                result.SecurityChecked = true;
            }
            if (commonObjectTypes.Has(SearchObjectTypes.GroupsDistribution))
            {
                result.DistributionChecked = true;
            }
            if (commonObjectTypes.Has(SearchObjectTypes.Contacts))
            {
                result.ContactsChecked = true;
            }
            if (commonObjectTypes.Has(SearchObjectTypes.Computers))
            {
                result.ComputersChecked = true;
            }
        }

        private static void TranslateObjectTypes(Dictionary<string, string> data, ViewModel result)
        {
            string valueString;
            if (false == data.TryGetValue("objectTypes", out valueString))
            {
                return;
            }

            // Entries are trimmed and blanks dropped, so "user, ,group,x" becomes user, group and
            // x.
            string[] objectTypes = (valueString ?? "").Split(',');
            List<string> objectTypesModel = objectTypes
                .Where(s => false == string.IsNullOrEmpty(s.Trim()))
                .Select(s => s.Trim())
                .ToList();

            // RemoveAll drops every case variant, so "User,user" checks users once and leaves
            // nothing over.
            if (objectTypesModel.Contains("user", cmp))
            {
                objectTypesModel.RemoveAll(s => "user".Equals(s, Translator.oic));
                result.UsersCheckState = CheckState.Checked;
                result.UsersEnabledChecked = true;
                result.UsersDisabledChecked = true;
            }
            if (objectTypesModel.Contains("group", cmp))
            {
                objectTypesModel.RemoveAll(s => "group".Equals(s, Translator.oic));
                result.GroupsCheckState = CheckState.Checked;
                result.SecurityChecked = true;
                result.DistributionChecked = true;
            }
            if (objectTypesModel.Contains("contact", cmp))
            {
                objectTypesModel.RemoveAll(s => "contact".Equals(s, Translator.oic));
                result.ContactsChecked = true;
            }
            if (objectTypesModel.Contains("computer", cmp))
            {
                objectTypesModel.RemoveAll(s => "computer".Equals(s, Translator.oic));
                result.ComputersChecked = true;
            }

            // Only unknown names remain; in the example above, that is x.
            result.ObjectTypes = objectTypesModel.ToArray();
        }

        /// <summary>
        /// Writes every key even when its option is off. Known types are written as flags, never in
        /// objectTypes, so a read followed by a write moves them into commonObjectTypes.
        /// </summary>
        internal static Dictionary<string, string> Translate(ViewModel vm)
        {
            SearchObjectTypes commonObjectTypesVal = 0;
            if (vm.UsersEnabledChecked)
            {
                commonObjectTypesVal |= SearchObjectTypes.UsersEnabled;
            }
            if (vm.UsersDisabledChecked)
            {
                commonObjectTypesVal |= SearchObjectTypes.UsersDisabled;
            }
            if (vm.SecurityChecked)
            {
                commonObjectTypesVal |= SearchObjectTypes.GroupsSecurity;
            }
            if (vm.DistributionChecked)
            {
                commonObjectTypesVal |= SearchObjectTypes.GroupsDistribution;
            }
            if (vm.ContactsChecked)
            {
                commonObjectTypesVal |= SearchObjectTypes.Contacts;
            }
            if (vm.ComputersChecked)
            {
                commonObjectTypesVal |= SearchObjectTypes.Computers;
            }

            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            result["baseContainerDNEnabled"] = vm.BaseContainerDNChecked.ToString(ic);
            result["baseContainerDN"] = vm.BaseContainerDN;
            result["objectTypeFilterEnabled"] = vm.ObjectTypesChecked.ToString(ic);
            result["commonObjectTypes"] = commonObjectTypesVal.ToString("G");
            // A null list is written as an empty string, which reads back as no custom types.
            result["objectTypes"] = String.Join(",", vm.ObjectTypes ?? new string[0]);
            result["ldapFilterEnabled"] = vm.LdapFilterChecked.ToString(ic);
            result["ldapFilter"] = vm.LdapFilter;
            result["autoStartSearch"] = (false == vm.DoNotAutoSearch).ToString(ic);

            return result;
        }

        /// <summary>
        /// Null, empty or non-Boolean text gives false.
        /// </summary>
        private static bool GetBool(string valueString)
        {
            bool result;
            if (Boolean.TryParse(valueString, out result))
            {
                return result;
            }
            return false;
        }
    }
}
