/*
 * Copies O365 property display settings from a legacy O365PropertiesElement onto the
 * IAdmWebUIO365PropertiesSettings target given to the constructor, or writes fixed defaults to
 * that target. MigrateCore casts the source, copies four top-level flags, then copies the three
 * license settings only when the legacy element has a Licenses section. Each assignment runs
 * inside a SectionMark scope named after the property it sets.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.O365;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration.O365;

namespace Daldalio.Adaxes.Web.Migration.Migrators
{
	/// <summary>
	/// O365 properties migration.
	/// </summary>
	internal class O365PropertiesSettingsMigrator : MigratorBase
	{
		/// <summary>
		/// Set once by the constructor and never null afterwards; both overrides write through it.
		/// </summary>
		private IAdmWebUIO365PropertiesSettings target;
		
		/// <summary>
		/// <see cref="O365PropertiesSettingsMigrator"/> constructor.
		/// </summary>
		public O365PropertiesSettingsMigrator(IAdmWebUIO365PropertiesSettings target)
		{
			//
			// Validate parameters
			//
			if (target == null)
				throw new ArgumentNullException("target");

			//
			// Initialize the class
			//
			this.target = target;
		}
		
		protected override void MigrateCore(object source)
		{
			// A source of another type throws InvalidCastException here, while a null source
			// passes the cast and fails at the first property read.
			O365PropertiesElement legacyProperties = (O365PropertiesElement)source;

            using (new SectionMark("DisplayOnlySpecificFields"))
				this.target.DisplayOnlySpecificFields = legacyProperties.DisplayOnlySpecificFields;

            using (new SectionMark("TenantEnabled"))
				this.target.TenantEnabled = legacyProperties.TenantEnabled;

            using (new SectionMark("LocationEnabled"))
				this.target.LocationEnabled = legacyProperties.LocationEnabled;

            using (new SectionMark("SignInStatusEnabled"))
				this.target.SignInStatusEnabled = legacyProperties.SignInStatusEnabled;

            SectionMark.Reset();
            {
				O365LicensesElement legacyLicenses = legacyProperties.Licenses;
				// When the legacy element has no Licenses section, Enabled, VisibleLicensesFilter
				// and VisibleLicenses keep whatever values the target already holds.
				if (legacyLicenses != null)
				{
                    using (new SectionMark("LicensesEnabled"))
						this.target.Licenses.Enabled = legacyLicenses.Enabled;
                    using (new SectionMark("VisibleLicensesFilter"))
                    {
						// The legacy boolean maps to the two-value enum: ShowSpecified true gives
						// SPECIFIED, and false gives ALL.
						if (legacyLicenses.ShowSpecified)
	                        this.target.Licenses.VisibleLicensesFilter = ADM_WEBUI_O365LICENSESVISIBILITY_ENUM.ADM_WEBUI_O365LICENSESVISIBILITY_SPECIFIED;
						else							
	                        this.target.Licenses.VisibleLicensesFilter = ADM_WEBUI_O365LICENSESVISIBILITY_ENUM.ADM_WEBUI_O365LICENSESVISIBILITY_ALL;
					}
                    using (new SectionMark("VisibleLicenses"))
                    {
						// The collection is copied into a new array of exactly Count entries, so
						// an empty legacy list becomes a zero-length array rather than null.
						String[] licenses = new String[legacyLicenses.VisibleLicenses.Count];
						legacyLicenses.VisibleLicenses.CopyTo(licenses, 0);
	                    this.target.Licenses.VisibleLicenses = licenses;
					}
				}
			}
		}

		/// <summary>
		/// The defaults turn every field group and licenses on, DisplayOnlySpecificFields off, and
		/// the filter to ALL. VisibleLicenses is set to null here, whereas migrating an empty
		/// legacy list yields an empty array.
		/// </summary>
		protected override void SetDefaultsCore()
		{
            using (new SectionMark("DisplayOnlySpecificFields"))
				this.target.DisplayOnlySpecificFields = false;
            using (new SectionMark("TenantEnabled"))
				this.target.TenantEnabled = true;
            using (new SectionMark("LocationEnabled"))
				this.target.LocationEnabled = true;
            using (new SectionMark("SignInStatusEnabled"))
				this.target.SignInStatusEnabled = true;
            using (new SectionMark("LicensesEnabled"))
				this.target.Licenses.Enabled = true;
            using (new SectionMark("VisibleLicensesFilter"))
				this.target.Licenses.VisibleLicensesFilter = ADM_WEBUI_O365LICENSESVISIBILITY_ENUM.ADM_WEBUI_O365LICENSESVISIBILITY_ALL;
            using (new SectionMark("VisibleLicenses"))
				this.target.Licenses.VisibleLicenses = null;
		}
	}
}
