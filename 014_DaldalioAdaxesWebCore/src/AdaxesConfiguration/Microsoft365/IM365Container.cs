using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Microsoft365
{
	/// <summary>
	/// The service's Microsoft 365 container: its tenants, their licenses and associated domains.
	/// </summary>
	public interface IM365Container : IDirectoryObject
	{
		bool HasTenants();

		bool HasTenantsWithExchange();

		M365LicensesInfoDto GetAllLicensesInfo();

		string[] GetAllAssociatedDomains();

		M365LicensesInfoDto GetTenantLicensesInfo(DNDirectoryObjectKey tenantId);
	}
}
