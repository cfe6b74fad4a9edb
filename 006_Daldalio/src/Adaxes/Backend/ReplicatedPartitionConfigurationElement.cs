using System.Configuration;
using System.Linq;

namespace Daldalio.Adaxes.Backend
{
	/// <summary>
	/// Represents a configuration element containing backend core information about a partition.
	/// </summary>
	public class ReplicatedPartitionConfigurationElement : BackendPartitionConfigurationElement
	{
		#region Properties

		/// <summary>
		/// Gets a path to the container selected from the <see cref="BusinessUnitsContainerRdn"/> value.
		/// </summary>
		public Adsi.AdsPath BusinessUnitsContainerPath
		{
			get
			{
				// The path is built once, on first read, and cached. Changing
				// BusinessUnitsContainerRdn after that does not change the returned path.
				if (businessUnitsContainerPath == null)
				{
					// This is nested under the configuration container, not the root, so it
					// depends on ConfigurationContainerPath being resolvable first.
					this.businessUnitsContainerPath =
						ConfigurationContainerPath.CreateChildPath(BusinessUnitsContainerRdn);
				}
				return this.businessUnitsContainerPath;
			}
		}

		/// <summary>
		/// Gets or sets the RDN of the configuration container where the business units are stored
		/// (relative to the <see cref="ConfigurationContainerRdn"/>).
		/// </summary>
		[ConfigurationProperty("businessUnitsContainerRdn", IsRequired = true)]
		public string BusinessUnitsContainerRdn
		{
			get { return (string)this["businessUnitsContainerRdn"]; }
			set { this["businessUnitsContainerRdn"] = value; }
		}

		/// <summary>
		/// Gets a path to the container selected from the <see cref="ConfigurationContainerRdn"/> value.
		/// </summary>
		public Adsi.AdsPath ConfigurationContainerPath
		{
			get
			{
				// The path is cached on first read. Later changes to ConfigurationContainerRdn,
				// and the child paths already built from it, keep the old value.
				if (configurationContainerPath == null)
				{
					// This is one of two paths built directly under RootContainerPath. Most other
					// paths hang below this one.
					this.configurationContainerPath = RootContainerPath.CreateChildPath(ConfigurationContainerRdn);
				}
				return this.configurationContainerPath;
			}
		}

		/// <summary>
		/// Gets or sets the RDN of the configuration container in the replicated partition.
		/// All configuration objects are stored in this container and in its sub-containers.
		/// </summary>
		[ConfigurationProperty("confObjectsContainerRdn", IsRequired = true)]
		public string ConfigurationContainerRdn
		{
			get
			{
				return (string)this["confObjectsContainerRdn"];
			}
			set
			{
				this["confObjectsContainerRdn"] = value;
			}
		}

		/// <summary>
		/// Gets a path to the container selected from the <see cref="ExtendingObjectsContainerRdn"/> value.
		/// </summary>
		public Adsi.AdsPath ExtendingObjectsContainerPath
		{
			get
			{
				// This is built under RootContainerPath, like the configuration container, not
				// inside it.
				if (extendingObjectsContainerPath == null)
				{
					this.extendingObjectsContainerPath =
						RootContainerPath.CreateChildPath(ExtendingObjectsContainerRdn);
				}

				return extendingObjectsContainerPath;
			}
		}

		/// <summary>
		/// Gets or sets the RDN of the container with extentions of the configuration objects
		/// replicated between all partitions.
		/// </summary>
		[ConfigurationProperty("extendingObjectsContainerRdn", IsRequired = true)]
		public string ExtendingObjectsContainerRdn
		{
			get { return (string)this["extendingObjectsContainerRdn"]; }
			set { this["extendingObjectsContainerRdn"] = value; }
		}

		/// <summary>
		/// Gets a path to the container containing managed domains objects.
		/// </summary>
		public Adsi.AdsPath ManagedDomainsContainerPath
		{
			get
			{
				// The path is cached on first read, so it reflects ManagedDomainsContainerRdn as
				// it was at that moment.
				if (managedDomainsContainerPath == null)
				{
					managedDomainsContainerPath = ConfigurationContainerPath.CreateChildPath(ManagedDomainsContainerRdn);
				}
				return managedDomainsContainerPath;
			}
		}

		/// <summary>
		/// Gets or sets the RDN of the container with managed domains. This container is used
		/// by the remote computers to get the list of available domains.
		/// </summary>
		[ConfigurationProperty("managedDomainsContainerRdn", IsRequired = true)]
		public string ManagedDomainsContainerRdn
		{
			get
			{
				return (string)this["managedDomainsContainerRdn"];
			}
			set
			{
				this["managedDomainsContainerRdn"] = value;
			}
		}

