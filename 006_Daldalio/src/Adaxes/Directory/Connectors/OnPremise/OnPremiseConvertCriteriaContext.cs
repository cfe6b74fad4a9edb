/*
 * Supplies the on-premise side of criteria conversion: the directory type, property reads through
 * the on-premise connector, and search helpers used while converting criteria. The helpers run
 * subtree searches with a raw LDAP filter, find a foreign security principal by SID, list Azure AD
 * domains synced from the current domain, and resolve the DN of an object's on-premise sync
 * source. All helpers are virtual and can be overridden.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.Azure.Store;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Directory.Connectors.OnPremise {
    internal class OnPremiseConvertCriteriaContext : ConvertCriteriaContext {
        private readonly DirectoryType directoryType;

        public OnPremiseConvertCriteriaContext(string searchBaseDN, DirectoryType directoryType, SearchResultSourceSharedData sharedData)
            : base(searchBaseDN, sharedData) {

            this.directoryType = directoryType;
        }

        public override DirectoryType DirectoryType => directoryType;

        /// <summary>
        /// Each call uses a new operation context, so no state is shared between property reads.
        /// </summary>
        public override T[] GetPropertyValues<T>(AdsPath path, string property) {
            var context = new DirectoryConnectorOperationContext();
            return DirectoryConnectorProvider.Instance.OnPremiseConnector.GetPropertyValues<T>(path, property, context);
        }

        /// <summary>
        /// Returns an empty list when there is no current domain, when it is not on-premise, or
        /// when no Azure AD domains are managed. Otherwise each AzureADManagedDomain is kept if its
        /// backend store reports objects synced from the current domain's name. Entries of any
        /// other type are skipped, and each Azure domain costs one store query.
        /// </summary>
        public virtual IList<AzureADManagedDomain> GetAzureADDomainsSyncedWithCurrent() {
            var currentDomain = GetCurrentDomain();
            if (currentDomain == null) {
                return Array.Empty<AzureADManagedDomain>();
            }

            if (currentDomain.DirectoryType != DirectoryType.OnPremise) {
                return Array.Empty<AzureADManagedDomain>();
            }

            var azureDomains = ManagedDomainServices.GetManagedDomains(DirectoryType.AzureAD);
            if (azureDomains.Count == 0) {
                return Array.Empty<AzureADManagedDomain>();
            }

            var results = new List<AzureADManagedDomain>();
            foreach (var member in azureDomains) {
                if (member is not AzureADManagedDomain azureDomain) {
                    continue;
                }

                bool syncedWithCurrent = new AzureADObjectBackendStore(azureDomain).HasSyncedObjectsFromDomain(currentDomain.Name);

                if (syncedWithCurrent) {
                    results.Add(azureDomain);
                }
            }
            return results;
        }

        /// <summary>
        /// Returns null when the object is not found or has no on-premise sync source.
        /// </summary>
        public virtual string GetOnPremiseSyncSourceDN(string objectDN) {
            var result = FindObject(objectDN, new[] { "objectClass", "objectGuid" });
            if (result == null) {
                return null;
            }

            var obj = AdmObjectBinder.BindToObject(result);
            var source = obj.GetOnPremiseSyncSource();
            return source?.ObjectInfo.Path.DN;
        }

        public virtual IEnumerable<AdmSearchResult> FindObjects(string ldapFilter, string[] requiredAttributes) {
            // The search runs against the replica server that AdsiHelper picks for SearchBaseDN,
            // rooted at SearchBaseDN itself.
            var searchPath = new AdsPath(AdsiHelper.GetObjectReplicaServerName(new DN(SearchBaseDN)), SearchBaseDN);

            var filter = new AdvancedCriteriaItem {
                LdapFilter = ldapFilter
            };

            var criteria = new Criteria.Criteria();
            // The "*" type applies the raw filter to objects of any type.
            criteria.AddType("*", filter);

            return DirectorySearcherBuilder.Default(searchPath)
                .Scope(ADS_SCOPEENUM.ADS_SCOPE_SUBTREE)
                .Criteria(criteria)
                .PropertiesToLoad(requiredAttributes)
                .Build();
        }

        public virtual IEnumerable<AdmSearchResult> FindObjects(string ldapFilter, string[] requiredAttributes, ManagedDomain domain) {
            // Unlike the overload above, this addresses the domain by name and searches from its
            // default naming context.
            var searchPath = new AdsPath(domain.Name, domain.DefaultNamingContext);

            var filter = new AdvancedCriteriaItem {
                LdapFilter = ldapFilter
            };

            var criteria = new Criteria.Criteria();
            criteria.AddType("*", filter);

            return DirectorySearcherBuilder.Default(searchPath)
                .Scope(ADS_SCOPEENUM.ADS_SCOPE_SUBTREE)
                .Criteria(criteria)
                .PropertiesToLoad(requiredAttributes)
                .Build();
        }

        /// <summary>
        /// Limits the search to foreignSecurityPrincipal objects with the given objectSid. It
        /// returns the first result, or null when none is found.
        /// </summary>
        public virtual AdmSearchResult GetFsp(ManagedDomain domain, Sid sid, string[] requiredAttributes) {
            var filter = FilterBuilder.Create("objectSid", sid);
            var criteria = new Criteria.Criteria();
            criteria.AddType("foreignSecurityPrincipal", new AdvancedCriteriaItem { LdapFilter = filter });
            foreach (var result in DirectorySearcherBuilder.Default(domain).Scope(ADS_SCOPEENUM.ADS_SCOPE_SUBTREE).Criteria(criteria).PropertiesToLoad(requiredAttributes).Build()) {
                return result;
            }
            return null;
        }
    }
}
