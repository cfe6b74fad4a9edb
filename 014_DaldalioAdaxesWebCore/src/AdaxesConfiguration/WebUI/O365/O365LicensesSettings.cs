using System.Collections.ObjectModel;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.O365;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.O365
{
	/// <summary>
	/// Represents parameters of the Licenses property of Adaxes Web UI O365Properties section.
	/// </summary>
	public class O365LicensesSettings
	{
		/// <summary>
		/// Neither this field nor customizedSkus is reassigned after the constructor, so instances
		/// do not change once built.
		/// </summary>
		private readonly bool enabled;
		private readonly ADM_WEBUI_O365LICENSESVISIBILITY_ENUM visibleLicensesFilter;
		private ReadOnlyCollection<string> visibleLicenses;
		private readonly bool servicesModificationAllowed;
		private readonly bool displayLicenseCount;
		private ReadOnlyCollection<O365SkuSettings> customizedSkus;

		/// <summary>
		/// Initializes a new instance of the <see cref="WebUI.O365LicensesSettings"/> class with the specified
		/// enabled property, visibleLicensesFilter property, visibleLicenses property, servicesModificationAllowed property,
		/// displayLicenseCount property, and customizedSkus property.
		/// </summary>
		public O365LicensesSettings(bool enabled, ADM_WEBUI_O365LICENSESVISIBILITY_ENUM visibleLicensesFilter, string[] visibleLicenses,
			bool servicesModificationAllowed, bool displayLicenseCount, O365SkuSettings[] customizedSkus)
		{
			this.enabled = enabled;
			this.visibleLicensesFilter = visibleLicensesFilter;
			// A null array becomes an empty collection, so VisibleLicenses is never null and
			// callers can enumerate it without a check.
			this.visibleLicenses = new ReadOnlyCollection<string>(visibleLicenses ?? new string[0]);
			this.servicesModificationAllowed = servicesModificationAllowed;
			this.displayLicenseCount = displayLicenseCount;
			// The same null-to-empty rule applies here, so CustomizedSkus is empty rather than
			// null when no SKUs are customized.
			this.customizedSkus = new ReadOnlyCollection<O365SkuSettings>(customizedSkus ?? new O365SkuSettings[0]);
		}

		/// <summary>
		/// Gets a value indicating whether this property of Adaxes Web UI O365Properties section is enabled.
		/// </summary>
		public bool Enabled
		{
			get { return this.enabled; }
		}

		/// <summary>
		/// Gets the filter that defines which licenses are visible.
		/// </summary>
		public ADM_WEBUI_O365LICENSESVISIBILITY_ENUM VisibleLicensesFilter
		{
			get { return this.visibleLicensesFilter; }
		}

		/// <summary>
		/// Gets collection of SkuPartNumbers.
		/// </summary>
		public ReadOnlyCollection<string> VisibleLicenses
		{
			// Empty, never null, when the constructor was given no licenses.
			get { return this.visibleLicenses; }
		}

		/// <summary>
		/// Gets a value indicating whether modification of license configurations is allowed.
		/// </summary>
		public bool ServicesModificationAllowed
		{
			get { return this.servicesModificationAllowed; }
		}

		/// <summary>
		/// Gets a value indicating whether the number of licenses is displayed.
		/// </summary>
		public bool DisplayLicenseCount
		{
			get { return this.displayLicenseCount; }
		}

		/// <summary>
		/// Gets the collection of settings for SKUs.
		/// </summary>
		public ReadOnlyCollection<O365SkuSettings> CustomizedSkus
		{
			get { return this.customizedSkus; }
		}
	}
}
