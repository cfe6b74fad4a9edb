/*
 * Tracks client-side proxies by object URI through weak references, and periodically tells each
 * remote host which of its objects have lost their proxy. Deserialized object references call
 * Register to add entries. Initialize starts a one-shot timer whose callback scans the table,
 * groups entries by scheme and authority, sends the lease hash codes of collected proxies to that
 * host's sponsor manager, and drops the reported entries. Hosts that keep failing are tracked
 * separately so their entries are dropped after a grace period.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Remoting;
using Daldalio.Remoting.Lifetime;
using Daldalio.Remoting.Messaging;

namespace Daldalio.Adaxes.Remoting
{
    /// <summary>
    /// Keeps proxied objects alive when client registers that it is using these object.
    /// </summary>
    internal static class ClientLifetimeGuard
    {
        /// <summary>
        /// Keyed by full object URI compared ordinally; entries are removed only in
        /// ProcessExpiredItems.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ProxyData> objects =
            new ConcurrentDictionary<string, ProxyData>(StringComparer.Ordinal);

        /// <summary>
        /// Remote hosts that could not be updated, with the time of the first failure.
        /// </summary>
        private static readonly Dictionary<string, DateTime> problems = new Dictionary<string, DateTime>();

        /// <summary>
        /// Created disarmed, with infinite due time and period. Initialize and each callback set a
        /// single due time, so callbacks never overlap and the unsynchronized problems dictionary
        /// is touched by one callback at a time.
        /// </summary>
        private static readonly Timer timer = new Timer(TimerCallback, null, Timeout.Infinite, Timeout.Infinite);
        private static readonly TimeSpan timerPeriod = TimeSpan.FromSeconds(60.0);

        private static bool isInitialized;

        internal static void Initialize()
        {
            // A second call throws, so the timer is armed only once.
            if (isInitialized) throw new InvalidOperationException();

            timer.Change(timerPeriod, Timeout.InfiniteTimeSpan);
            isInitialized = true;
        }

        internal static void Register(IServiceProxy proxy)
        {
            var clientObjRef = proxy.ObjRef as ClientObjRef;
            if (clientObjRef == null) return;

            string uri = clientObjRef.Uri;
            int leaseHashCode = clientObjRef.LeaseHashCode;

            ProxyData proxyData;
            // The first registration for a URI wins. A later proxy for the same URI with the same
            // lease hash code only replaces a collected target; one with a different lease hash
            // code is ignored. If another thread adds the URI between the lookup and TryAdd, this
            // new entry is discarded.
            if (!objects.TryGetValue(uri, out proxyData))
            {
                proxyData = new ProxyData(proxy, leaseHashCode);
                objects.TryAdd(uri, proxyData);
            }
            else if (proxyData.LeaseHashCode == leaseHashCode)
            {
                proxyData.Update(proxy);
            }
        }

        private static void TimerCallback(object state)
        {
            try
            {
                ProcessExpiredItems();
            }
            finally
            {
                // Re-armed in finally so an exception from the scan does not stop later runs.
                timer.Change(timerPeriod, Timeout.InfiniteTimeSpan);
            }
        }

        private static void ProcessExpiredItems()
        {
            int itemsCount = 0;
            int itemsToRemoveCount = 0;
            var stopwatch = Stopwatch.StartNew();

            var remoteObjectsUri = new Dictionary<string, Dictionary<string, int>>(StringComparer.OrdinalIgnoreCase);
            foreach (var entry in objects)
            {
                itemsCount++;
                try
                {
                    var uri = new Uri(entry.Key);
                    if (string.IsNullOrEmpty(uri.Scheme) || string.IsNullOrEmpty(uri.Authority))
                    {
                        // skip wrong URIs
                        objects.TryRemove(entry.Key, out _);
                        continue;
                    }

                    string remoteObjUri = uri.Scheme + "://" + uri.Authority;

                    Dictionary<string, int> list;
                    if (!remoteObjectsUri.TryGetValue(remoteObjUri, out list))
                    {
                        list = new Dictionary<string, int>(StringComparer.Ordinal);
                        remoteObjectsUri.Add(remoteObjUri, list);
                    }

                    var proxyData = entry.Value;
                    // Every valid host gets a dictionary even with no dead entries, so each host
                    // is contacted on every run; only collected proxies are listed.
                    if (!proxyData.IsAlive)
                    {
                        // proxy object was unloaded by gargabe collector
                        list.Add(entry.Key, proxyData.LeaseHashCode);
                        itemsToRemoveCount++;
                    }
                }
                catch (UriFormatException)
                {
                    // skip wrong URIs
                    objects.TryRemove(entry.Key, out _);
                }
            }

            foreach (var kvp in remoteObjectsUri)
            {
                var remoteObjectUri = kvp.Key;
                var regKeys = kvp.Value;

                bool isFailed = false;
                try
                {
                    // The values sent are lease hash codes of the collected proxies, not URIs; an
                    // empty array is sent when none died.
                    int[] arrayRegKeys;
                    var count = regKeys.Keys.Count;
                    if (count == 0)
                    {
                        arrayRegKeys = Array.Empty<int>();
                    }
                    else
                    {
                        arrayRegKeys = new int[count];
                        regKeys.Values.CopyTo(arrayRegKeys, 0);
                    }

                    string path = remoteObjectUri + "/SponsorManager.rem";
                    RemotingClientProvider.Instance.GetRemoteObject<ISponsorManager>(path).SponsorKeeper.Update(arrayRegKeys);

                }
                catch (Exception e)
                {
                    isFailed = true;
                    var ex = new RemotingException(string.Format(CultureInfo.InvariantCulture,
                        RemotingStrings.ErrorFailedUpdatingSponsorManagerTemplate, remoteObjectUri), e);
                }

                // check results
                if (!isFailed)
                {
                    // After a successful report the reported entries are forgotten and any failure
                    // record for the host is cleared.
                    foreach (var key in regKeys.Keys)
                    {
                        objects.TryRemove(key, out _);
                    }

                    problems.Remove(remoteObjectUri);
                }
                else
                {
                    // The first failure time is kept, not refreshed, so the grace period counts
                    // from the first of a run of failures.
                    if (!problems.TryGetValue(remoteObjectUri, out var time))
                    {
                        time = DateTime.Now;
                        problems.Add(remoteObjectUri, time);
                    }

                    var pause = TimeSpan.FromMinutes(4);

                    // Until more than four minutes have passed since the first failure, the dead
                    // entries stay and are retried on each run; after that they are dropped
                    // unreported.
                    if (DateTime.Now - time > pause)
                    {
                        // remove the clients/sponsors
                        problems.Remove(remoteObjectUri);
                        foreach (var key in regKeys.Keys)
                        {
                            objects.TryRemove(key, out _);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Holds a weak reference so registration does not keep the proxy alive; IsAlive turning
        /// false is what marks the entry for reporting.
        /// </summary>
        private class ProxyData
        {
            readonly int leaseHashCode;
            readonly Utils.WeakReference<IServiceProxy> proxy;

            public ProxyData(IServiceProxy proxy, int leaseHashCode)
            {
                this.proxy = new Utils.WeakReference<IServiceProxy>(proxy);
                this.leaseHashCode = leaseHashCode;
            }

            public int LeaseHashCode
            {
                get { return leaseHashCode; }
            }

            public bool IsAlive
            {
                get
                {
                    IServiceProxy f;
                    return proxy.TryGetTarget(out f);
                }
            }

            /// <summary>
            /// This method replace target only if proxy has been unloaded.
            /// </summary>
            /// <param name="anotherProxy"></param>
            public void Update(IServiceProxy anotherProxy)
            {
                // Replaces only a collected target, so a live proxy is never swapped out.
                if (!proxy.TryGetTarget(out _)) // skip if the proxy gets gone in the meantime
                {
                    proxy.SetTarget(anotherProxy);
                }
            }
        }
    }
}
