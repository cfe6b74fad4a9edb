/*
 * Immutable record of one license SKU for an object: whether it is assigned, and its consumed and
 * total units, stored as given without checking that consumed stays within total.
 */
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.O365;

namespace Daldalio.Adaxes.Web.Core.Directory.O365
{
	public class O365LicenseInfo
	{
		private O365SkuInfo sku;
		private bool assigned;
		private int consumedUnits;
		private int totalUnits;

		public O365LicenseInfo(O365SkuInfo sku, bool assigned,
			int consumedUnits, int totalUnits)
			=> (this.sku, this.assigned, this.consumedUnits, this.totalUnits) =
				(sku, assigned, consumedUnits, totalUnits);

		public O365SkuInfo Sku => this.sku;

		public bool Assigned => this.assigned;

		public int ConsumedUnits => this.consumedUnits;

		public int TotalUnits => this.totalUnits;
	}
}
