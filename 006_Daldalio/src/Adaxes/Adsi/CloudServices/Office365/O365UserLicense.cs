/*
 * Pairs a SKU part number with the service list of a user's license.
 */
using System.Collections.Generic;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
    /// <summary>
    /// Represents information about a license assigned to an Office 365 user.
    /// </summary>
    internal class O365UserLicense
    {
        private string skuPartNumber;
        private List<AdmO365Service> services;

        public O365UserLicense(string skuPartNumber, List<AdmO365Service> services)
        {
            this.skuPartNumber = skuPartNumber;
            this.services = services;
        }

        public string SkuPartNumber
        {
            get { return skuPartNumber; }
        }

        /// <summary>
        /// Returns the list given to the constructor rather than a copy, so changes made through
        /// either reference are shared.
        /// </summary>
        public IList<AdmO365Service> Services
        {
            get { return services; }
        }
    }
}
