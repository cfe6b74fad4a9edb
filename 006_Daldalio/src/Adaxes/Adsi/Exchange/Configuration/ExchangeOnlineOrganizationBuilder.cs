/*
 * Prepares Exchange Online organization data from either an M365 tenant or an Azure AD managed
 * domain. From a tenant, the DN comes from the tenant's initial domain, both GUID and tenant ID
 * are the tenant's ID, and the description is read by binding to the tenant's directory object.
 * From a domain, the DN is the domain's default naming context, and the domain GUID serves as GUID
 * and tenant ID. No description is read.
 */
using System;

using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

#nullable enable

namespace Daldalio.Adaxes.Adsi.Exchange.Configuration;

internal class ExchangeOnlineOrganizationBuilder : ExchangeOrganizationBuilder
{
    public ExchangeOnlineOrganizationBuilder(M365Tenant tenant) : base(GetTenantDN(tenant))
    {
        ObjectGuid = tenant.Id;
        displayName = tenant.Name;
        tenantId = tenant.Id;
        azureDomainName = tenant.GetInitialDomain();
        // This bind reaches the directory, so building from a tenant can fail or be slow when the
        // tenant object can't be reached.
        IAdmObject tenantObj = AdmObjectBinder.BindToObject(tenant.BuildPathForDirectoryObject(), null, false, null);
        Description = AdsiHelper.GetAttributeValue<string>(tenantObj, "description", null, false);
    }

    public ExchangeOnlineOrganizationBuilder(AzureADManagedDomain domain) : base(GetDomainDN(domain))
    {
        ObjectGuid = domain.Guid;
        displayName = domain.TenantName;
        tenantId = domain.Guid;
        azureDomainName = domain.Name;
    }

    /// <summary>
    /// The readonly fields keep their defaults here: null strings and an empty tenant ID.
    /// </summary>
    public ExchangeOnlineOrganizationBuilder()
    {
    }

    public override ExchangeOrganization BuildObject() => new ExchangeOnlineOrganization(this);

    public string DisplayName => displayName;

    public Guid TenantId => tenantId;

    public string AzureDomainName => azureDomainName;

    private static DN GetTenantDN(M365Tenant tenant)
    {
        // The DN is the default naming context made from the tenant's initial domain name.
        return new DN(Transform.CreateDefaultNamingContext(tenant.GetInitialDomain()));
    }

    private static DN GetDomainDN(AzureADManagedDomain domain)
    {
        return new DN(domain.DefaultNamingContext);
    }

    private readonly string displayName;
    private readonly Guid tenantId;
    private readonly string azureDomainName;
}
