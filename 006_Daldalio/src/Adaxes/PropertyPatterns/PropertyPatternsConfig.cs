/*
 * Loads the propertyPatterns configuration section once and caches it in a static field, using a
 * lock with a second null check so that concurrent first calls read the section only once. The top
 * container is exposed both as the configured RDN and as a full path under the replicated
 * partition's configuration container, and that path is computed whenever the RDN is assigned.
 */
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Configuration;

namespace Daldalio.Adaxes.PropertyPatterns
{
	/// <summary>
	/// Configuration section that defines where property patterns are stored.
	/// </summary>
	[XmlRoot("propertyPatterns", Namespace = "http://vendor.example/adaxes/config")]
	[XmlType(Namespace = "http://vendor.example/adaxes/config", TypeName = "PropertyPatternsSection")]
	public class PropertyPatternsConfig
	{
		private static readonly object currentSyncRoot = new object();
		private const string sectionName = "daldalio.adaxes/propertyPatterns";

		private static PropertyPatternsConfig current;
		public static PropertyPatternsConfig Current
		{
			get
			{
				// Unlocked check keeps later reads free of the lock once the section is cached.
				if (current == null)
				{
					lock (currentSyncRoot)
					{
						if (current == null)
						{
							current = ConfigurationManager.GetSection(sectionName) as PropertyPatternsConfig;
							if (current == null)
							{
								// The field stays null here, so every later access reads the
								// section again and throws again.
								throw new ConfigurationSectionMissingException(sectionName);
							}
						}
					}
				}
				return current;
			}
		}

		private string topContainerRdn;
		private AdsPath topContainerPath;

		[XmlElement("topContainerRdn")]
		public string TopContainerRdn
		{
			get
			{
				return topContainerRdn;
			}
			set
			{
				topContainerRdn = value;
				// Needs BackendInfo.Current to be available at the moment the RDN is assigned.
				topContainerPath = BackendInfo.Current.ReplicatedPartition.ConfigurationContainerPath.CreateChildPath(topContainerRdn);
			}
		}

		/// <summary>
		/// Derived from the RDN, so it is left out of XML serialization.
		/// </summary>
		[XmlIgnore]
		public AdsPath TopContainerPath
		{
			get
			{
				return topContainerPath;
			}
		}
	}
}
