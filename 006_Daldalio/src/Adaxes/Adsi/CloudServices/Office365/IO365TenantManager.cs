/*
 * Contract for managing registered Office 365 tenants: it checks for and registers tenants in a
 * container, finds the tenant associated with an object, sets or only checks tenant credentials,
 * reloads tenant data synchronously or asynchronously, and exposes the tenant cache and a change
 * tracker.
 */
using System.Collections.Generic;
using System.Net;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
	internal interface IO365TenantManager
	{
		IO365TenantCache Cache { get; }

		bool HasTenants();

		void EnsureCanRegisterTenant(IADsContainer office365Container);

		IList<O365Tenant> GetRegisteredTenants();

		O365Tenant GetAssociatedTenant(IAdmObject admObject);

		IAdmO365Tenant RegisterTenant(IADsContainer office365Container, NetworkCredential credential);

		void SetTenantCredential(IAdmObject tenantAdmObject, NetworkCredential newCredential, bool checkOnly);

		void ReloadTenantData(IAdmObject tenantAdmObject);

		void ReloadTenantsDataAsync();

		IDirectoryChangesTracker CreateAssociatedObjectChangesTracker();
	}
}
