/*
 * Pairs a SKU part number with a list of services. The list passed in is kept by reference and
 * exposed directly through Services, so changes made through either are shared.
 */
using Daldalio.Adaxes.Adsi.CloudServices;

namespace Daldalio.Adaxes.Adsi.Microsoft365;

internal class M365UserLicense
{
	private readonly string skuPartNumber;
	private readonly List<AdmM365Service> services;

	public M365UserLicense(string skuPartNumber, List<AdmM365Service> services)
	{
		this.skuPartNumber = skuPartNumber;
		this.services = services;
	}

	public string SkuPartNumber => this.skuPartNumber;

	public IList<AdmM365Service> Services => services;
}
