/*
 * Loads the LDAP configuration section once per process and exposes its traffic-encryption flag
 * and connection-pool settings.
 */
using System.Configuration;
using System.Xml.Serialization;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Configuration
{
    /// <summary>
    /// Bound to the "daldalio.adaxes/ldap" configuration section through XML serialization.
    /// </summary>
    [XmlRoot("ldap", Namespace = "http://daldalio.com/adaxes/config")]
    [XmlType(TypeName = "LdapSection", Namespace = "http://daldalio.com/adaxes/config")]
    public class LdapConfig
    {
        private const string SectionName = "daldalio.adaxes/ldap";

        private static LdapConfig instance;
        private static readonly object objectLock = new object();

        private bool encryptTraffic;
        private LdapConnectionPoolConfig poolConfig;

        [XmlIgnore]
        public static LdapConfig Instance
        {
            get
            {
                // Double-checked locking: the unlocked check avoids taking the lock after the
                // first load, and the check inside the lock stops two threads from both loading
                // the section.
                if (instance == null)
                {
                    lock (objectLock)
                    {
                        if (instance == null)
                        {
                            // The as cast yields null when the section is absent or deserializes
                            // to another type. Both cases throw, and since nothing is cached, the
                            // next call tries to load again.
                            instance = ConfigurationManager.GetSection(SectionName) as LdapConfig;
                            if (instance == null)
                            {
                                throw new ConfigurationSectionMissingException(SectionName);
                            }
                        }
                    }
                }

                return instance;
            }
        }

        [XmlElement("encryptTraffic")]
        public bool EncryptTraffic
        {
            get { return encryptTraffic; }
            set { encryptTraffic = value; }
        }

        [XmlElement("connectionPool")]
        public LdapConnectionPoolConfig ConnectionPool
        {
            get { return poolConfig; }
            set { poolConfig = value; }
        }
    }
}
