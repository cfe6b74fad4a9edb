/*
 * Holds the service's SMTP, managed-domain and Exchange settings in a shape that XmlSerializer can
 * write to and read from a backup document. LoadFrom copies values out of sections of a
 * System.Configuration.Configuration into nested holder objects. SaveTo does the reverse: it
 * writes only the parts that are non-null and then saves the configuration once. Each nested
 * holder mirrors one configuration section or element through paired Load and Save methods, and
 * the serializer attributes decide the XML layout. Load replaces nested holders and arrays
 * wholesale, while Save clears list-valued settings before refilling them.
 */
using System;
using System.Configuration;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Utils.Tracing;

namespace Daldalio.Adaxes.Utils.Backup
{
    /// <summary>
    /// Every element below the root uses the same namespace constant, so a reader must use that
    /// namespace for the elements to bind back to these properties.
    /// </summary>
    [XmlRoot("serviceConfig", Namespace = NamespaceUri)]
    public class ServiceConfigHolder
    {
        #region Fields

        private const string NamespaceUri = "http://backup.example/adaxes/backuprestore";

        /// <summary>
        /// Each of these stays null when its section was absent at load time or was left out of the
        /// deserialized backup; SaveTo skips a null part and leaves that section as it was.
        /// </summary>
        private SmtpSettingsHolder smtpSettings;
        private ManagedDomainSettingsHolder managedDomainSettings;
        private ExchangeSettingsHolder exchangeSettings;

        #endregion


        #region Properties

        [XmlElement("smtpSettings", Namespace = NamespaceUri)]
        public SmtpSettingsHolder SmtpSettings
        {
            get => smtpSettings;
            set => smtpSettings = value;
        }

        [XmlElement("managedDomainSettings", Namespace = NamespaceUri)]
        public ManagedDomainSettingsHolder ManagedDomainSettings
        {
            get => managedDomainSettings;
            set => managedDomainSettings = value;
        }

        [XmlElement("exchangeSettings", Namespace = NamespaceUri)]
        public ExchangeSettingsHolder ExchangeSettings
        {
            get => exchangeSettings;
            set => exchangeSettings = value;
        }

        #endregion


        #region Methods

        /// <summary>
        /// Writes each non-null part into its section and then persists everything with the single
        /// configuration.Save call at the end; an exception in any part is thrown before that call
        /// is reached.
        /// </summary>
        public void SaveTo(System.Configuration.Configuration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            if (smtpSettings != null)
            {
                // The pattern match fetches the section and, when none is found, creates a new one
                // and registers it under the same name before the fields are copied in.
                if (configuration.GetSection("daldalio.adaxes/mailSettings") is not MailSettingsSection mailSettings)
                {
                    mailSettings = new MailSettingsSection();
                    // Expects the "daldalio.adaxes" section group to exist already; Get returns
                    // null when it does not, and the Add call below would then throw.
                    var group = configuration.SectionGroups.Get("daldalio.adaxes");
                    group.Sections.Add("mailSettings", mailSettings);
                }

                // All SMTP fields are copied, credentials included; a backup taken with
                // loadCredentials false carries null Username and Password, and those nulls are
                // written here as they are.
                mailSettings.Network.DefaultCredentials = smtpSettings.DefaultCredentials;
                mailSettings.Network.UserName = smtpSettings.Username;
                mailSettings.Network.Password = smtpSettings.Password;
                mailSettings.EnableSsl = smtpSettings.EnableSsl;
                mailSettings.From = smtpSettings.From;
                mailSettings.Network.Host = smtpSettings.Host;
                mailSettings.Network.Port = smtpSettings.Port;
                mailSettings.RestoredFromBackup = smtpSettings.RestoredFromBackup;

                // The mail section goes through its own SaveSection helper before the
                // configuration-wide Save further down.
                MailSettingsSection.SaveSection(mailSettings, configuration);
            }

            if (managedDomainSettings != null)
            {
                // If the section is absent, GetSection gives null, the cast passes it through, and
                // ManagedDomainSettingsHolder.Save throws ArgumentNullException.
                var section = (ManagedDomainSettingsConfigurationSection)configuration.GetSection(
                    "daldalio.adaxes/managedDomainSettings");
                managedDomainSettings.Save(section);
            }

            if (exchangeSettings != null)
            {
                // The section is expected to exist; a null from GetSection reaches
                // ExchangeSettingsHolder.Save, whose first assignment then throws
                // NullReferenceException.
                exchangeSettings.Save((ExchangeSettingsSection)configuration.GetSection(
                    "daldalio.adaxes/exchangeSettings"));
            }

            // Persists every section change made above; when all three parts are null, it saves
            // the configuration unchanged.
            configuration.Save();
        }

