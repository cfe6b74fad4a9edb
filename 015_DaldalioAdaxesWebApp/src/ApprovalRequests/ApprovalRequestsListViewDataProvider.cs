/*
 * Supplies approval-request rows to a list view and turns the raw GUID bytes in the requestor and
 * processed-by columns into user display objects. GetPropertyValues reads the base values and
 * collects GUIDs that are not yet cached. It looks them up with a cross-domain search and, if some
 * are still missing, in the deleted-objects container. It then writes the cached values back into
 * the columns. The per-instance cache is guarded by locking on the dictionary itself, while the
 * directory searches run outside that lock; the total count is supplied by the caller and only
 * decremented on removal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Utils;

namespace Daldalio.Adaxes.Web.App.ApprovalRequests
{
    public class ApprovalRequestsListViewDataProvider : PlainListViewDataProvider, IListViewTotalCountAware
    {
        private readonly IDisplayNameUtils formatUtils;
        /// <summary>
        /// Never recomputed from the directory; RemoveItems subtracts from it atomically.
        /// </summary>
        private int totalCount;
        /// <summary>
        /// Keyed by object GUID and kept for the provider's lifetime; entries are never removed, so
        /// each GUID is searched for at most once unless concurrent calls race.
        /// </summary>
        private readonly Dictionary<Guid, ApprovalRequestUserClientValue> usersInfoCache = new Dictionary<Guid, ApprovalRequestUserClientValue>();

        public ApprovalRequestsListViewDataProvider(IListItems listItems, int totalCount, IDirectoryObjectProvider directoryObjectProvider,
            IResourceProvider resourceProvider, IManagedDomainsUtils managedDomainsUtils, Func<IListItemValues> listItemValuesCreator, 
            IDisplayNameUtils formatUtils)
            : base(directoryObjectProvider, resourceProvider, managedDomainsUtils, listItemValuesCreator)
        {
            ExceptionHelper.ThrowIfNull(listItems, "listItems");
            ExceptionHelper.ThrowIfNull(formatUtils, "formatUtils");
            ListItems = listItems;
            this.totalCount = totalCount;
            this.formatUtils = formatUtils;
        }

        public int GetTotalCount()
        {
            return totalCount;
        }

        /// <summary>
        /// Base values come first, because the GUID columns must be read before they are
        /// overwritten with user objects in the final loop.
        /// </summary>
        public override IListItemValues[] GetPropertyValues(int[] itemIds, string[] propertyNames)
        {
            IListItemValues[] result = base.GetPropertyValues(itemIds, propertyNames);

            HashSet<Guid> idsToLoad = new HashSet<Guid>();

            // The lock only protects cache reads here; the HashSet is local, so the same GUID
            // found in many rows or in both columns is queued once.
            lock (usersInfoCache)
            {
                foreach (var itemVals in result)
                {
                    AddIdForLoad(idsToLoad, itemVals, "adm-ApprovalRequestorGuid");

                    AddIdForLoad(idsToLoad, itemVals, "adm-ProcessedByGuid");
                }
            }

            // No search runs when every GUID is already cached or both columns are empty in all
            // rows.
            if (idsToLoad.Count > 0)
            {
                Criteria criteria = Criteria.Create(idsToLoad, "*");
                IDirectorySearcher searcher = this.DirectoryObjectProvider
                                                .GetWellKnownObject(WellKnownDirectoryObject.AdaxesRoot)
                                                .As<ICrossDomainSearch>().FindInAllDomains();
                searcher.Criteria = criteria;
                // mail, userPrincipalName and sAMAccountName feed BuildUserLogonName, and
                // objectGuid is needed to key the cache.
                var propsToLoad = new[] {
                    "userPrincipalName",
                    "mail", 
                    "sAMAccountName",
                    "objectGuid",
                    "objectClass"
                };

                AdmSearchResult[] searchResults = searcher.ExecuteAsSearchResults(propsToLoad);

                AddUserInfoToCache(searchResults);

                // some users may have been deleted, so search in deleted objects container
                // so we don't search lots of objects again in a cross-domains search
                if (searchResults.Length < idsToLoad.Count)
                {
                    IDirectorySearcher deletedSearcher = this.DirectoryObjectProvider
                                    .GetWellKnownObject(WellKnownDirectoryObject.ToolsDeletedObjects)
                                    .FindChildObject(recursive: true);
                    deletedSearcher.Criteria = criteria;

                    // Only GUID and class are loaded here, so deleted users get a null logon name
                    // from BuildUserLogonName and are shown by display name only.
                    AdmSearchResult[] deletedSearchResults = deletedSearcher.ExecuteAsSearchResults(
                        new []{ "objectGuid", "objectClass" });

                    AddUserInfoToCache(deletedSearchResults);
                }
            }

            // GUIDs found by neither search have no cache entry, so those columns keep their raw
            // byte arrays.
            lock (usersInfoCache)
            {
                foreach (var itemVals in result)
                {
                    SetUserValue(itemVals, "adm-ApprovalRequestorGuid");

                    SetUserValue(itemVals, "adm-ProcessedByGuid");
                }
            }

            return result;
        }

        public override void RemoveItems(int[] itemIds)
        {
            if (itemIds == null)
                throw new ArgumentNullException("itemIds");

            base.RemoveItems(itemIds);

            // Interlocked keeps concurrent removals from losing updates. The count drops by the
            // number of ids passed, with no check that they existed and no floor: 10 with 3 ids
            // gives 7.
            Interlocked.Add(ref totalCount, -itemIds.Length);
        }

        private void AddIdForLoad(HashSet<Guid> ids, IListItemValues itemValues, string attributeName)
        {
            object guidObj = itemValues.GetColumnValue(attributeName);

            if (guidObj == null)
                return;

            // Expects the column to hold a 16-byte array; the Guid constructor throws on any other
            // length.
            Guid guid = new Guid((byte[])guidObj);

            if (!usersInfoCache.ContainsKey(guid))
            {
                ids.Add(guid);
            }
        }

        private void SetUserValue(IListItemValues itemValues, string attributeName)
        {
            object objGuid = itemValues.GetColumnValue(attributeName);

            if (objGuid == null)
                return;

            Guid guid = new Guid((byte[])objGuid);

            ApprovalRequestUserClientValue userInfo;
            // On a cache miss the column is left unchanged.
            if (usersInfoCache.TryGetValue(guid, out userInfo))
            {
                itemValues.SetColumnValue(attributeName, userInfo);
            }
        }

        private void AddUserInfoToCache(AdmSearchResult[] searchResults)
        {
            lock (usersInfoCache)
            {
                foreach (var searchResult in searchResults)
                {
                    // Results lacking a DN or a GUID are skipped, since they can neither be
                    // displayed nor keyed.
                    string dn = searchResult.GetObjectDN();

                    if (string.IsNullOrEmpty(dn))
                        continue;

                    Guid? guid = searchResult.GetObjectGuid();

                    if (!guid.HasValue)
                        continue;

                    DNDirectoryObjectKey key = null;
                    String logonName = null;
                    // Scheduled tasks get no object key and no logon name; only the display name
                    // built below is set for them.
                    bool isScheduledTask = StringComparer.OrdinalIgnoreCase.Equals(searchResult.ObjectType, 
                                            "adm-ScheduledTask");

                    if (!isScheduledTask)
                    {
                        key = new DNDirectoryObjectKey(dn);
                        logonName = BuildUserLogonName(searchResult, key.GetDN());
                    }

                    String typedDisplayName = formatUtils.ToDisplayString(new DN(dn), false);

                    ApprovalRequestUserClientValue userClientValue =
                        new ApprovalRequestUserClientValue(key, typedDisplayName, logonName, isScheduledTask);

                    // Two calls can search for the same GUID at once, because searches run outside
                    // the lock; the first entry added is kept and later duplicates are dropped.
                    if (!usersInfoCache.ContainsKey(guid.Value))
                        usersInfoCache.Add(guid.Value, userClientValue);
                }
            }
        }

        private string BuildUserLogonName(AdmSearchResult searchResult, DN dn)
        {
            // Fallback order is mail, then userPrincipalName, then sAMAccountName. For example, an
            // account with no mail or UPN, sAMAccountName jdoe, and a DN whose domain resolves to
            // a managed domain with NetBIOS name CORP yields CORP\jdoe.
            string result = searchResult.GetPropertyValue<string>("mail", null);

            if (string.IsNullOrEmpty(result))
            {
                result = searchResult.GetPropertyValue<string>("userPrincipalName", null);
            }

            if (string.IsNullOrEmpty(result))
            {
                string sAMAccountName = searchResult.GetPropertyValue<string>("sAMAccountName", null);

                if (!String.IsNullOrEmpty(sAMAccountName))
                {
                    ManagedDomainDto domain = null;
                    string domainName = Transform.ExtractDomainNameFromDN(dn);
                    if (!String.IsNullOrEmpty(domainName))
                    {
                        domain = this.ManagedDomainsUtils.GetDomain(domainName);
                    }

                    if (domain != null)
                    {
                        StringBuilder sb = new StringBuilder(domain.NetbiosName);
                        sb.Append('\\');
                        sb.Append(sAMAccountName);
                        result = sb.ToString();
                    }
                    else
                    {
                        // When the DN has no domain part or the domain isn't managed, the bare
                        // sAMAccountName is used; if it is also empty, the result stays null or
                        // empty.
                        result = sAMAccountName;
                    }
                }
            }

            return result;
        }
    }
}
