/*
 * Requested changes to a user's Office 365 account: new location, sign-in block flag and per-SKU
 * license modifications. A modification can be looked up by part number, ignoring case.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Office365
{
    using System;
    using System.Collections.Generic;

    public class O365AccountPropertiesModification
    {
        private string locationName;
        private bool signInBlocked;
        private List<O365LicenseModification> licenseModifications;
        public O365AccountPropertiesModification(string locationName, bool signInBlocked, List<O365LicenseModification> licenseModifications)
        {
            this.locationName = locationName;
            this.signInBlocked = signInBlocked;
            // A null list becomes empty, so GetLicenseModification returns null instead of
            // throwing when no modifications were given.
            this.licenseModifications = licenseModifications ?? new List<O365LicenseModification>();
        }

        public string LocationName { get { return this.locationName; } }
        public bool SignInBlocked { get { return this.signInBlocked; } }
        public IReadOnlyList<O365LicenseModification> LicenseModifications { get { return this.licenseModifications.AsReadOnly(); } }

        /// <summary>
        /// Scans in list order and returns the first match ignoring case. If two entries differ
        /// only in case, the later one is never returned.
        /// </summary>
        public O365LicenseModification GetLicenseModification(string skuPartNumber)
        {
            O365LicenseModification result = null;
            foreach (O365LicenseModification m in LicenseModifications)
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(m.SkuPartNumber, skuPartNumber))
                {
                    result = m;
                    break;
                }
            }

            return result;
        }
    }
}
