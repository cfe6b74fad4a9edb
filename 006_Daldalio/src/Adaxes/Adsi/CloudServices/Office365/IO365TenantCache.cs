/*
 * Contract for a tenant cache that returns its tenants together with an update sequence number.
 */
namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
	internal interface IO365TenantCache
	{
		int UpdateSequenceNumber { get; }

		O365Tenant[] GetTenants();

		O365Tenant[] GetTenants(out int updateSequenceNumberArg);

		void Reset();
	}
}