		/// <summary>
		/// Gets a path to the object where Web Interface settings are stored.
		/// </summary>
		public Adsi.AdsPath WebUISettingsPath
		{
			get
			{
				// The path is cached on first read. Its parent is the configuration container.
				if (webUISettingsPath == null)
				{
					webUISettingsPath = ConfigurationContainerPath.CreateChildPath(WebUISettingsRdn);
				}
				return webUISettingsPath;
			}
		}
        /// <summary>
        /// This is the path to the SMS settings object below the configuration container. It is
        /// cached on first read, like the other paths.
        /// </summary>
        public Adsi.AdsPath SmsSettingsPath
        {
            get
            {
                if (smsSettingsPath == null)
                {
                    smsSettingsPath = ConfigurationContainerPath.CreateChildPath(SmsSettingsRdn);
                }
                return smsSettingsPath;
            }
        }

		/// <summary>
		/// Gets or sets the RDN of the object where Web Interface settings are stored.
		/// </summary>
		[ConfigurationProperty("webUISettingsRdn", IsRequired = true)]
		public string WebUISettingsRdn
		{
			get
			{
				return (string)this["webUISettingsRdn"];
			}
			set
			{
				this["webUISettingsRdn"] = value;
			}
		}

        /// <summary>
        /// This is optional. When the attribute is absent, the object is looked up under "CN=SMS
        /// Settings" in the configuration container.
        /// </summary>
        [ConfigurationProperty("smsSettingsRdn", IsRequired = false, DefaultValue = "CN=SMS Settings")]
        public string SmsSettingsRdn
        {
            get
            {
                return (string)this["smsSettingsRdn"];
            }
            set
            {
                this["smsSettingsRdn"] = value;
            }
        }

        /// <summary>
        /// This is the path to the self-service client settings object below the configuration
        /// container. It is cached on first read.
        /// </summary>
        public Adsi.AdsPath SelfServiceClientSettingsPath
		{
			get
			{
				if (selfServiceClientSettingsPath == null)
				{
					selfServiceClientSettingsPath = ConfigurationContainerPath.CreateChildPath(SelfServiceClientSettingsRdn);
				}
				return selfServiceClientSettingsPath;
			}
		}

        /// <summary>
        /// This is optional. When the attribute is absent, "CN=Self Service Client Settings" is
        /// used.
        /// </summary>
        [ConfigurationProperty("selfServiceClientSettingsRdn", IsRequired = false, DefaultValue = "CN=Self Service Client Settings")]
        public string SelfServiceClientSettingsRdn
        {
            get
            {
                return (string)this["selfServiceClientSettingsRdn"];
            }
            set
            {
                this["selfServiceClientSettingsRdn"] = value;
            }
        }

        /// <summary>
        /// This is optional. When the attribute is absent, "CN=Cloud Services" is used.
        /// </summary>
        [ConfigurationProperty("cloudServicesRdn", IsRequired = false, DefaultValue = "CN=Cloud Services")]
        public string CloudServicesRdn
        {
            get
            {
                return (string)this["cloudServicesRdn"];
            }
            set
            {
                this["cloudServicesRdn"] = value;
            }
        }

        /// <summary>
        /// This is the path to the cloud services object below the configuration container. It is
        /// cached on first read.
        /// </summary>
        public Adsi.AdsPath CloudServicesPath
        {
            get
            {
                if (cloudServicesPath == null)
                {
                    cloudServicesPath = ConfigurationContainerPath.CreateChildPath(CloudServicesRdn);
                }
                return cloudServicesPath;
            }
        }

		#endregion Properties

		#region Methods

		/// <summary>
		/// Default constructor.
		/// </summary>
		public ReplicatedPartitionConfigurationElement()
		{
		}

		#endregion Methods

		#region Variables
		/// <summary>
		/// These caches stay null until the matching property is first read, and they are never
		/// reset afterwards.
		/// </summary>
		private Adsi.AdsPath configurationContainerPath;
		private Adsi.AdsPath businessUnitsContainerPath;
		private Adsi.AdsPath extendingObjectsContainerPath;
        private Adsi.AdsPath managedDomainsContainerPath;

        private Adsi.AdsPath webUISettingsPath;
        private Adsi.AdsPath smsSettingsPath;
        private Adsi.AdsPath selfServiceClientSettingsPath;
        private Adsi.AdsPath cloudServicesPath;
        #endregion Variables
    }
}
