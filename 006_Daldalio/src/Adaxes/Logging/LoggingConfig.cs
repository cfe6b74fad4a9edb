/*
 * Logging section of the application configuration, filled by XML deserialization and read through
 * LoggingConfig.Current. Current loads the section lazily, keeps it for the process, and throws
 * when the section is absent. Setting the service log RDN also derives two directory paths for the
 * service log object: one under the local partition's root container and one under the replicated
 * partition's configuration container. DBAccessProviderInfo carries the type name from which the
 * local database access provider is created.
 */
using System;
using System.Xml.Serialization;

using Adsi = Daldalio.Adaxes.Adsi;
using Backend = Daldalio.Adaxes.Backend;

namespace Daldalio.Adaxes.Logging
{

    [XmlType(TypeName = "LoggingSection", Namespace = "http://daldalio.com/adaxes/config")]
    [XmlRoot("logging", Namespace = "http://daldalio.com/adaxes/config")]
    public sealed class LoggingConfig
    {
        /// <summary>
        /// Key passed to ConfigurationManager.GetSection; it is also named in the errors about a
        /// missing section.
        /// </summary>
        public const string SectionName = "daldalio.adaxes/logging";
        private static readonly object currentSyncRoot = new object();

        /// <summary>
        /// Assigned only in Current and never cleared, so a configuration change takes effect only
        /// in a new process.
        /// </summary>
        private static LoggingConfig currentConfig;

        private DBAccessProviderInfo providerInfo;
        private String[] excludedOperationTypes;
        private String serviceLogRdn;
        private Adsi.AdsPath serviceLogPath;
        private Adsi.AdsPath serviceLogLegacyPath;
        private bool enableLoggingDefaultValue;
        private int logHoldTimeDefaultValueDays;
        private int cleanDBIntervalMsec;
        private int updateLogSettingIntervalMsec;
        private int flushToDBIntervalMsec;

        [XmlElement("dbAccessProvider")]
        public DBAccessProviderInfo ProviderInfo
        {
            get
            {
                return providerInfo;
            }
            set
            {
                providerInfo = value;
            }
        }
        
        [XmlElement("serviceLogRdn")]
        public String ServiceLogRdn
        {
            get
            {
                return serviceLogRdn;
            }
            set
            {
                // Both paths are derived in this setter, so they stay null until an RDN is set,
                // and deserializing it needs the backend information to be available.
                serviceLogRdn = value;
                serviceLogLegacyPath = Backend.BackendInfo.Current.LocalPartition.RootContainerPath.CreateChildPath(serviceLogRdn);
                serviceLogPath = Backend.BackendInfo.Current.ReplicatedPartition.ConfigurationContainerPath.CreateChildPath(serviceLogRdn);
            }
        }

        /// <summary>
        /// Read-only, so the XML serializer neither reads nor writes it; its value comes only from
        /// ServiceLogRdn.
        /// </summary>
        public Adsi.AdsPath ServiceLogLegacyPath
        {
           get
            {
                return serviceLogLegacyPath;
            }
        }


        /// <summary>
        /// The path the logging code binds to when it reads the service log's database settings.
        /// </summary>
        public Adsi.AdsPath ServiceLogPath
        {
            get
            {
                return serviceLogPath;
            }
        }

        [XmlElement("enableLoggingDefaultValue")]
        public bool EnableLoggingDefaultValue
        {
            get
            {
                return enableLoggingDefaultValue;
            }
            set
            {
                enableLoggingDefaultValue = value;
            }
        }

        [XmlElement("logHoldTimeDefaultValueDays")]
        public int LogHoldTimeDefaultValueDays
        {
            get
            {
                return logHoldTimeDefaultValueDays;
            }
            set
            {
                logHoldTimeDefaultValueDays = value;
            }
        }

        [XmlElement("cleanDBIntervalMsec")]
        public int CleanDBIntervalMsec
        {
            get
            {
                return cleanDBIntervalMsec;
            }
            set
            {
                cleanDBIntervalMsec = value;
            }
        }

        [XmlElement("updateLogSettingIntervalMsec")]
        public int UpdateLogSettingIntervalMsec
        {
            get
            {
                return updateLogSettingIntervalMsec;
            }
            set
            {
                updateLogSettingIntervalMsec = value;
            }
        }

        /// <summary>
        /// Milliseconds between copy passes to the external database.
        /// </summary>
        [XmlElement("flushToDBIntervalMsec")]
        public int FlushToDBIntervalMsec
        {
            get
            {
                return flushToDBIntervalMsec;
            }
            set
            {
                flushToDBIntervalMsec = value;
            }
        }

        /// <summary>
        /// Serialized as an excludedOperationTypes element holding operationType child elements.
        /// </summary>
        [XmlArray("excludedOperationTypes")]
        [XmlArrayItem("operationType", Type = typeof(String))]
        public String[] ExcludedOperationTypes
        {
            get
            {
                return excludedOperationTypes;
            }
            set
            {
                excludedOperationTypes = value;
            }
        }

        /// <summary>
        /// If GetSection returns null, the field stays null and the exception is thrown, so the
        /// next call tries to load the section again.
        /// </summary>
        [XmlIgnore()]
        public static LoggingConfig Current
        {
            get
            {
                if (currentConfig == null)
                {
                    lock (currentSyncRoot)
                    {
                        if (currentConfig == null)
                        {
                            currentConfig = System.Configuration.ConfigurationManager.GetSection(SectionName) as LoggingConfig;
                            if (currentConfig == null)
                            // Throw exception
                            {
                                throw new Configuration.ConfigurationSectionMissingException(SectionName);
                            }
                        }
                    }
                }
                return currentConfig;
            }
        }
    }

    /// <summary>
    /// Its TypeName is resolved by Type.GetType, with throwOnError set, to create the local
    /// database access provider.
    /// </summary>
    public sealed class DBAccessProviderInfo
    {
        private string typeName;

        [XmlElement("typeName")]
        public string TypeName
        {
            get
            {
                return typeName;
            }
            set
            {
                typeName = value;
            }
        }
    }
}
