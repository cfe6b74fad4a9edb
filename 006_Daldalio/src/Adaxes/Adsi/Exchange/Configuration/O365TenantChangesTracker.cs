/*
 * Reports whether the set of Exchange-enabled Office 365 tenants, or any tenant's credentials,
 * differ from the snapshot taken at construction. A directory tracker on adm-O365Tenant objects
 * acts as a cheap gate. Only when it is stale is the current tenant list fetched from the builder
 * and compared by Id and credentials.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Daldalio.Adaxes.Adsi.CloudServices.Office365;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.Configuration
{
    class O365TenantChangesTracker : ExchangeConfigurationChangesTracker
    {
        private DirectoryChangesTracker tenantsChangesTracker;        
        private Dictionary<Guid, O365Tenant> tenantsMap;
        private IExchangeConfigurationBuilder builder;

        public O365TenantChangesTracker(IList<O365Tenant> tenants, IExchangeConfigurationBuilder builder)
        {
            tenantsChangesTracker = new DirectoryChangesTracker(O365ConfigurationSettings.Instance.TopContainerPath,
                FilterBuilder.CreateObjectTypesFilter(new string[] { "adm-O365Tenant" }));

            // The first tenant with a given Id is kept, and later duplicates are skipped.
            tenantsMap = new Dictionary<Guid, O365Tenant>(tenants.Count);
            foreach (O365Tenant tenant in tenants)
            {
                if (!tenantsMap.ContainsKey(tenant.Id))
                {
                    tenantsMap.Add(tenant.Id, tenant);
                }
            }

            this.builder = builder;
        }

        public override bool HasChanged()
        {
            //check if tenants have changed
            if (!tenantsChangesTracker.IsUpToDate)
            {
                // Reloading makes a later call see the tracker as up to date again, so that call
                // returns false unless the directory changes once more.
                tenantsChangesTracker.Reload();
                IList<O365Tenant> curTenants = builder.GetTenantsWithExchange();
                
                if (curTenants.Count != tenantsMap.Count)
                    return true;

                foreach (O365Tenant curTenant in curTenants)
                {
                    O365Tenant cachedTenant;
                    if (!tenantsMap.TryGetValue(curTenant.Id, out cachedTenant))
                        return true;
                    // Credentials are compared only when both tenants have them. If exactly one
                    // tenant has credentials, that counts as a change, and if neither has them,
                    // nothing is compared.
                    if (curTenant.Credential != null && cachedTenant.Credential != null)
                    {
                        if (cachedTenant.Credential.UserName != curTenant.Credential.UserName ||
                            cachedTenant.Credential.Password != curTenant.Credential.Password)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (curTenant.Credential != null || cachedTenant.Credential != null)
                        {
                            return true;
                        }
                    }                    
                }                
            }
            return false;
        }
    }
}
