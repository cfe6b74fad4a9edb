/*
 * Immutable snapshot of one Microsoft 365 license: its SKU, whether it is assigned, and its
 * consumed and total unit counts, all set once in the constructor.
 */
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Microsoft365;

namespace Daldalio.Adaxes.Web.Core.Directory.Microsoft365
{
    public class M365LicenseInfo
    {
        private readonly M365SkuInfo sku;
        private readonly bool assigned;
        private readonly int consumedUnits;
        private readonly int totalUnits;


        public M365LicenseInfo(M365SkuInfo sku, bool assigned, int consumedUnits, int totalUnits)
        {
            this.sku = sku;
            this.assigned = assigned;
            this.consumedUnits = consumedUnits;
            this.totalUnits = totalUnits;
        }


        public M365SkuInfo Sku => sku;


        public bool Assigned => assigned;


        /// <summary>
        /// Both counts are stored as given; nothing ties consumed units to the total.
        /// </summary>
        public int ConsumedUnits => consumedUnits;

        public int TotalUnits => totalUnits;
    }
}
