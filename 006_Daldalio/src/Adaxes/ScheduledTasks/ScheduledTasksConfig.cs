using System.Configuration;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Configuration;

namespace Daldalio.Adaxes.ScheduledTasks
{
	/// <summary>
	/// Represents the scheduled tasks configuration.
	/// </summary>
	[XmlRoot("scheduledTasks", Namespace = WebConstants.AdaxesConfigNamespace)]
	[XmlType(Namespace = WebConstants.AdaxesConfigNamespace, TypeName = "ScheduledTasksSection")]
	public sealed class ScheduledTasksConfig
	{
		private const string sectionName = "daldalio.adaxes/" + "scheduledTasks";

		private static readonly object syncRoot = new object();
		private static ScheduledTasksConfig current;

		private string topContainerRdn;

		private AdsPath topContainerPath;

		/// <summary>
		/// Gets the current instance of the <see cref="ScheduledTasksConfig"/> class.
		/// </summary>
		/// <exception cref="ConfigurationSectionMissingException">The configuration section is not found in the config file.</exception>
		public static ScheduledTasksConfig Current
		{
			get
			{
				if (current == null)
				{
					// Double-check lock pattern
					lock (syncRoot)
					{
						if (current == null)
						{
							// GetSection returns null when the section is absent, and the "as"
							// cast also gives null when the section is of another type. Both cases
							// throw ConfigurationSectionMissingException and leave current null,
							// so a later call tries again.
							current = ConfigurationManager.GetSection(sectionName) as ScheduledTasksConfig;
							if (current == null)
							{
								throw new ConfigurationSectionMissingException(sectionName);
							}
						}
					}
				}

				return current;
			}
		}

		/// <summary>
		/// Gets or sets the relative distinguished name of the container 
		/// for scheduled tasks.
		/// </summary>
		[XmlElement("topContainerRdn")]
		public string TopContainerRdn
		{
			get { return topContainerRdn; }

			set
			{
				topContainerRdn = value;
				// Setting the RDN also recomputes TopContainerPath under the configuration
				// container. BackendInfo.Current must therefore be reachable whenever this setter
				// runs, including during XML deserialization.
				AdsPath configurationContainerPath = BackendInfo.Current.ReplicatedPartition.ConfigurationContainerPath;
				topContainerPath = configurationContainerPath.CreateChildPath(topContainerRdn);
			}
		}

		/// <summary>
		/// Gets the ADsPath of the container for scheduled tasks.
		/// </summary>
		[XmlIgnore]
		public AdsPath TopContainerPath
		{
			get { return topContainerPath; }
		}
	}
}
