/*
 * Holds O365 license settings: flags, a visibility filter, a list of visible license names and
 * per-SKU customizations. The public properties expose enum and interface types and are ignored by
 * XmlSerializer, while the int and concrete-array proxies in the transport region carry the same
 * fields to and from XML. None of the array getters returns null.
 */
using System;
using System.Linq;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.O365
{
	[Serializable]
	public class AdmWebUIO365LicensesSettings: Interop.Adsi.Management.WebUI.O365.IAdmWebUIO365LicensesSettings2
	{
		#region Properties
		private bool enabled;
		[XmlAttribute("enabled")]
		public bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}

		private Interop.Adsi.Management.WebUI.O365.ADM_WEBUI_O365LICENSESVISIBILITY_ENUM visibleLicensesFilter;
		[XmlIgnore]
		public Interop.Adsi.Management.WebUI.O365.ADM_WEBUI_O365LICENSESVISIBILITY_ENUM VisibleLicensesFilter
		{
			get { return visibleLicensesFilter; }
			set { visibleLicensesFilter = value; }
		}

		private string[] visibleLicenses;
		[XmlElement(ElementName = "visibleLicense", Namespace = Constants.NamespaceUri)]
		public string[] VisibleLicenses
		{
			// A null field reads as a new empty array on each call.
			get { return visibleLicenses ?? new string[] {}; }
			// Drops null and empty names, so {"A", "", null, "B"} is stored as {"A", "B"};
			// assigning null stores null.
			set { visibleLicenses = value == null ? null : value.Where(item => !string.IsNullOrEmpty(item)).ToArray(); }
		}

		/// <summary>
		/// There is no setter, so this stays true for every instance.
		/// </summary>
		private bool servicesModificationSupported = true;
		[XmlIgnore]
		public bool ServicesModificationSupported
		{
			get { return servicesModificationSupported; }
		}

		private bool servicesModificationAllowed;
		[XmlAttribute("servicesModificationAllowed")]
		public bool ServicesModificationAllowed
		{
			get { return servicesModificationAllowed; }
			set { servicesModificationAllowed = value; }
		}

		private bool displayLicenseCount;
		[XmlAttribute("displayLicenseCount")]
		public bool DisplayLicenseCount
		{
			get { return displayLicenseCount; }
			set { displayLicenseCount = value; }
		}

		private AdmWebUIO365SkuSettings[] customizedSkus;
		[XmlIgnore]
		public Interop.Adsi.Management.WebUI.O365.IAdmWebUIO365SkuSettings[] CustomizedSkus
		{
			get
			{
				if (customizedSkus == null)
					return new Interop.Adsi.Management.WebUI.O365.IAdmWebUIO365SkuSettings[] { };

				// Copies into a new interface-typed array, so callers can replace entries without
				// touching the stored array; the SKU objects themselves are shared.
				var result = new Interop.Adsi.Management.WebUI.O365.IAdmWebUIO365SkuSettings[customizedSkus.Length];
				for (int index = 0; index < customizedSkus.Length; index++)
				{
					result[index] = customizedSkus[index];
				}
				return result;
			}
			set
			{
				if (value == null)
				{
					customizedSkus = null;
					return;
				}

				var result = new AdmWebUIO365SkuSettings[value.Length];
				for (int index = 0; index < value.Length; index++)
				{
					// Each entry must be an AdmWebUIO365SkuSettings or null; any other
					// implementation throws InvalidCastException.
					result[index] = (AdmWebUIO365SkuSettings)value[index];
				}
				customizedSkus = result;
			}
		}
		#endregion Properties

		#region ForTransport properties

		[XmlAttribute(AttributeName = "visibleLicensesFilter")]
		public int VisibleLicensesFilterInternal
		{
			get { return (int) visibleLicensesFilter; }
			set { visibleLicensesFilter = (Interop.Adsi.Management.WebUI.O365.ADM_WEBUI_O365LICENSESVISIBILITY_ENUM)value; }
		}

		[XmlElement("customizedSkus", Namespace = Constants.NamespaceUri)]
		public AdmWebUIO365SkuSettings[] CustomizedSkusInternal
		{
			// Unlike CustomizedSkus, this returns the stored array itself, and its setter keeps
			// null as given.
			get { return customizedSkus ?? new AdmWebUIO365SkuSettings[] { }; }
			set { customizedSkus = value; }
		}

		#endregion ForTransport properties
	}
}
