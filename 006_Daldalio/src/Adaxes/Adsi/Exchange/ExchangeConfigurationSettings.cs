/*
 * Holds Exchange settings copied from an ExchangeSettingsSection: the interval for checking
 * organization changes when LDAP is not reachable, the PowerShell settings, and a set of forest
 * names to ignore. Instance builds one shared copy from ExchangeSettingsSection.Instance on first
 * access.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    internal class ExchangeConfigurationSettings
    {
        /// <summary>
        /// Lazy in its default mode runs the factory only once, even when several threads reach
        /// Instance first at the same time, so the section is read a single time.
        /// </summary>
        private static readonly Lazy<ExchangeConfigurationSettings> instance =
            new Lazy<ExchangeConfigurationSettings>(() => new ExchangeConfigurationSettings(ExchangeSettingsSection.Instance));

        private readonly ExchangePowerShellConfigurationSettings powerShellSettings;
        private readonly TimeSpan checkLdapNotAccessibleOrganizationModificationsInterval;
        private readonly HashSet<string> ignoredForestNames;

        public ExchangeConfigurationSettings(ExchangeSettingsSection configSection)
        {
            if (configSection == null)
            {
                throw new ArgumentNullException("configSection");
            }

            this.checkLdapNotAccessibleOrganizationModificationsInterval = configSection.CheckLdapNotAccessibleOrganizationModificationsInterval;
            this.powerShellSettings = new ExchangePowerShellConfigurationSettings(configSection.PowerShellSettings);
            // Ordinal case-insensitive comparison: "Forest.Local" and "FOREST.LOCAL" count as one
            // entry and both match in IsForestInIgnoreList; duplicate names collapse into one.
            this.ignoredForestNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (string forestName in configSection.IgnoredForestNames)
            {
                ignoredForestNames.Add(forestName);
            }
        }

        public static ExchangeConfigurationSettings Instance
        {
            get
            {
                return instance.Value;
            }
        }

        public TimeSpan CheckLdapNotAccessibleOrganizationModificationsInterval
        {
            get
            {
                return checkLdapNotAccessibleOrganizationModificationsInterval;
            }
        }

        public ExchangePowerShellConfigurationSettings PowerShellSettings
        {
            get
            {
                return powerShellSettings;
            }
        }

        public bool IsForestInIgnoreList(string forestName)
        {
            return ignoredForestNames.Contains(forestName);
        }
    }
}
