/*
 * Reads the daldalio.adaxes/web.ui section of the running application's configuration, mainly its
 * configuration set ID, and holds small static helpers used during migration. When the ID is
 * absent or can't be read, both the property getter and SafeGetConfigurationSetId fall back to the
 * string form of Guid.Empty.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Management.WebUI.Base;

namespace Daldalio.Adaxes.Web.Migration.Utils
{
    internal class AppConfigSection : ConfigurationSection
    {
        private const string SectionName = "daldalio.adaxes/web.ui";

        [ConfigurationProperty("adaxesConfigurationSetId")]
        public string ConfigurationSetId
        {
            get
            {
                // An unset or empty attribute yields the Guid.Empty string, so callers never get
                // null here.
                var value = (string)this["adaxesConfigurationSetId"];
                if (string.IsNullOrEmpty(value))
                    return Guid.Empty.ToString(string.Empty, CultureInfo.InvariantCulture);
                
                return value;
            }
            set { this["adaxesConfigurationSetId"] = value; }
        }

        /// <summary>
        /// GetSection returns null when the section isn't declared, which SafeGetConfigurationSetId
        /// checks for.
        /// </summary>
        public static AppConfigSection ReadOnlyInstance { get { return (AppConfigSection)ConfigurationManager.GetSection(SectionName); } }

        /// <summary>
        /// Catches every exception, such as one from a malformed configuration file, and returns
        /// the empty GUID string instead.
        /// </summary>
        internal static string SafeGetConfigurationSetId()
        {
            string defaultValue = Guid.Empty.ToString(string.Empty, CultureInfo.InvariantCulture);
            try
            {
                AppConfigSection appConfSection = AppConfigSection.ReadOnlyInstance;
                if (appConfSection == null)
                    return defaultValue;

                string result = appConfSection.ConfigurationSetId;
                return string.IsNullOrEmpty(result) ? defaultValue : result;
            }
            catch
            {
                return defaultValue;
            }
        }

        internal static bool IsSelfServiceConfig(string configurationName)
        {
            if (string.IsNullOrEmpty(configurationName))
                return false;

            // Matches the substring in any letter case, so "MySelfserviceUI" counts, while null or
            // empty names don't.
            return (configurationName.IndexOf("SelfService", StringComparison.OrdinalIgnoreCase) >= 0);
        }

        internal static bool IsEmptyHtml(string html)
        {
            // Null, empty and a lone "&nbsp;" in any case count as empty, but whitespace or
            // "&nbsp; " does not.
            return (string.IsNullOrEmpty(html) || StringComparer.OrdinalIgnoreCase.Equals(html, "&nbsp;"));
        }

        /// <summary>
        /// A null list gives null; otherwise the result is a new array of copied items in the same
        /// order.
        /// </summary>
        internal static IAdmWebUIKeyStringItem[] ConvertPredefinedFieldValues(List<IAdmWebUIKeyStringItem> predefinedValues)
        {
            if (predefinedValues == null)
                return null;

            var result = new List<IAdmWebUIKeyStringItem>(predefinedValues.Count);
            foreach (var item in predefinedValues)
            {
                string key = item.Key;
                string value = item.Value;
                DateTime date;

                // Only values whose key starts with "adm-CustomAttributeDate" in any case and that
                // parse as a date under the current culture are rewritten; other values are copied
                // as they are.
                if (!string.IsNullOrEmpty(key)
                    && !string.IsNullOrEmpty(value)
                    && (key.IndexOf("adm-CustomAttributeDate", StringComparison.OrdinalIgnoreCase) == 0)
                    && DateTime.TryParse(value, out date)
                )
                {
                    // A value with no time zone parses with Unspecified kind, and ToUniversalTime
                    // treats it as local time before formatting.
                    value = date.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss");
                }

                var newValue = new AdmWebUIKeyStringItem
                {
                    Key = key,
                    Value = value,
                };

                result.Add(newValue);
            }
            return result.ToArray();
        }
    }
}
