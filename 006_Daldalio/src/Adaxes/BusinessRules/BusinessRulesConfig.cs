using System.Configuration;
using System.Xml.Serialization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Configuration;

namespace Daldalio.Adaxes.BusinessRules
{
	/// <summary>
	/// Represents Adaxes business rules configuration.
	/// </summary>
	[XmlRoot("businessRules", Namespace = "http://vendor.example/adaxes/config")]
	[XmlType(Namespace = "http://vendor.example/adaxes/config", TypeName = "BusinessRulesSection")]
	public sealed class BusinessRulesConfig
	{
		/// <summary>
		/// Name of the section this class is read from in the application configuration.
		/// </summary>
		private const string sectionName = "daldalio.adaxes/businessRules";
		private static BusinessRulesConfig current;
		private static readonly object syncRoot = new object();

		private string topContainerRdn;
		private AdsPath topContainerPath;
		private string[] ignoredOperationTypes;

		/// <summary>
		/// Gets the current <b>BusinessRulesConfig</b> object.
		/// </summary>
		public static BusinessRulesConfig Current
		{
			get
			{
				// Double-checked locking so the section is read once; a missing section throws
				// each time until it is present.
				if (current == null)
				{
					lock (syncRoot)
					{
						if (current == null)
						{
							// "daldalio.adaxes/businessRules" section
							current = ConfigurationManager.GetSection(sectionName) as BusinessRulesConfig;
							if (current == null)
								throw new ConfigurationSectionMissingException(sectionName);
						}
					}
				}

				return current;
			}
		}

		/// <summary>
		/// Gets or sets the relative distinguished name of the top container for business rules.
		/// </summary>
		[XmlElement("topContainerRdn")]
		public string TopContainerRdn
		{
			get { return this.topContainerRdn; }
			set
			{
				this.topContainerRdn = value;
				// The absolute path is computed each time the RDN is set, during deserialization,
				// so the backend partition must be known before the section is first read.
				this.topContainerPath = BackendInfo.Current.ReplicatedPartition.ConfigurationContainerPath.CreateChildPath(this.topContainerRdn);
			}
		}

		/// <summary>
		/// Gets the absolute distinguished name of the top container for business rules.
		/// </summary>
		// Not persisted
		[XmlIgnore]
		public AdsPath TopContainerPath
		{
			get
			{
				return this.topContainerPath;
			}
		}

		/// <summary>
		/// Gets or sets the list of action names to ignore for custom business rules.
		/// </summary>
		[XmlArray("ignoreOperationTypes")]
		[XmlArrayItem("operationType", Type = typeof(string))]
		public string[] IgnoredOperationTypes
		{
			get
			{
				return this.ignoredOperationTypes;
			}
			set
			{
				this.ignoredOperationTypes = value;
			}
		}
	}
}