        /// <summary>
        /// Fills holders only for sections that exist; a missing section leaves its field as it
        /// was, so on a fresh instance the field stays null and XmlSerializer omits that element
        /// from the backup.
        /// </summary>
        public void LoadFrom(System.Configuration.Configuration configuration, bool loadCredentials)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            // A direct cast: a section of another type throws InvalidCastException, while a
            // missing section is null and is skipped.
            var mailSettings = (MailSettingsSection)configuration.GetSection("daldalio.adaxes/mailSettings");
            if (mailSettings != null)
            {
                smtpSettings = new SmtpSettingsHolder();
                smtpSettings.EnableSsl = mailSettings.EnableSsl;
                smtpSettings.From = mailSettings.From;
                smtpSettings.Host = mailSettings.Network.Host;
                smtpSettings.Port = mailSettings.Network.Port;
                smtpSettings.DefaultCredentials = mailSettings.Network.DefaultCredentials;
                // Without loadCredentials, Username and Password stay null on the new holder, so
                // the backup carries no SMTP credentials; RestoredFromBackup is never read here
                // and stays false.
                if (loadCredentials)
                {
                    smtpSettings.Username = mailSettings.Network.UserName;
                    smtpSettings.Password = mailSettings.Network.Password;
                }
            }

            var section = (ManagedDomainSettingsConfigurationSection)configuration.GetSection(
                "daldalio.adaxes/managedDomainSettings");
            if (section != null)
            {
                managedDomainSettings = new ManagedDomainSettingsHolder();
                managedDomainSettings.Load(section);
            }

            var exchangeSection = (ExchangeSettingsSection)configuration.GetSection(
                "daldalio.adaxes/exchangeSettings");
            if (exchangeSection != null)
            {
                exchangeSettings = new ExchangeSettingsHolder();
                exchangeSettings.Load(exchangeSection);
            }
        }

        #endregion


        #region Subclasses

        /// <summary>
        /// Flat mail settings, each written as an attribute of the smtpSettings element; it has no
        /// Load or Save because ServiceConfigHolder copies its fields directly.
        /// </summary>
        public class SmtpSettingsHolder
        {
            #region Fields

            private bool enableSsl;
            private string from;
            private string host;
            private int port;
            private string username;
            private string password;
            private bool defaultCredentials;
            private bool restoredFromBackup;

            #endregion


            #region Properties

            [XmlAttribute("enableSsl")]
            public bool EnableSsl
            {
                get => enableSsl;
                set => enableSsl = value;
            }

            [XmlAttribute("from")]
            public string From
            {
                get => from;
                set => from = value;
            }

            [XmlAttribute("host")]
            public string Host
            {
                get => host;
                set => host = value;
            }

            [XmlAttribute("port")]
            public int Port
            {
                get => port;
                set => port = value;
            }

            [XmlAttribute("username")]
            public string Username
            {
                get => username;
                set => username = value;
            }

            [XmlAttribute("password")]
            public string Password
            {
                get => password;
                set => password = value;
            }

            [XmlAttribute("defaultCredentials")]
            public bool DefaultCredentials
            {
                get => defaultCredentials;
                set => defaultCredentials = value;
            }

