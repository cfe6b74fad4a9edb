/*
 * Holds one Office 365 license for transfer between server and client. The parameterless
 * constructor and settable properties let the JSON deserializer fill it. The other constructor
 * copies the SKU part number, display name, unit counts and assignment from a license object.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.O365
{
    /// <summary>
    /// Contains data about Office 365 license. Used to serialize
    /// data passed from client to server.
    /// </summary>
    public class O365LicenseInfo
    {
        private string skuPartNumber;
        private string displayName;
        private bool assigned;
        private int consumedUnits;
        private int totalUnits;

        /// <summary>
        /// Needed for deserialization of client data. On save, only SkuPartNumber and Assigned are
        /// read back.
        /// </summary>
        public O365LicenseInfo()
        {
        }

        /// <summary>
        /// Throws on null. Otherwise all values except Assigned come from license.Sku.
        /// </summary>
        public O365LicenseInfo(IAdmO365License license)
        {
            if (license == null)
            {
                throw new ArgumentNullException("license");
            }

            skuPartNumber = license.Sku.SkuPartNumber;
            displayName = license.Sku.DisplayName;
            consumedUnits = license.Sku.ConsumedUnits;
            totalUnits = license.Sku.TotalUnits;
            assigned = license.Assigned;
        }

        public string SkuPartNumber
        {
            get { return skuPartNumber; }
            set { skuPartNumber = value; }
        }

        public string DisplayName
        {
            get { return displayName; }
            set { displayName = value; }
        }

        public bool Assigned
        {
            get { return assigned; }
            set { assigned = value; }
        }

        public int ConsumedUnits
        {
            get { return consumedUnits; }
            set { consumedUnits = value; }
        }

        public int TotalUnits
        {
            get { return totalUnits; }
            set { totalUnits = value; }
        }
    }
}
