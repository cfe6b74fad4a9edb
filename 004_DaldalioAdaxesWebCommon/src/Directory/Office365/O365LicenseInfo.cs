/*
 * Pairs one SKU with whether the user has it assigned and with consumed and total unit counts, all
 * fixed at construction.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Office365
{
    /// <summary>
    /// License properties for directory API.
    /// </summary>
    public class O365LicenseInfo
    {
        private O365SkuInfo sku;
        private bool assigned;
        /// <summary>
        /// Stored as given; nothing here checks that ConsumedUnits stays within TotalUnits or that
        /// either count is non-negative.
        /// </summary>
        private int consumedUnits;
        private int totalUnits;
        public O365LicenseInfo(O365SkuInfo sku, bool assigned, int consumedUnits, int totalUnits)
        {
            this.sku = sku;
            this.assigned = assigned;
            this.consumedUnits = consumedUnits;
            this.totalUnits = totalUnits;
        }

        public O365SkuInfo Sku { get { return this.sku; } }
        public bool Assigned { get { return this.assigned; } }
        public int ConsumedUnits { get { return this.consumedUnits; } }
        public int TotalUnits { get { return this.totalUnits; } }
    }
}
