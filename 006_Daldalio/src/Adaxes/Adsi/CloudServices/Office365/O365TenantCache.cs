/*
 * Caches the tenants read from the directory and hands out copies of them, along with an update
 * sequence number that grows by one on each reload after the initial load. A one-shot timer,
 * rearmed after every run whether it succeeded or failed, asks a change tracker whether tenant,
 * SKU or activity scope item objects under the top container changed. The cache reloads when the
 * tracker reports changes or when Reset has cleared the list. tenantsSyncRoot guards the list and
 * the counter; disposedSyncRoot guards the disposed flag so no run rearms the timer after Dispose.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
    internal sealed class O365TenantCache : IDisposable, IO365TenantCache
    {
        public O365TenantCache()
            : this(TimeSpan.FromMinutes(1))
        {
        }


        /// <summary>
        /// Loads the tenants synchronously, so directory errors surface from the constructor. The
        /// timer fires once after the interval with a zero period and is rearmed by each callback.
        /// </summary>
        public O365TenantCache(TimeSpan checkCacheInterval)
        {
            this.checkCacheInterval = checkCacheInterval;

            this.changesTracker = new DirectoryChangesTracker(
                O365ConfigurationSettings.Instance.TopContainerPath,
                FilterBuilder.CreateObjectTypesFilter(new string[] {
                    "adm-O365Tenant",
                    "adm-O365Sku",
                    "adm-ActivityScopeItem",
                    })
                );
            this.tenants = new List<O365Tenant>(O365TenantManager.LoadTenantsFromDirectory());
            this.checkCacheTimer = new Timer(this.CheckCacheUpToDate, null, this.checkCacheInterval, TimeSpan.Zero);  
        }


        /// <summary>
        /// Repeated calls return early. The flag is set under disposedSyncRoot before the timer is
        /// disposed, so a running callback won't rearm it. The wait for pending callbacks ends
        /// after at most one second.
        /// </summary>
        public void Dispose()
        {
            lock (this.disposedSyncRoot)
            {
                if (this.disposed)
                {
                    return;
                }

                this.disposed = true;
            }

            using (ManualResetEvent timerDisposedWaitHandle = new ManualResetEvent(false))
            {
                this.checkCacheTimer.Dispose(timerDisposedWaitHandle);
                timerDisposedWaitHandle.WaitOne(disposeWaitInterval);
            }
        }


        /// <summary>
        /// While Reset has cleared the list, reports the value the next reload will produce: after
        /// a reset at 4 this returns 5, and the reload in GetTenants then sets 5.
        /// </summary>
        public int UpdateSequenceNumber
        {
            get
            {
                lock (this.tenantsSyncRoot)
                {
                    if (this.tenants == null)
                    {
                        return this.updateSequenceNumber + 1;
                    }

                    return this.updateSequenceNumber;
                }
            }
        }


        public O365Tenant[] GetTenants()
        {
            int updateSequenceNumberArg;
            return GetTenants(out updateSequenceNumberArg);
        }


        /// <summary>
        /// Reloads synchronously if the list was cleared, and takes the sequence number and the
        /// copies under one lock so they describe the same load.
        /// </summary>
        public O365Tenant[] GetTenants(out int updateSequenceNumberArg)
        {
            lock (this.tenantsSyncRoot)
            {
                if (this.tenants == null)
                {
                    ReloadData();
                }

                updateSequenceNumberArg = this.updateSequenceNumber;
                return CreateResultArray(this.tenants);
            }
        }


        /// <summary>
        /// Drops the cached list and resets the tracker; the next GetTenants call or timer run
        /// reloads.
        /// </summary>
        public void Reset()
        {
            lock (tenantsSyncRoot)
            {
                this.tenants = null;
                this.changesTracker.Reset();
            }
        }


        /// <summary>
        /// Each tenant goes through the copy constructor, so callers changing Credential on their
        /// copies leave the cached tenants as they are.
        /// </summary>
        private static O365Tenant[] CreateResultArray(List<O365Tenant> tenants)
        {
            O365Tenant[] result = new O365Tenant[tenants.Count];
            for (int i = 0; i < tenants.Count; ++i)
            {
                result[i] = new O365Tenant(tenants[i]);
            }

            return result;
        }


        /// <summary>
        /// Callers hold tenantsSyncRoot.
        /// </summary>
        private void ReloadData()
        {
            this.changesTracker.Reload();
            this.tenants = new List<O365Tenant>(O365TenantManager.LoadTenantsFromDirectory());
            ++this.updateSequenceNumber;
        }


        /// <summary>
        /// Timer callback. Returns without rearming if already disposed. Otherwise it reloads when
        /// the list was cleared or the tracker reports changes, then rearms the timer. Any
        /// exception is logged unless disposal was seen, and the timer is rearmed if not disposed.
        /// </summary>
        private void CheckCacheUpToDate(object state)
        {
            bool disposedLocal = false;

            try
            {
                bool dataReloaded;

                lock (this.disposedSyncRoot)
                {
                    disposedLocal = this.disposed;
                    if (disposedLocal)
                    {
                        return;
                    }
                }

                dataReloaded = false;
                
                lock (this.tenantsSyncRoot)
                {
                    if (this.tenants == null)
                    {
                        ReloadData();
                        dataReloaded = true;
                    }
                }

                // The tracker is queried outside tenantsSyncRoot, so GetTenants callers aren't
                // blocked while the directory is checked.
                if (!dataReloaded && !this.changesTracker.IsUpToDate)
                {
                    lock (this.tenantsSyncRoot)
                    {
                        ReloadData();
                    }
                }

                lock (this.disposedSyncRoot)
                {
                    disposedLocal = this.disposed;
                    if (!disposedLocal)
                    {
                        // Rescheduled here after a check succeeds; a failed check is rescheduled
                        // in the catch block, so the timer keeps refreshing the cache.
                        this.checkCacheTimer.Change(this.checkCacheInterval, TimeSpan.Zero);
                    }
                }
            }
            catch (Exception ex)
            {                
                if (!disposedLocal)
                {
                    Exception continueTimerException = new BackgroundThreadException(Office365Strings.ErrorRefreshO365TenantCache, ex);
                    Logger.Log(MessageType.Error, continueTimerException);
                }

                lock (this.disposedSyncRoot)
                {
                    if (!this.disposed)
                    {
                        this.checkCacheTimer.Change(this.checkCacheInterval, TimeSpan.Zero);
                    }
                }
            }            
        }


        /// <summary>
        /// Upper bound on how long Dispose waits for a running callback.
        /// </summary>
        private static readonly TimeSpan disposeWaitInterval = TimeSpan.FromSeconds(1);

        private readonly object tenantsSyncRoot = new object();

        /// <summary>
        /// Starts at zero for the load in the constructor, which doesn't go through ReloadData.
        /// </summary>
        private int updateSequenceNumber;
        private List<O365Tenant> tenants;
        private IDirectoryChangesTracker changesTracker;

        private Timer checkCacheTimer;
        private readonly TimeSpan checkCacheInterval;
        private readonly object disposedSyncRoot = new object();
        private bool disposed;
    }
}