            /// <summary>
            /// SaveTo copies this into the mail section, but LoadFrom never sets it, so it is false
            /// unless a deserialized backup or a caller sets it.
            /// </summary>
            [XmlAttribute("restoredFromBackup")]
            public bool RestoredFromBackup
            {
                get => restoredFromBackup;
                set => restoredFromBackup = value;
            }

            #endregion
        }

        /// <summary>
        /// Mirrors the managed-domain section: the allowed domain controllers as key/value pairs,
        /// plus the nested Azure AD trace settings.
        /// </summary>
        public class ManagedDomainSettingsHolder
        {
            #region Fields

            private KeyValuePairHolder[] allowedDomainControllers;
            private AzureADSettingsHolder azureAD;

            #endregion


            #region Properties

            /// <summary>
            /// XmlArray wraps the pairs in one allowedDomainControllers container with a child
            /// element per pair, unlike the XmlElement string arrays below, which repeat the
            /// element once per item without a wrapper.
            /// </summary>
            [XmlArray("allowedDomainControllers", Namespace = NamespaceUri)]
            public KeyValuePairHolder[] AllowedDomainControllers
            {
                get => allowedDomainControllers;
                set => allowedDomainControllers = value;
            }

            [XmlElement("azureAD", Namespace = NamespaceUri)]
            public AzureADSettingsHolder AzureAD
            {
                get => azureAD;
                set => azureAD = value;
            }

            #endregion


            #region Methods

            /// <summary>
            /// Rebuilds both fields from the section and discards earlier values; a section with no
            /// controllers yields an empty array, not null.
            /// </summary>
            public void Load(ManagedDomainSettingsConfigurationSection configurationSection)
            {
                if (configurationSection == null)
                {
                    throw new ArgumentNullException(nameof(configurationSection));
                }

                // The array is sized from Count and filled in enumeration order through a manual
                // index; for example, a collection of two entries fills slots 0 and 1.
                allowedDomainControllers = new KeyValuePairHolder[configurationSection.AllowedDomainControllers.Count];
                var i = 0;
                foreach (KeyValueConfigurationElement el in configurationSection.AllowedDomainControllers)
                {
                    var holder = new KeyValuePairHolder();
                    holder.Key = el.Key;
                    holder.Value = el.Value;
                    allowedDomainControllers[i] = holder;
                    i++;
                }

                // The Azure AD holder is always recreated; its Load throws ArgumentNullException
                // if the section's AzureAD element is null.
                azureAD = new AzureADSettingsHolder();
                azureAD.Load(configurationSection.AzureAD);
            }

            public void Save(ManagedDomainSettingsConfigurationSection configurationSection)
            {
                if (configurationSection == null)
                {
                    throw new ArgumentNullException(nameof(configurationSection));
                }

                // Clearing first makes the saved list match the held pairs exactly; a null array
                // leaves the section with no allowed controllers rather than its previous ones.
                configurationSection.AllowedDomainControllers.Clear();
                if (allowedDomainControllers != null)
                {
                    foreach (var pair in allowedDomainControllers)
                    {
                        var el = new KeyValueConfigurationElement(pair.Key, pair.Value);
                        configurationSection.AllowedDomainControllers.Add(el);
                    }
                }

                // A null Azure AD holder leaves the section's Azure AD element untouched.
                azureAD?.Save(configurationSection.AzureAD);
            }

            #endregion
        }

        /// <summary>
        /// One allowed-domain-controller entry, stored as key and value attributes.
        /// </summary>
        public class KeyValuePairHolder
        {
            #region Fields

            private string key;
            private string value;

            #endregion


            #region Properties

            [XmlAttribute("key")]
            public string Key
            {
                get => key;
                set => key = value;
            }

            [XmlAttribute("value")]
            public string Value
            {
                get => value;
                // The setter's parameter named value hides the field, so the field has to be
                // reached as this.value; in the getter, value refers to the field.
                set => this.value = value;
            }

            #endregion
        }

        /// <summary>
        /// Wraps only the trace settings of the Azure AD configuration element.
        /// </summary>
        public class AzureADSettingsHolder
        {
            #region Fields

