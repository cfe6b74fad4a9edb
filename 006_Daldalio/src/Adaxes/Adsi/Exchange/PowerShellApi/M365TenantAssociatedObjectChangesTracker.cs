/*
 * Tells whether Microsoft 365 tenant configuration under a base path has changed in a way that
 * matters, by combining two directory change trackers (tenant objects and activity scope items)
 * with a cached snapshot of each tenant's GUID, priority and scope item DNs. A scope item change
 * reports stale at once. A tenant change reports stale only when a fresh snapshot differs from the
 * cached one, so tenant edits that touch none of those three values are absorbed. Reload refreshes
 * the snapshot and both trackers, and Reset clears them. The snapshot reference is swapped under a
 * lock shared with the comparison.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Utils;

using IADs = Daldalio.Adaxes.Interop.Adsi.IADs;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;

internal class M365TenantAssociatedObjectChangesTracker : IDirectoryChangesTracker
{
    private readonly AdsPath baseObjectPath;
    private readonly IDirectoryChangesTracker tenantChangesTracker;
    private readonly IDirectoryChangesTracker scopeItemsChangesTracker;
    private readonly object cacheDataSyncRoot = new();
    /// <summary>
    /// Tenant snapshot sorted by ascending priority. It is null after Reset, which makes the next
    /// tenant comparison report a change until Reload runs.
    /// </summary>
    private M365TenantInfo[] cacheData;

    public M365TenantAssociatedObjectChangesTracker(AdsPath baseObjectPath)
    {
        this.baseObjectPath = baseObjectPath;
        tenantChangesTracker = new DirectoryChangesTracker(
            baseObjectPath, ["adm-O365Tenant"], true);
        scopeItemsChangesTracker = new DirectoryChangesTracker(
            baseObjectPath, ["adm-ActivityScopeItem"], true);
        cacheData = ReadCacheData();
    }

    public bool IsUpToDate
    {
        get
        {
            // Any scope item change counts, with no snapshot comparison.
            if (!scopeItemsChangesTracker.IsUpToDate) { return false; }
            if (!tenantChangesTracker.IsUpToDate)
            {
                // Reloading here lets a tenant change whose snapshot turns out equal be absorbed,
                // so it is not reported again on the next check.
                tenantChangesTracker.Reload();
                if (!IsTenantDataUpToDate())
                {
                    // On a real difference, Reset keeps the tenant tracker from staying in its
                    // reloaded state while cacheData still holds the old snapshot. The caller's
                    // Reload then refreshes both.
                    tenantChangesTracker.Reset();
                    return false;
                }
            }

            return true;
        }
    }

    public void Reload()
    {
        M365TenantInfo[] newCacheData = ReadCacheData();
        scopeItemsChangesTracker.Reload();
        tenantChangesTracker.Reload();

        // Published under the same lock that IsTenantDataUpToDate takes to read it.
        lock (cacheDataSyncRoot) { cacheData = newCacheData; }
    }

    public void Reset()
    {
        scopeItemsChangesTracker.Reset();
        tenantChangesTracker.Reset();

        lock (cacheDataSyncRoot) { cacheData = null; }
    }

    private bool IsTenantDataUpToDate()
    {
        M365TenantInfo[] newCacheData = ReadCacheData();
        M365TenantInfo[] oldCacheData;
        lock (cacheDataSyncRoot) { oldCacheData = cacheData; }

        if (oldCacheData == null) { return false; }

        // A tenant added or removed shows up as a length difference.
        if (newCacheData.Length != oldCacheData.Length) { return false; }

        // Comparison is by index, which relies on ReadCacheData sorting both arrays by priority.
        for (int i = 0; i < newCacheData.Length; i++)
        {
            if (!M365TenantInfo.AreEqual(newCacheData[i], oldCacheData[i])) { return false; }
        }

        return true;
    }

    private M365TenantInfo[] ReadCacheData()
    {
        DirectorySearcher directorySearcher = DirectorySearcherBuilder.Default(baseObjectPath)
            .AddPropertiesToLoad("adm-O365TenantGuid", "adm-Priority", "adm-ActivityScopeItems")
            .Criteria(new Criteria().AddType("adm-O365Tenant"))
            .Build();

        var tenantInfos = new List<M365TenantInfo>();
        foreach (AdmSearchResult searchResult in directorySearcher)
        {
            tenantInfos.Add(new M365TenantInfo(searchResult));
        }
        // Sorting gives both snapshots a shared order; e.g. tenants read with priorities 5, 1, 3
        // are stored as 1, 3, 5.
        tenantInfos.Sort(new M365TenantInfoComparer());

        return tenantInfos.ToArray();
    }

    private class M365TenantInfo
    {
        private readonly Guid tenantId;
        private readonly int priority;
        private readonly HashSet<string> scopeItemDNs;

        public M365TenantInfo(AdmSearchResult searchResult)
        {
            // Missing attributes leave Guid.Empty and priority 0, and these still compare normally
            // in AreEqual.
            if (searchResult.Properties.Contains("adm-O365TenantGuid"))
            {
                tenantId = new Guid((byte[])searchResult.Properties["adm-O365TenantGuid"].Value);
            }
            if (searchResult.Properties.Contains("adm-Priority"))
            {
                priority = (int)searchResult.Properties["adm-Priority"].Value;
            }
            // DNs match without regard to case, and SetEquals in AreEqual ignores order, so
            // reordered adm-ActivityScopeItems values don't count as a change.
            scopeItemDNs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            if (searchResult.Properties.Contains("adm-ActivityScopeItems"))
            {
                foreach (string scopeItemDN in searchResult.Properties["adm-ActivityScopeItems"].Values)
                {
                    scopeItemDNs.Add(scopeItemDN);
                }
            }
        }

        public int Priority => priority;

        public static bool AreEqual(M365TenantInfo x, M365TenantInfo y)
        {
            return x.tenantId == y.tenantId
                && x.priority == y.priority
                && x.scopeItemDNs.SetEquals(y.scopeItemDNs);
        }
    }

    private class M365TenantInfoComparer : Comparer<M365TenantInfo>
    {
        public override int Compare(M365TenantInfo x, M365TenantInfo y)
        {
            // Null entries sort first, then tenants by ascending priority.
            if (x == null && y == null) { return 0; }
            if (x == null) { return -1; }
            if (y == null) { return 1; }

            return x.Priority.CompareTo(y.Priority);
        }
    }
}
