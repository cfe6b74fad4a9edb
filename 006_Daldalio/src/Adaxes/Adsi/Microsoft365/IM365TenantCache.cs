/*
 * Tenant cache that raises Change and keeps an update sequence number; the out overload returns
 * tenants together with that number.
 */
#nullable enable
using System;

namespace Daldalio.Adaxes.Adsi.Microsoft365;

internal interface IM365TenantCache
{
    event EventHandler? Change;

    int UpdateSequenceNumber { get; }

    M365Tenant[] GetTenants();
    M365Tenant[] GetTenants(out int updateSequenceNumberArg);

    M365Tenant? GetTenant(Guid tenantId);
    void Reset();
}
