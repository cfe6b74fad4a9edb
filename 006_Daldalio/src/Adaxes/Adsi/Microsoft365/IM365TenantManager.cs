/*
 * Manages Microsoft 365 tenants: checks and registers them under a container, reads and sets
 * tenant credentials, reloads tenant data, and finds the tenant associated with a directory
 * object. Cache exposes the IM365TenantCache, and CreateAssociatedObjectChangesTracker gives a
 * tracker for directory changes.
 */
#nullable enable
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Security;

namespace Daldalio.Adaxes.Adsi.Microsoft365;

internal interface IM365TenantManager
{
    IM365TenantCache Cache { get; }
    bool HasTenants();
    void EnsureCanRegisterTenant(IADsContainer m365Container);
    IList<M365Tenant> GetRegisteredTenants();
    M365Tenant? GetAssociatedTenant(IAdmObject admObject);
    /// <summary>
    /// RegisterTenant and SetTenantCredential both take a checkOnly flag, so the same call path
    /// serves both a check and a real change.
    /// </summary>
    IAdmM365Tenant RegisterTenant(IADsContainer m365Container, IAdmM365TenantRegistrationParams registrationParams, bool checkOnly);
    IAdmM365TenantCredential? GetTenantCredential(IAdmObject tenantAdmObject);
    void SetTenantCredential(IAdmObject tenantAdmObject, IAdmM365TenantCredential? newAdmCredential, bool checkOnly);
    void ReloadTenantData(IAdmObject tenantAdmObject);
    /// <summary>
    /// Despite the Async suffix this returns void, so callers can neither await it nor observe when
    /// it finishes or whether it failed.
    /// </summary>
    void ReloadTenantsDataAsync();
    IDirectoryChangesTracker CreateAssociatedObjectChangesTracker();
}