            private TraceSettingsHolder trace;

            #endregion


            #region Properties

            [XmlElement("trace", Namespace = NamespaceUri)]
            public TraceSettingsHolder Trace
            {
                get => trace;
                set => trace = value;
            }

            #endregion


            #region Methods

            /// <summary>
            /// Always replaces the trace holder with one loaded from the element's Trace setting.
            /// </summary>
            public void Load(AzureADSettingsConfigurationElement configurationElement)
            {
                if (configurationElement == null)
                {
                    throw new ArgumentNullException(nameof(configurationElement));
                }

                trace = new TraceSettingsHolder();
                trace.Load(configurationElement.Trace);
            }

            public void Save(AzureADSettingsConfigurationElement configurationElement)
            {
                // With no trace holder, the element keeps its current trace values.
                trace?.Save(configurationElement.Trace);
            }

            #endregion
        }

        /// <summary>
        /// Mirrors the Exchange section: a check interval, the nested PowerShell settings and a
        /// list of ignored forest names.
        /// </summary>
        public class ExchangeSettingsHolder
        {
            #region Fields

            /// <summary>
            /// Stored as a TimeSpan; the XML sees it only as a tick count, through the long
            /// property below.
            /// </summary>
            private TimeSpan checkLdapNotAccessibleOrganizationModificationsInterval;

            private ExchangePowerShellSettingsHolder powerShellSettings;

            private string[] ignoredForestNames;

            #endregion


            #region Properties

            /// <summary>
            /// Converts to and from ticks so the interval fits in an attribute; five minutes, for
            /// example, is 5 × 60 × 10,000,000 = 3,000,000,000 ticks.
            /// </summary>
            [XmlAttribute("checkLdapNotAccessibleOrganizationModificationsInterval")]
            public long CheckLdapNotAccessibleOrganizationModificationsInterval
            {
                get { return this.checkLdapNotAccessibleOrganizationModificationsInterval.Ticks; }
                set { this.checkLdapNotAccessibleOrganizationModificationsInterval = TimeSpan.FromTicks(value); }
            }

            [XmlElement("powerShellSettings", Namespace = NamespaceUri)]
            public ExchangePowerShellSettingsHolder PowerShellSettings
            {
                get { return powerShellSettings; }
                set { powerShellSettings = value; }
            }

            /// <summary>
            /// XmlElement on an array writes one ignoredForestNames element per name without a
            /// wrapper, and reading gathers them back into the array.
            /// </summary>
            [XmlElement("ignoredForestNames", Namespace = NamespaceUri)]
            public string[] IgnoredForestNames
            {
                get { return this.ignoredForestNames; }
                set { ignoredForestNames = value; }
            }

            /// <summary>
            /// Typed view over the same field; XmlIgnore keeps it out of the XML, so the interval
            /// is written only once, as ticks.
            /// </summary>
            [XmlIgnore]
            public TimeSpan CheckLdapNotAccessibleOrganizationModificationsIntervalInternal
            {
                get { return this.checkLdapNotAccessibleOrganizationModificationsInterval; }
                set { this.checkLdapNotAccessibleOrganizationModificationsInterval = value; }
            }

            #endregion


            #region Methods

            /// <summary>
            /// Always writes the interval, writes the PowerShell settings only when a holder is
            /// present, and replaces the forest name list.
            /// </summary>
            internal void Save(ExchangeSettingsSection section)
            {
                section.CheckLdapNotAccessibleOrganizationModificationsInterval =
                    checkLdapNotAccessibleOrganizationModificationsInterval;

                if (powerShellSettings != null)
                {
                    powerShellSettings.Save(section.PowerShellSettings);
                }

                // Cleared first so the saved list matches the held names; a null array results in
                // an empty list.
                section.IgnoredForestNames.Clear();
                if (ignoredForestNames != null)
                {
                    section.IgnoredForestNames.AddRange(ignoredForestNames);
                }
            }

