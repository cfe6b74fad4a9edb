/*
 * Holds one SKU's part number and its service settings; XmlSerializer ignores the interface-typed
 * Services property, and ServicesInternal carries the same array as repeated services elements.
 */
using System;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.O365
{
	[Serializable]
	public class AdmWebUIO365SkuSettings: Interop.Adsi.Management.WebUI.O365.IAdmWebUIO365SkuSettings
	{
		#region Properties
		private string skuPartNumber;
		[XmlAttribute("skuPartNumber")]
		public string SkuPartNumber
		{
			get { return skuPartNumber; }
			set { skuPartNumber = value; }
		}

		private AdmWebUIO365ServiceSettings[] services;
		[XmlIgnore]
		public Interop.Adsi.Management.WebUI.O365.IAdmWebUIO365ServiceSettings[] Services
		{
			get
			{
				if (services == null)
					return new Interop.Adsi.Management.WebUI.O365.IAdmWebUIO365ServiceSettings[] { };

				// Returns a fresh copy, or an empty array for null, so replacing entries in the
				// result leaves the stored array unchanged.
				var result = new Interop.Adsi.Management.WebUI.O365.IAdmWebUIO365ServiceSettings[services.Length];
				for (int index = 0; index < services.Length; index++)
				{
					result[index] = services[index];
				}
				return result;
			}
			set
			{
				if (value == null)
				{
					services = null;
					return;
				}

				var result = new AdmWebUIO365ServiceSettings[value.Length];
				for (int index = 0; index < value.Length; index++)
				{
					// Entries must be AdmWebUIO365ServiceSettings or null; any other
					// implementation throws InvalidCastException.
					result[index] = (AdmWebUIO365ServiceSettings)value[index];
				}
				services = result;
			}
		}
		#endregion Properties

		#region Properties for transport

		[XmlElement("services", Namespace = Constants.NamespaceUri)]
		public AdmWebUIO365ServiceSettings[] ServicesInternal
		{
			// Returns the stored array itself, not a copy.
			get { return services ?? new AdmWebUIO365ServiceSettings[] { }; }

			set { services = value; }
		}

		#endregion Properties for transport
	}
}
