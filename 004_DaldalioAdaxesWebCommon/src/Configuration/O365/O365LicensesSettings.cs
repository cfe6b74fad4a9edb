/*
 * Holds one fixed set of licence display options for the O365 part of the web interface: an on/off
 * flag, a visibility filter with its list of licence names, two display flags and a list of
 * per-SKU customizations. All values come in through the constructor and are only read afterwards
 * through properties, so an instance does not change once built. O365PropertiesSettings takes one
 * as its required licences part.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.O365
{
    using System;
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.O365;
    using System.Collections.ObjectModel;


    /// <summary>
    /// Provides settings controlling the availability and visibility of O365 licence information.
    /// </summary>
    [Serializable]
    public class O365LicensesSettings
    {
        // Fields

        private readonly bool enabled;
        private readonly ADM_WEBUI_O365LICENSESVISIBILITY_ENUM visibleLicensesFilter;
        private ReadOnlyCollection<string> visibleLicenses;

        private readonly bool servicesModificationAllowed;
        private readonly bool displayLicenseCount;

        private ReadOnlyCollection< O365SkuSettings> customizedSkus;
        

        // Constructors

        public O365LicensesSettings( bool enabled, ADM_WEBUI_O365LICENSESVISIBILITY_ENUM visibleLicensesFilter, string[] visibleLicenses, bool servicesModificationAllowed, bool displayLicenseCount, O365SkuSettings[] customizedSkus )
        {
            this.enabled = enabled;
            this.visibleLicensesFilter = visibleLicensesFilter;
            // A null array becomes an empty collection, so VisibleLicenses is never null. A
            // non-null array is wrapped rather than copied, so later changes the caller makes to
            // that array show through.
            this.visibleLicenses = new ReadOnlyCollection<string>( visibleLicenses ?? new string[] { } );

            this.servicesModificationAllowed = servicesModificationAllowed;
            this.displayLicenseCount = displayLicenseCount;

            // The same null-to-empty rule applies here, so CustomizedSkus can always be enumerated
            // without a null check.
            this.customizedSkus = new ReadOnlyCollection< O365SkuSettings> ( customizedSkus ?? new O365SkuSettings[] { } );
        }


        // Properties

        public bool Enabled => this.enabled;

        public ADM_WEBUI_O365LICENSESVISIBILITY_ENUM VisibleLicensesFilter => this.visibleLicensesFilter;

        public ReadOnlyCollection<string> VisibleLicenses => this.visibleLicenses;


        public bool ServicesModificationAllowed => this.servicesModificationAllowed;

        public bool DisplayLicenseCount => this.displayLicenseCount;

        public ReadOnlyCollection<O365SkuSettings> CustomizedSkus => this.customizedSkus;
    }
}