            /// <summary>
            /// Overwrites all three fields from the section; a section with no forest names yields
            /// an empty array, which serializes as no elements.
            /// </summary>
            internal void Load(ExchangeSettingsSection section)
            {
                this.checkLdapNotAccessibleOrganizationModificationsInterval =
                    section.CheckLdapNotAccessibleOrganizationModificationsInterval;

                this.powerShellSettings = new ExchangePowerShellSettingsHolder();
                powerShellSettings.Load(section.PowerShellSettings);

                this.ignoredForestNames = new string[section.IgnoredForestNames.Count];
                section.IgnoredForestNames.CopyTo(ignoredForestNames, 0);
            }

            #endregion
        }

        /// <summary>
        /// Mirrors the Exchange PowerShell element: runspace limit, default and per-server remoting
        /// settings, trace settings, allowed remote servers and the Exchange Online runspace limit.
        /// </summary>
        public class ExchangePowerShellSettingsHolder
        {
            #region Fields

            private int maxCommandExecutionTimeSec;
            private int maxRunspaceNumber;

            private ExchangePowerShellRemotingSettingsHolder defaultRemotingSettings;
            private ExchangePowerShellServerSettingsHolder[] serversRemotingSettings;

            private TraceSettingsHolder trace;

            private string[] allowedRemoteServers;

            private ExchangeOnlinePowerShellSettingsHolder online;

            #endregion


            #region Properties

            [Obsolete("The parameter is not used.")]
            [XmlAttribute("maxCommandExecutionTimeSec")]
            public int MaxCommandExecutionTimeSec
            {
                get => this.maxCommandExecutionTimeSec;
                set => this.maxCommandExecutionTimeSec = value;
            }

            [XmlAttribute("maxRunspaceNumber")]
            public int MaxRunspaceNumber
            {
                get => this.maxRunspaceNumber;
                set => this.maxRunspaceNumber = value;
            }

            [XmlElement("defaultRemotingSettings", Namespace = NamespaceUri)]
            public ExchangePowerShellRemotingSettingsHolder DefaultRemotingSettings
            {
                get => this.defaultRemotingSettings;
                set => this.defaultRemotingSettings = value;
            }

            /// <summary>
            /// As an XmlElement array, each server's settings become a repeated
            /// serversRemotingSettings element.
            /// </summary>
            [XmlElement("serversRemotingSettings", Namespace = NamespaceUri)]
            public ExchangePowerShellServerSettingsHolder[] ServersRemotingSettings
            {
                get => this.serversRemotingSettings;
                set => this.serversRemotingSettings = value;
            }

            [XmlElement("trace", Namespace = NamespaceUri)]
            public TraceSettingsHolder Trace
            {
                get => this.trace;
                set => this.trace = value;
            }

            [XmlElement("allowedRemoteServers", Namespace = NamespaceUri)]
            public string[] AllowedRemoteServers
            {
                get => this.allowedRemoteServers;
                set => this.allowedRemoteServers = value;
            }
            
            [XmlElement("online", Namespace = NamespaceUri)]
            public ExchangeOnlinePowerShellSettingsHolder Online
            {
                get => this.online;
                set => this.online = value;
            }

            #endregion


            #region Methods

