/*
 * Binds the custom commands configuration section from the application config into this type and
 * exposes one lazily loaded, process-wide instance. Setting TopContainerRdn during binding also
 * computes TopContainerPath as a child of the backend's replicated configuration container, so
 * backend info must be available when the section is read.
 */
using System.Xml.Serialization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Configuration;
using Backend = Daldalio.Adaxes.Backend;
using System.Configuration;


namespace Daldalio.Adaxes.CustomCommands
{
	/// <summary>
	/// Represents Adaxes custom commands configuration.
	/// </summary>
	[XmlRoot("customCommands", Namespace = "http://vendor.example/adaxes/config")]
	[XmlType("CustomCommandsSection", Namespace = "http://vendor.example/adaxes/config")]
	public sealed class CustomCommandsConfig
	{
		private static readonly object syncRoot = new object();

		private const string sectionName = "daldalio.adaxes/customCommands";


		private string topContainerRdn;
		private AdsPath topContainerPath;


		private static CustomCommandsConfig current;

		/// <summary>
		/// Gets an instance of the <see cref="CustomCommandsConfig"/>, which represents the current
		/// configuration of Adaxes custom commands..
		/// </summary>
		/// <value>The custom commands configuration.</value>
		public static CustomCommandsConfig Current
		{
			// Double-checked locking under syncRoot: a successful read is cached, while a missing
			// or mistyped section throws instead of caching null, so the next call tries again.
			get
			{
				if (current == null)
				{
					lock (syncRoot)
					{
						if (current == null)
						{
							current = ConfigurationManager.GetSection(sectionName) as CustomCommandsConfig;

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


		#region Properties

		[XmlElement("topContainerRdn")]
		public string TopContainerRdn
		{
			get { return topContainerRdn; }
			// TopContainerPath is assigned only here, so it follows the RDN and is not recomputed
			// later.
			set
			{
				topContainerRdn = value;
				AdsPath configPath = Backend.BackendInfo.Current.ReplicatedPartition.ConfigurationContainerPath;
				topContainerPath = configPath.CreateChildPath(topContainerRdn);
			}
		}

		[XmlIgnore]
		public AdsPath TopContainerPath
		{
			get { return topContainerPath; }
		}
		#endregion Properties

	}
}
