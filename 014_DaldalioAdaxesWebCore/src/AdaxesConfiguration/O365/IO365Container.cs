/*
 * Directory object that reports whether tenants exist and looks up SKU information by part number.
 */
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.O365
{
	public interface IO365Container : IDirectoryObject
	{
		bool HasTenants();
		bool HasTenantsWithExchange();
		O365SkuInfo[] GetSkus(string[] partNumbers);
	}
}