            /// <summary>
            /// Rebuilds every nested holder from the element, so values held before are discarded.
            /// </summary>
            internal void Load(ExchangePowerShellSettingsElement configElement)
            {
                this.maxRunspaceNumber = configElement.MaxRunspaceNumber;

                this.defaultRemotingSettings = new ExchangePowerShellRemotingSettingsHolder();
                this.defaultRemotingSettings.Load(configElement.DefaultRemotingSettings);

                // Each per-server element is loaded into its own holder at the next index, keeping
                // the collection's enumeration order.
                this.serversRemotingSettings =
                    new ExchangePowerShellServerSettingsHolder[configElement.ServersRemotingSettings.Count];
                int i = 0;
                foreach (ExchangePowerShellServerSettingsElement serverSettings in configElement.ServersRemotingSettings)
                {
                    var settings = new ExchangePowerShellServerSettingsHolder();
                    settings.Load(serverSettings);
                    this.serversRemotingSettings[i] = settings;
                    i++;
                }

                this.trace = new TraceSettingsHolder();
                trace.Load(configElement.Trace);

                // Unlike the other arrays, this one is created only when entries exist; an empty
                // collection leaves the field null on a new holder, or at its earlier value on a
                // reused one.
                if (configElement.AllowedRemoteServers.Count > 0)
                {
                    this.allowedRemoteServers = new string[configElement.AllowedRemoteServers.Count];
                    configElement.AllowedRemoteServers.CopyTo(allowedRemoteServers, 0);
                }

                this.online = new ExchangeOnlinePowerShellSettingsHolder();
                this.online.Load(configElement.Online);
            }

            /// <summary>
            /// Scalars are always written; a null nested holder leaves its config element
            /// untouched, while both lists are cleared and refilled.
            /// </summary>
            internal void Save(ExchangePowerShellSettingsElement configElement)
            {
                configElement.MaxRunspaceNumber = this.maxRunspaceNumber;

                if (this.defaultRemotingSettings != null)
                {
                    this.defaultRemotingSettings.Save(configElement.DefaultRemotingSettings);
                }

                // Each held server entry is saved into a fresh element and appended, so the saved
                // list holds exactly the held entries in array order; a null array leaves it
                // empty.
                configElement.ServersRemotingSettings.Clear();
                if (this.serversRemotingSettings != null)
                {
                    foreach (var settings in this.serversRemotingSettings)
                    {
                        var serverConfig = new ExchangePowerShellServerSettingsElement();
                        settings.Save(serverConfig);
                        configElement.ServersRemotingSettings.Add(serverConfig);
                    }
                }

                if (this.trace != null)
                {
                    this.trace.Save(configElement.Trace);
                }

                // Cleared even when nothing is held, so null and an empty array both end with no
                // allowed remote servers.
                configElement.AllowedRemoteServers.Clear();
                if (this.allowedRemoteServers != null && this.allowedRemoteServers.Length > 0)
                {
                    configElement.AllowedRemoteServers.AddRange(this.allowedRemoteServers);
                }

                if (this.online != null)
                {
                    this.online.Save(configElement.Online);
                }
            }

            #endregion
        }

        /// <summary>
        /// One server name together with the remoting settings for that server.
        /// </summary>
        public class ExchangePowerShellServerSettingsHolder
        {
            #region Fields

            private string serverName;

            private ExchangePowerShellRemotingSettingsHolder remotingSettings;

            #endregion


            #region Properties

            [XmlAttribute("serverName")]
            public string ServerName
            {
                get => this.serverName;
                set => this.serverName = value;
            }

            [XmlElement("remotingSettings", Namespace = NamespaceUri)]
            public ExchangePowerShellRemotingSettingsHolder RemotingSettings
            {
                get => this.remotingSettings;
                set => this.remotingSettings = value;
            }

            #endregion


            #region Methods

            internal void Load(ExchangePowerShellServerSettingsElement configElement)
            {
                this.serverName = configElement.ServerName;

                this.remotingSettings = new ExchangePowerShellRemotingSettingsHolder();
                remotingSettings.Load(configElement.RemotingSettings);
            }

            internal void Save(ExchangePowerShellServerSettingsElement configElement)
            {
                // The name is copied even when null; without a remoting holder, the element's
                // existing remoting values are kept.
                configElement.ServerName = this.serverName;

                if (this.remotingSettings != null)
                {
                    remotingSettings.Save(configElement.RemotingSettings);
                }
            }

            #endregion
        }

        /// <summary>
        /// Connection URI template, authentication mechanism and three certificate-check skip flags
        /// for remote PowerShell; Load and Save copy all five one-to-one.
        /// </summary>
        public class ExchangePowerShellRemotingSettingsHolder
        {
            #region Fields

