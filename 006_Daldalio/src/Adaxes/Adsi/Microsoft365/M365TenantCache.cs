/*
 * Keeps the tenants loaded from the CloudServicesO365 container in memory and refreshes them on a
 * one-shot timer that re-arms after each check. Reads go through tenantsSyncRoot: GetTenants
 * returns fresh copies with a sequence number, GetTenant serves a lazily built id map, and both
 * reload first when Reset has left the cache invalid. Each check reloads when the cache is invalid
 * or the change tracker reports newer data, otherwise it asks TenantCredentialManager to refresh.
 * A reload following a Reset of loaded data raises Change on the thread pool.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Daldalio.Adaxes.Utils.Security;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Utils;
using SystemLog = Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.Adsi.Microsoft365;

/// <summary>
/// Caches the data from the O365 container. Allows atomic (inside an instance) refreshing of the cached copies on
/// a configured timer interval using the dn-watcher.
/// </summary>
/// <seealso cref="IDisposable"/>
internal sealed class M365TenantCache : IDisposable, IM365TenantCache
{
    /// <summary>
    /// Checks run once a minute by default.
    /// </summary>
    public M365TenantCache() : this(TimeSpan.FromMinutes(1))
    {
    }

    public M365TenantCache(TimeSpan checkCacheInterval)
    {
        this.checkCacheInterval = checkCacheInterval;
        this.changesTracker = new DirectoryChangesTracker(BackendInfo.GetContainerPath("CloudServicesO365"),
            ["adm-O365Tenant", "adm-O365Sku", "adm-ActivityScopeItem"], true);
        this.tenants = new List<M365Tenant>(M365TenantManager.LoadTenantsFromDirectory());
        // A period of TimeSpan.Zero makes the timer fire once; CheckCacheUpToDate re-arms it, so
        // checks never overlap.
        checkCacheTimer = new Timer(CheckCacheUpToDate, null, this.checkCacheInterval, TimeSpan.Zero);
    }

    /// <summary>
    /// Performs cleanup for cache object.
    /// </summary>
    public void Dispose()
    {
        // The flag is set under the lock the callback reads, so no re-arm happens after this
        // point; repeated calls return early.
        lock (disposedSyncRoot)
        {
            if (disposed)
            {
                return;
            }
            disposed = true;
        }
        var countdownEvent = new ManualResetEvent(false);
        using (countdownEvent)
        {
            // The handle is signalled once the timer is disposed and running callbacks finish, but
            // the wait is capped at one second, so Dispose may return while a check is still
            // running.
            checkCacheTimer.Dispose(countdownEvent);
            countdownEvent.WaitOne(disposeWaitInterval);
        }
    }

    #region IM365TenantCache Members

    public event EventHandler Change;

    public int UpdateSequenceNumber
    {
        get
        {
            lock (tenantsSyncRoot)
            {
                // While invalid it reports the number the next reload will produce. Example: at 4,
                // Reset makes this return 5, and ReloadData then sets 5, so callers see the change
                // before any reload.
                if (tenants == null)
                {
                    // increment only on next reload
                    return updateSequenceNumber + 1;
                }
                return updateSequenceNumber;
            }
        }
    }

    public M365Tenant[] GetTenants()
    {
        return GetTenants(out _);
    }

    /// <summary>
    /// The sequence number is read in the same lock as the copy, so it matches the returned data;
    /// callers get copies and cannot alter cached instances.
    /// </summary>
    public M365Tenant[] GetTenants(out int updateSequenceNumberArg)
    {
        lock (tenantsSyncRoot)
        {
            if (tenants == null)
            {
                ReloadData();
            }
            updateSequenceNumberArg = updateSequenceNumber;
            return CreateResultArray(tenants);
        }
    }

    public M365Tenant GetTenant(Guid tenantId)
    {
        lock (tenantsSyncRoot)
        {
            if (tenants == null)
            {
                ReloadData();
            }
            if (tenantsMap == null)
            {
                // Built lazily; with duplicate ids the first tenant in list order wins.
                tenantsMap = new Dictionary<Guid, M365Tenant>(tenants.Count);
                foreach (M365Tenant tenant in tenants)
                {
                    if (!tenantsMap.ContainsKey(tenant.Id))
                    {
                        tenantsMap.Add(tenant.Id, tenant);
                    }
                }
            }
            M365Tenant tenantInCache;
            // Returns the cached instance itself, not a copy as GetTenants does; null when the id
            // is unknown.
            return tenantsMap.TryGetValue(tenantId, out tenantInCache) ? tenantInCache : null;
        }
    }

    /// <summary>
    /// Resets all the cached data.
    /// </summary>
    public void Reset()
    {
        lock (tenantsSyncRoot)
        {
            if (tenants != null)
            {
                // Change is scheduled only if data had been loaded, so resetting an already
                // invalid cache adds no event.
                fireChangeOnNextReload = true;
            }
            tenants = null;
            tenantsMap = null;
            changesTracker.Reset();
        }
    }

    #endregion IM365TenantCache Members

    private static M365Tenant[] CreateResultArray(List<M365Tenant> tenants)
    {
        var result = new M365Tenant[tenants.Count];
        for (int i = 0; i < tenants.Count; i++)
        {
            result[i] = new M365Tenant(tenants[i]);
        }
        return result;
    }

    /// <summary>
    /// Callers hold tenantsSyncRoot; every reload bumps the sequence number and drops the id map.
    /// </summary>
    private void ReloadData()
    {
        changesTracker.Reload();
        tenants = new List<M365Tenant>(M365TenantManager.LoadTenantsFromDirectory());
        tenantsMap = null;
        updateSequenceNumber++;
        if (fireChangeOnNextReload)
        {
            fireChangeOnNextReload = false;
            // The event is raised on the thread pool, outside tenantsSyncRoot, and any handler
            // exception is swallowed.
            System.Threading.ThreadPool.QueueUserWorkItem(_ =>
                {
                    try
                    {
                        OnChange();
                    }
                    catch (Exception)
                    {
                    }
                    // ignore all exceptions with this queue
                });
        }
    }

    /// <summary>
    /// A callback called by a timer to check whether the cache needs
    /// to be updated (due to the directory objects are changed).
    /// </summary>
    /// <param name="state">The timer state (not used).</param>
    private void CheckCacheUpToDate(object state)
    {
        bool shouldStop = false;
        try
        {
            lock (disposedSyncRoot)
            {
                shouldStop = disposed;
                if (shouldStop)
                {
                    return; // stop cache check
                }
            }

            bool dataReloaded = false;
            lock (tenantsSyncRoot)
            {
                if (tenants == null)
                {
                    ReloadData();
                    dataReloaded = true;
                }
            }
            // The tracker is queried outside the lock; only a stale result takes the lock again
            // for a reload.
            if (!dataReloaded && !changesTracker.IsUpToDate)
            {
                lock (tenantsSyncRoot)
                {
                    ReloadData();
                    dataReloaded = true;
                }
            }
            // Credentials are refreshed only on checks that did not reload tenants.
            if (!dataReloaded)
            {
                TenantCredentialManager.Instance.EnsureCacheIsUpToDate();
            }

            // schedule next check
            lock (disposedSyncRoot)
            {
                // The timer is re-armed only while not disposed, which ends the check chain after
                // Dispose.
                shouldStop = disposed;
                if (!shouldStop)
                {
                    checkCacheTimer.Change(checkCacheInterval, TimeSpan.Zero);
                }
            }
        }
        catch (Exception ex)
        {
            // Errors after disposal are not logged. The timer is re-armed after a failed check too.
            if (!shouldStop)
            {
                Logger.Log(1303,
                    new SystemLog.LogMessageOptions { Exception = ex });
            }

            lock (disposedSyncRoot)
            {
                if (!disposed)
                {
                    checkCacheTimer.Change(checkCacheInterval, TimeSpan.Zero);
                }
            }
        }
    }

    private void OnChange()
    {
        Change?.Invoke(this, EventArgs.Empty);
    }

    private bool disposed;

    private readonly object tenantsSyncRoot = new object();
    private int updateSequenceNumber; // protected by tenantsSyncRoot

    private List<M365Tenant> tenants; // null if cache is invalid
    private Dictionary<Guid, M365Tenant> tenantsMap; // null if cache is invalid
    /// <summary>
    /// Set by Reset and cleared by the next reload, which queues the Change event.
    /// </summary>
    private bool fireChangeOnNextReload;

    private readonly object disposedSyncRoot = new object();
    private readonly IDirectoryChangesTracker changesTracker;
    private readonly Timer checkCacheTimer;

    private readonly TimeSpan checkCacheInterval;

    /// <summary>
    /// Upper bound on how long Dispose waits for the timer.
    /// </summary>
    private static readonly TimeSpan disposeWaitInterval = TimeSpan.FromSeconds(1);
}
