using System.Xml;
using System.Xml.Serialization;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Microsoft365;

namespace Daldalio.Adaxes.Management.WebInterface.Microsoft365
{
	/// <summary>
	/// Display settings for cloud-account fields and licences, stored as XML attributes and
	/// elements and converted to and from a transfer object.
	/// </summary>
	public class M365PropertiesSettings
	{
		private bool displayOnlySpecificFields = false;

		/// <summary>
		/// Specifies if display only fields defined in the settings
		/// </summary>
		[XmlAttribute( "displayOnlySpecificFields" )]
		public bool DisplayOnlySpecificFields
		{
			get { return displayOnlySpecificFields; }
			set { displayOnlySpecificFields = value; }
		}

		private bool tenantEnabled = false;

		/// <summary>
		/// Determines if Tenant field is displayed
		/// </summary>
		[XmlAttribute( "tenantEnabled" )]
		public bool TenantEnabled
		{
			get { return tenantEnabled; }
			set { tenantEnabled = value; }
		}


		private bool locationEnabled = false;

		/// <summary>
		/// Determines if the Location field is displayed
		/// </summary>
		[XmlAttribute( "locationEnabled" )]
		public bool LocationEnabled
		{
			get { return locationEnabled; }
			set { locationEnabled = value; }
		}


		private bool signInStatusEnabled = false;

		/// <summary>
		/// Determines if SignInStatus field is displayed
		/// </summary>
		[XmlAttribute( "signInStatusEnabled" )]
		public bool SignInStatusEnabled
		{
			get { return signInStatusEnabled; }
			set { signInStatusEnabled = value; }
		}



		/// <summary>
		/// Specifies Managed Licenses dashboard item settings.
		/// </summary>
		[XmlElement( "licenses", Namespace = AdaxesXml.NamespaceUri )]
		public M365LicensesSettings Licenses
		{
			get { return licenses; }
			// A null assignment, including one from XML, is replaced by an empty instance, so
			// Licenses is never null.
			set { licenses = value == null ? new M365LicensesSettings() : value; }
		}
		private M365LicensesSettings licenses = new M365LicensesSettings();

		private bool lastDirSyncTimeEnabled = false;

		/// <summary>
		/// Determines if the Last Directory Sync Time field is displayed
		/// </summary>
		[XmlAttribute( "lastDirSyncTimeEnabled" )]
		public bool LastDirSyncTimeEnabled
		{
			get => lastDirSyncTimeEnabled;
			set => lastDirSyncTimeEnabled = value;
		}

		private bool createAccountEnabled = false;
		/// <summary>
		/// Determines if the Create Account button is displayed
		/// </summary>
		[XmlAttribute( "createAccountEnabled" )]
		public bool CreateAccountEnabled
		{
			get => createAccountEnabled;
			set => createAccountEnabled = value;
		}

		/// <summary>
		/// When DisplayOnlySpecificFields is false, every field flag is reported as enabled
		/// regardless of its own value. For example, TenantEnabled false with
		/// DisplayOnlySpecificFields false still gives true. LastDirSyncTime and CreateAccount are
		/// copied as stored and ignore this switch.
		/// </summary>
		public M365PropertiesSettingsDto ToDto()
		{
			return new M365PropertiesSettingsDto()
			{
				TenantEnabled = !DisplayOnlySpecificFields || TenantEnabled,
				LocationEnabled = !DisplayOnlySpecificFields || LocationEnabled,
				SignInStatusEnabled = !DisplayOnlySpecificFields || SignInStatusEnabled,
				Licenses = Licenses?.ToDto( DisplayOnlySpecificFields ),
				LastDirSyncTimeEnabled = LastDirSyncTimeEnabled,
				CreateAccountEnabled = CreateAccountEnabled
			};
		}

		/// <summary>
		/// Always sets DisplayOnlySpecificFields to true, so the flags taken from the transfer
		/// object are honoured as given on the next ToDto call.
		/// </summary>
		public void FromDto( M365PropertiesSettingsDto dto )
		{
			DisplayOnlySpecificFields = true;
			TenantEnabled = dto.TenantEnabled;
			LocationEnabled = dto.LocationEnabled;
			SignInStatusEnabled = dto.SignInStatusEnabled;
			LastDirSyncTimeEnabled = dto.LastDirSyncTimeEnabled;
			CreateAccountEnabled = dto.CreateAccountEnabled;
			// Null licences in the transfer object leave the current licence settings untouched
			// rather than clearing them.
			if ( dto.Licenses != null )
				Licenses.FromDto( dto.Licenses );
		}
	}



}