            private string connectionUriTemplate;
            /// <summary>
            /// XmlSerializer writes this enum into the attribute as its member name.
            /// </summary>
            private RemotePowerShellAuthMechanism authenticationType;
            private bool skipCACheck;
            private bool skipCNCheck;
            private bool skipRevocationCheck;

            #endregion


            #region Properties

            [XmlAttribute("connectionUriTemplate")]
            public string ConnectionUriTemplate
            {
                get { return connectionUriTemplate; }
                set { connectionUriTemplate = value; }
            }

            [XmlAttribute("authenticationType")]
            public RemotePowerShellAuthMechanism AuthenticationType
            {
                get => authenticationType;
                set => authenticationType = value;
            }

            [XmlAttribute("skipCACheck")]
            public bool SkipCACheck
            {
                get => skipCACheck;
                set => skipCACheck = value;
            }

            [XmlAttribute("skipCNCheck")]
            public bool SkipCNCheck
            {
                get => skipCNCheck;
                set => skipCNCheck = value;
            }

            [XmlAttribute("skipRevocationCheck")]
            public bool SkipRevocationCheck
            {
                get => skipRevocationCheck;
                set => skipRevocationCheck = value;
            }

            #endregion


            #region Methods

            internal void Load(ExchangePowerShellRemotingSettingsElement configElement)
            {
                this.connectionUriTemplate = configElement.ConnectionUriTemplate;
                this.authenticationType = configElement.AuthenticationType;
                this.skipCACheck = configElement.SkipCACheck;
                this.skipCNCheck = configElement.SkipCNCheck;
                this.skipRevocationCheck = configElement.SkipRevocationCheck;
            }

            internal void Save(ExchangePowerShellRemotingSettingsElement configElement)
            {
                configElement.ConnectionUriTemplate = this.connectionUriTemplate;
                configElement.AuthenticationType = this.authenticationType;
                configElement.SkipCACheck = this.skipCACheck;
                configElement.SkipCNCheck = this.skipCNCheck;
                configElement.SkipRevocationCheck = this.skipRevocationCheck;
            }

            #endregion
        }

        /// <summary>
        /// Enabled flag and output file path of a trace setting, shared by the Azure AD and
        /// Exchange PowerShell holders.
        /// </summary>
        public class TraceSettingsHolder
        {
            #region Fields

            private bool enabled;
            private string outputFilePath;

            #endregion


            #region Properties

            [XmlAttribute("enabled")]
            public bool Enabled
            {
                get => this.enabled;
                set => this.enabled = value;
            }

            [XmlAttribute("outputFilePath")]
            public string OutputFilePath
            {
                get => this.outputFilePath;
                set => this.outputFilePath = value;
            }

            #endregion


            #region Methods

            internal void Load(TraceConfigurationElement configElement)
            {
                this.enabled = configElement.Enabled;
                this.outputFilePath = configElement.OutputFilePath;
            }

            internal void Save(TraceConfigurationElement configElement)
            {
                configElement.Enabled = this.enabled;
                configElement.OutputFilePath = this.outputFilePath;
            }

            #endregion
        }

        /// <summary>
        /// Holds only the Exchange Online runspace limit, which Load and Save copy one-to-one.
        /// </summary>
        public class ExchangeOnlinePowerShellSettingsHolder
        {
            #region Fields

            private int maxRunspaceNumber;

            #endregion


            #region Properties

            [XmlAttribute("maxRunspaceNumber")]
            public int MaxRunspaceNumber
            {
                get => this.maxRunspaceNumber;
                set => this.maxRunspaceNumber = value;
            }

            #endregion


            #region Methods

            internal void Load(ExchangeOnlinePowerShellSettingsElement configElement)
            {
                this.maxRunspaceNumber = configElement.MaxRunspaceNumber;
            }

            internal void Save(ExchangeOnlinePowerShellSettingsElement configElement)
            {
                configElement.MaxRunspaceNumber = this.maxRunspaceNumber;
            }

            #endregion
        }

        #endregion
    }
}
