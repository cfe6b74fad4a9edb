/*
 * Holds O365 property flags as XmlSerializer attributes plus a nested license settings object,
 * which is written as a licenses child element through LicensesInternal.
 */
using System;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.O365
{
	[Serializable]
	public class AdmWebUIO365PropertiesSettings: Interop.Adsi.Management.WebUI.O365.IAdmWebUIO365PropertiesSettings2
	{

		#region Properties
		private bool displayOnlySpecificFields;
		[XmlAttribute("displayOnlySpecificFields")]
		public bool DisplayOnlySpecificFields
		{
			get { return displayOnlySpecificFields; }
			set { displayOnlySpecificFields = value; }
		}

		private bool tenantEnabled;
		[XmlAttribute("tenantEnabled")]
		public bool TenantEnabled
		{
			get { return tenantEnabled; }
			set { tenantEnabled = value; }
		}

		private bool locationEnabled;
		[XmlAttribute("locationEnabled")]
		public bool LocationEnabled
		{
			get { return locationEnabled; }
			set { locationEnabled = value; }
		}

		private bool signInStatusEnabled;
		[XmlAttribute("signInStatusEnabled")]
		public bool SignInStatusEnabled
		{
			get { return signInStatusEnabled; }
			set { signInStatusEnabled = value; }
		}

		/// <summary>
		/// Created up front and never left null: the only setter, LicensesInternal, swaps a null
		/// for a fresh default instance, so Licenses can be used without a null check.
		/// </summary>
		private AdmWebUIO365LicensesSettings licenses = new AdmWebUIO365LicensesSettings();
		[XmlIgnore]
		public Interop.Adsi.Management.WebUI.O365.IAdmWebUIO365LicensesSettings Licenses
		{
			// Read-only through the interface; the object can be replaced only through
			// LicensesInternal.
			get { return licenses; }
		}

		[XmlElement("licenses", Namespace = Constants.NamespaceUri)]
		public AdmWebUIO365LicensesSettings LicensesInternal
		{
			get { return licenses; }
			set { licenses = value ?? new AdmWebUIO365LicensesSettings(); }
		}

		private bool lastDirSyncTimeEnabled;
		[XmlAttribute("lastDirSyncTimeEnabled")]
		public bool LastDirSyncTimeEnabled
		{
			get { return lastDirSyncTimeEnabled; }
			set { lastDirSyncTimeEnabled = value; }
		}
		#endregion Properties
	}
}
