using System;
using System.Xml.Serialization;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management.WebInterface.Microsoft365
{
	/// <summary>
	/// Settings for one subscription SKU, identified by its part number, and the services it
	/// contains.
	/// </summary>
	public class M365SkuSettings
	{
		private M365ServiceSettings[] services;

		/// <summary>
		/// Sku part number specification.
		/// Sku Part Number is the name of the SKU (subscription) in O365, 
		/// service is the name of a service that is a part of this SKU
		/// </summary>
		[XmlAttribute( "skuPartNumber" )]
		public string SkuPartNumber { get; set; }

		/// <summary>
		/// List of services configuration
		/// </summary>
		[XmlElement( "services", Namespace = AdaxesXml.NamespaceUri )]
		public M365ServiceSettings[] Services
		{
			// Returns an empty array instead of null, so callers can enumerate without a null
			// check.
			get { return services ?? ( services = Array.Empty<M365ServiceSettings>() ); }
			set { services = value; }
		}
	}
}
