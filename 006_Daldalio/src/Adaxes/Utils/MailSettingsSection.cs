/*
 * Maps the mail settings section of an application configuration file. The enableSsl, from,
 * network and restoredFromBackup values are declared as ConfigurationProperty objects in the
 * constructor and are read or written through the base indexer. SaveSection writes a section back
 * to disk and reloads it, so later ConfigurationManager reads see the new values. When the section
 * is first found unprotected, it is saved plain and then saved again protected with the named
 * provider. Delete removes the section from its group while holding a static lock that SaveSection
 * also takes while it reads the cached protection state.
 */
using System;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;

namespace Daldalio.Adaxes.Utils
{
    /// <summary>
    /// Represents mail settings section in configuration file.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "It's ok for config section class.")]
    public class MailSettingsSection: ConfigurationSection
    {
        /// <summary>
        /// Name of section group.
        /// </summary>
        public const string SectionGroupName = "daldalio.adaxes";

        /// <summary>
        /// Name of mail settings section.
        /// </summary>
        public const string SectionName = "mailSettings";

        /// <summary>
        /// Path to mail settings section.
        /// </summary>
        public const string SectionPath = SectionGroupName + "/" + SectionName;

        /// <summary>
        /// Name of the protection provider.
        /// </summary>
        public const string ProtectionProviderName = "CurrentUserDataProtectionProvider";

        /// <summary>
        /// Guards the one-time protection lookup in SaveSection and the whole of Delete.
        /// </summary>
        static readonly object saveSectionSyncRoot = new object();

        readonly ConfigurationProperty enableSsl;

        readonly ConfigurationProperty from;

        readonly ConfigurationProperty network;

        readonly ConfigurationProperty restoredFromBackup;

        /// <summary>
        /// Cached protection state, filled on the first SaveSection call in the process and reused
        /// afterwards; null means it has not been looked up yet.
        /// </summary>
        private static bool? isSectionProtected;

        /// <summary>
        /// Creates an instance of MailSettingsSection.
        /// </summary>
        public MailSettingsSection()
        {
            // Defaults: enableSsl false, from the same noreply sender MailSettings uses, network
            // with a null default, and restoredFromBackup false.
            enableSsl = new ConfigurationProperty("enableSsl",
                                                  typeof(bool),
                                                  false,
                                                  ConfigurationPropertyOptions.None);
            from = new ConfigurationProperty("from",
                                             typeof(string),
                                             "noreply@localhost",
                                             ConfigurationPropertyOptions.None);
            network = new ConfigurationProperty("network",
                                                typeof(SmtpNetworkElement),
                                                null,
                                                ConfigurationPropertyOptions.None);
            restoredFromBackup = new ConfigurationProperty("restoredFromBackup",
                                                           typeof(bool), 
                                                           false,
                                                           ConfigurationPropertyOptions.None);
        }

        /// <summary>
        /// Indicates weather direct SSL should be used for mail messages.
        /// </summary>
        [ConfigurationProperty("enableSsl")]
        public bool EnableSsl
        {
            get
            {
                return (bool)this[enableSsl];
            }
            set
            {
                this[enableSsl] = value;
            }
        }

        /// <summary>
        /// Default sender email address.
        /// </summary>
        [ConfigurationProperty("from")]
        public string From
        {
            get
            {
                return (string)this[from];
            }
            set
            {
                this[from] = value;
            }
        }

        /// <summary>
        /// Smtp network settings.
        /// </summary>
        [ConfigurationProperty("network")]
        public SmtpNetworkElement Network
        {
            get
            {
                // Read-only property: callers change host, port and credentials on the returned
                // SmtpNetworkElement itself.
                return (SmtpNetworkElement)this[network];
            }
        }

        /// <summary>
        /// Indicates whether mail settings section restored from backup or not.
        /// </summary>
        [ConfigurationProperty("restoredFromBackup")]
        public bool RestoredFromBackup {
            get
            {
                return (bool)this[restoredFromBackup];
            }
            set
            {
                this[restoredFromBackup] = value;
            }
        }

        internal static void SaveSection(MailSettingsSection section, System.Configuration.Configuration config)
        {
            // Saving only modified settings does not work,
            // so we need to workaround it by unprotecting and saving section twice
            bool isProtected;
            // The protection state is taken from the first section passed in, after loading it
            // through ConfigurationManager, and reused for every later call.
            lock (saveSectionSyncRoot) {
                if (isSectionProtected == null) {
                    ConfigurationManager.GetSection(SectionPath);
                    isSectionProtected = section.SectionInformation.IsProtected;
                    isProtected = section.SectionInformation.IsProtected;
                }
                else {
                    isProtected = isSectionProtected.Value;
                }
            }

            if (!isProtected)
            {
                // Unprotected path: write the section in plain form and reload it, then protect it
                // with the named provider and write again, so the file ends up holding the
                // protected form.
                section.SectionInformation.UnprotectSection();
                // ForceSave makes Save write the section even when it reports no changes.
                section.SectionInformation.ForceSave = true;
                config.Save();
                // RefreshSection drops the cached copy and GetSection reloads it from disk, so
                // ConfigurationManager callers see the values just saved.
                ConfigurationManager.RefreshSection(SectionPath);
                ConfigurationManager.GetSection(SectionPath);
                section.SectionInformation.ProtectSection(ProtectionProviderName);
                section.SectionInformation.ForceSave = true;
                config.Save();
            }
            else
			{
                // Already protected: one forced save writes the section in its existing protected
                // form, and then the section is reloaded from disk.
                section.SectionInformation.ForceSave = true;
                config.Save();
                ConfigurationManager.RefreshSection(SectionPath);
                ConfigurationManager.GetSection(SectionPath);
            }
        }
        
        
        internal void Delete()
        {
            lock (saveSectionSyncRoot)
            {
                // Removes this section from the group by its own name and writes the whole
                // configuration in Full mode.
                CurrentConfiguration.SectionGroups.Get(SectionGroupName).Sections.Remove(SectionInformation.Name);
                SectionInformation.ForceSave = true;
                CurrentConfiguration.Save(ConfigurationSaveMode.Full);
            }
        }

        protected override bool OnDeserializeUnrecognizedAttribute(string name, string value)
        {
            // Returning true makes the configuration system skip these namespace attributes, which
            // XmlSerializer output can carry. Any other unknown attribute still returns false, so
            // deserialization fails on it.
            return
                StringComparer.Ordinal.Equals(name, "xmlns") || // for new XmlSerializer
                StringComparer.Ordinal.Equals(name, "xmlns:xsi") || // for new XmlSerializer
                StringComparer.Ordinal.Equals(name, "xsi:schemaLocation") || // for old XmlSerializer
                StringComparer.Ordinal.Equals(name, "xsi:type"); // for old XmlSerializer
        }
    }
}
