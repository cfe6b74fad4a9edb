/*
 * Refreshes stored Microsoft 365 tenant data as a thread-pool task. Execute gathers the tenants,
 * skips any without a credential, and for each of the others binds its directory object and hands
 * it to the tenant manager to reload.
 */
using Daldalio.Adaxes.Utils;
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Utils.SystemLog;
using Task = Daldalio.Adaxes.Utils.Task;

namespace Daldalio.Adaxes.Adsi.Microsoft365;

internal class UpdateM365TenantInfoTask : Task
{
    private readonly M365Tenant tenant;

    private const string taskName = "Update Microsoft 365 Tenant Info";
    
    public UpdateM365TenantInfoTask() { }
    public UpdateM365TenantInfoTask(M365Tenant tenant)
    {
        this.tenant = tenant;
    }

    public override TaskExecutionMode ExecutionMode => TaskExecutionMode.ThreadPool;
    
    public override void Execute()
    {
        IList<M365Tenant> tenants = GetTenantsForUpdate();
        if (tenants.IsNullOrEmpty())
            return;

        foreach (M365Tenant tenant in tenants)
        {
            if (tenant.Credential is null)
                continue;

            UpdateTenantInfo(tenant);
        }
    }

    public override string ToString() => taskName;

    private IList<M365Tenant> GetTenantsForUpdate()
    {
        // A tenant given to the constructor limits the run to that one tenant; otherwise every
        // tenant registered with the manager is refreshed.
        if (tenant != null)
        {
            return new List<M365Tenant> { tenant };
        }

        return M365TenantManager.Instance.GetRegisteredTenants();
    }

    private static void UpdateTenantInfo(M365Tenant tenant)
    {
        try
        {
            IAdmObject tenantAdObject = AdmObjectBinder.BindToObject(tenant.BuildPathForDirectoryObject());
            M365TenantManager.Instance.ReloadTenantData(tenantAdObject);
        }
        catch (Exception ex)
        {
            // Errors are logged per tenant rather than rethrown, so one failing tenant does not
            // stop the loop in Execute from updating the rest.
            Logger.Log(1301, tenant.Name, new LogMessageOptions { Exception = ex });
        }
    }
}
