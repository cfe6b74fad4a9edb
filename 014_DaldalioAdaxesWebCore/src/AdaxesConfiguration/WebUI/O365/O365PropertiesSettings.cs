using System;
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.O365
{
	/// <summary>
	/// Represents parameters of O365Properties section of Adaxes Web UI configuration.
	/// </summary>
	public class O365PropertiesSettings
	{
		private readonly bool tenantEnabled;
		private readonly bool locationEnabled;
		private readonly bool signInStatusEnabled;
		private O365LicensesSettings licenses;
		private readonly bool lastDirSyncTimeEnabled;

		/// <summary>
		/// Initializes a new instance of the <see cref="WebUI.O365PropertiesSettings"/> class with the specified
		/// tenantEnabled property, locationEnabled property, signInStatusEnabled property and licenses.
		/// </summary>
		public O365PropertiesSettings(bool tenantEnabled, bool locationEnabled, bool signInStatusEnabled, O365LicensesSettings licenses, bool lastDirSyncTimeEnabled)
		{
			// Licenses is the only argument that can be rejected; the rest are plain flags.
			// Because of this check, the Licenses getter never returns null.
			if (licenses == null)
			{
				throw new ArgumentNullException("licenses");
			}
			this.tenantEnabled = tenantEnabled;
			this.locationEnabled = locationEnabled;
			this.signInStatusEnabled = signInStatusEnabled;
			this.licenses = licenses;
			this.lastDirSyncTimeEnabled = lastDirSyncTimeEnabled;
		}

		/// <summary>
		/// Gets a value indicating whether the Tenant field is enabled.
		/// </summary>
		public bool TenantEnabled
		{
			get { return this.tenantEnabled; }
		}

		/// <summary>
		/// Gets a value indicating whether the Location field is enabled.
		/// </summary>
		public bool LocationEnabled
		{
			get { return this.locationEnabled; }
		}

		/// <summary>
		/// Gets a value indicating whether Sign-in Status field is enabled.
		/// </summary>
		public bool SignInStatusEnabled
		{
			get { return this.signInStatusEnabled; }
		}

		/// <summary>
		/// Gets settings for the Licenses field.
		/// </summary>
		public O365LicensesSettings Licenses
		{
			// Never null, since the constructor rejects a null licenses object.
			get { return this.licenses; }
		}

		/// <summary>
		/// Gets a value indicating whether the Last Directory Sync Time field is enabled.
		/// </summary>
		public bool LastDirSyncTimeEnabled
		{
			get { return lastDirSyncTimeEnabled; }
		}
	}
}
