/*
 * Connection-pool settings deserialized from the connectionPool element: pool sizes, entry
 * lifetime, acquire timeout and retries, and a backend size limit. An element missing from the XML
 * leaves its field at zero.
 */
using System;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Directory.Configuration
{
    [XmlRoot("connectionPool", Namespace = "http://daldalio.com/adaxes/config")]
    public class LdapConnectionPoolConfig
    {
        private int minSize;
        private int maxSize;
        private int lifetimeSeconds;
        private int acquireTimeoutSeconds;
        private int acquireRetries;
        private int backendMaxSize;

        [XmlElement("minSize")]
        public int MinSize
        {
            get { return minSize; }
            set { minSize = value; }
        }

        [XmlElement("maxSize")]
        public int MaxSize
        {
            get { return maxSize; }
            set { maxSize = value; }
        }

        [XmlElement("lifetimeSeconds")]
        public int LifetimeSeconds
        {
            get { return lifetimeSeconds; }
            set { lifetimeSeconds = value; }
        }

        [XmlElement("acquireTimeoutSeconds")]
        public int AcquireTimeoutSeconds
        {
            get { return acquireTimeoutSeconds; }
            set { acquireTimeoutSeconds = value; }
        }

        [XmlElement("acquireRetries")]
        public int AcquireRetries
        {
            get { return acquireRetries; }
            set { acquireRetries = value; }
        }

        [XmlElement("backendMaxSize")]
        public int BackendMaxSize
        {
            get { return backendMaxSize; }
            set { backendMaxSize = value; }
        }

        /// <summary>
        /// Not serialized; converts lifetimeSeconds on each read, so 300 gives five minutes and 0
        /// gives TimeSpan.Zero.
        /// </summary>
        [XmlIgnore]
        internal TimeSpan Lifetime
        {
            get { return TimeSpan.FromSeconds(lifetimeSeconds); }
        }

        /// <summary>
        /// Same seconds-to-TimeSpan conversion for the acquire timeout, also excluded from
        /// serialization.
        /// </summary>
        [XmlIgnore]
        internal TimeSpan AcquireTimeout
        {
            get { return TimeSpan.FromSeconds(acquireTimeoutSeconds); }
        }
    }
}
