#region References

using System.Configuration;

using Daldalio.Adaxes.Configuration;

#endregion

namespace Daldalio.Adaxes.Backend
{
	/// <summary>
	/// The "daldalio.adaxes/backendInfo" section of the service's configuration file: the backend
	/// directory server and the two partitions the service keeps its data in.
	/// </summary>
	public sealed class BackendInfoConfigurationSection : ConfigurationSection
	{
		#region Constants

		/// <summary>
		/// The name under which the section stands in the configuration file.
		/// </summary>
		public const string SectionName = "daldalio.adaxes/backendInfo";

		#endregion

		#region Properties

		//--------------------------------------------------

		/// <summary>
		/// Gets the section as the configuration system holds it now. The section is read once
		/// and cached by the configuration system until it is refreshed
		/// (ConfigurationManager.RefreshSection), so a refresh is seen on the next read.
		/// </summary>
		public static BackendInfoConfigurationSection Instance
		{
			get
			{
				var section = ConfigurationManager.GetSection(SectionName) as BackendInfoConfigurationSection;
				if (section == null)
				{
					throw new ConfigurationSectionMissingException(SectionName);
				}

				return section;
			}
		}

		//--------------------------------------------------

		/// <summary>
		/// Gets or sets the backend directory server ("host" or "host:port").
		/// </summary>
		[ConfigurationProperty("server", IsRequired = true)]
		public string Server
		{
			get { return (string)this["server"]; }
			set { this["server"] = value; }
		}

		//--------------------------------------------------

		/// <summary>
		/// Gets the partition that only this service instance uses.
		/// </summary>
		[ConfigurationProperty("localPartition", IsRequired = true)]
		public BackendPartitionConfigurationElement LocalPartition
		{
			get { return (BackendPartitionConfigurationElement)this["localPartition"]; }
		}

		//--------------------------------------------------

		/// <summary>
		/// Gets the partition replicated between all service instances of the configuration set.
		/// </summary>
		[ConfigurationProperty("replicatedPartition", IsRequired = true)]
		public ReplicatedPartitionConfigurationElement ReplicatedPartition
		{
			get { return (ReplicatedPartitionConfigurationElement)this["replicatedPartition"]; }
		}

		//--------------------------------------------------
		#endregion

		#region Protected methods

		/// <summary>
		/// The root container of both partitions is not configured: it is always
		/// <see cref="BackendRdns.Root"/>.
		/// </summary>
		protected override void PostDeserialize()
		{
			base.PostDeserialize();

			this.LocalPartition.RootRdn = BackendRdns.Root;
			this.ReplicatedPartition.RootRdn = BackendRdns.Root;
		}

		//--------------------------------------------------
		#endregion
	}
}
