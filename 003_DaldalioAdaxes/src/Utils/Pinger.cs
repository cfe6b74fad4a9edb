/*
 * Ranks hosts by measured ICMP round-trip time, keeping one shared cache of ping results that a
 * background thread fills in. Callers hand over a list of items plus a converter that turns each
 * item into a host name or address. Enqueue adds unseen hosts and wakes the thread, GetBestHost
 * picks the fastest responder, and SortByQuality orders an array from fastest to unreachable. The
 * thread re-pings each entry once it is more than five minutes old, and readers of a reply block
 * for up to ten seconds while the first ping of that host is still pending.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Net.NetworkInformation;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Diagnostics;


namespace Daldalio.Adaxes.Utils
{
    /// <summary>
    /// The constructor starts the ping thread at once, so each new instance, including the static
    /// one, owns its own background thread.
    /// </summary>
    internal sealed class Pinger : IPinger
    {
        /// <summary>
        /// Holds one host's latest ping result or error, with a monitor that lets readers wait for
        /// the first result.
        /// </summary>
        private sealed class PingInfo
        {
            private readonly string destination;
            private readonly object replySyncRoot = new object();
            private Exception error;
            private PingReply reply;
            /// <summary>
            /// Stored as a file-time long so it can be written atomically with Interlocked; 0 means
            /// no ping has finished yet.
            /// </summary>
            private long lastUpdateTime;

            public PingInfo(string hostNameOrAddress)
            {
                ExceptionHelper.ThrowIfNullOrEmpty(hostNameOrAddress, "hostNameOrAddress");

                this.destination = hostNameOrAddress;
            }

            /// <summary>
            /// True when the host was never pinged or its last result is older than
            /// ItemRefreshThreshold, for example a ping finished 6 minutes ago against a 5-minute
            /// threshold.
            /// </summary>
            public bool IsPingRequired
            {
                get
                {
                    if (LastUpdateTime == DateTime.MinValue ||
                        DateTime.Now.Subtract(LastUpdateTime) > ItemRefreshThreshold)
                    {
                        return true;
                    }
                    return false;
                }
            }

            public PingReply Reply
            {
                get
                {
                    lock (replySyncRoot)
                    {
                        if (reply == null && Error == null)
                        {
                            // A single Wait is used with no loop. PulseAll in the setter or in Ping
                            // wakes the readers, and on a timeout the null is returned.
                            Monitor.Wait(replySyncRoot, TimeSpan.FromSeconds(10));
                        }
                        return reply;
                    }
                }

                // Pulses under the same lock the getter waits on, so every blocked reader wakes as
                // soon as a reply is stored.
                private set
                {
                    lock (replySyncRoot)
                    {
                        reply = value;
                        Monitor.PulseAll(replySyncRoot);
                    }
                }
            }

            private DateTime LastUpdateTime
            {
                // A stored value of 0 maps to DateTime.MinValue, which IsPingRequired treats as
                // never pinged.
                get
                {
                    long fileTime = lastUpdateTime;
                    if (fileTime == 0)
                    {
                        return DateTime.MinValue;
                    }
                    return DateTime.FromFileTime(fileTime);
                }

                set
                {
                    long fileTime = value.ToFileTime();
                    Interlocked.Exchange(ref lastUpdateTime, fileTime);
                }
            }

            private string Destination
            {
                get { return destination; }
            }

            private Exception Error
            {
                get { return error; }
                set
                {
                    Interlocked.Exchange(ref error, value);
                }
            }

            [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
            public void Ping()
            {
                // Sends one echo per call and does not retry; a failure only records the exception
                // until the next refresh.
                Ping p = new Ping();
                try
                {
                    // 500 ms timeout. On an exception Reply is never set, so waiting readers are
                    // woken here and later reads do not wait.
                    Reply = p.Send(destination, 500);
                }
                catch (Exception e)
                {
                    Error = e;
                    lock (replySyncRoot)
                    {
                        Monitor.PulseAll(replySyncRoot);
                    }
                }
                finally
                {
                    // The timestamp is set in finally, so a failed ping also counts as fresh and
                    // is not retried for another five minutes.
                    p.Dispose();
                    LastUpdateTime = DateTime.Now;
                }
            }

            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat(CultureInfo.CurrentCulture, "Host: {0} ", Destination);
                if (Reply != null)
                {
                    sb.AppendFormat(CultureInfo.CurrentCulture, "Reply address: {0} ", Reply.Address);
                    sb.AppendFormat(CultureInfo.CurrentCulture, "Status: {0} ", Reply.Status);
                    sb.AppendFormat(CultureInfo.CurrentCulture, "Roundtrip time: {0} ", Reply.RoundtripTime);
                }
                if (Error != null)
                {
                    sb.AppendFormat(CultureInfo.CurrentCulture, "Error: {0} ", Error.Message);
                }
                sb.AppendFormat(CultureInfo.CurrentCulture, "Last update: {0} ", LastUpdateTime.ToString("G", CultureInfo.CurrentCulture));
                return sb.ToString();
            }
        }

        /// <summary>
        /// Adapts CompareHostsByPingTime to Array.Sort by turning each item into its host string
        /// with the caller's converter.
        /// </summary>
        private class ItemsComparer<T> : IComparer<T>
        {
            private Pinger pinger;
            private Converter<T, string> converter;

            public ItemsComparer(Pinger pinger, Converter<T, string> converter)
            {
                this.pinger = pinger;
                this.converter = converter;
            }

            public int Compare(T x, T y)
            {
                string hostNameOrAddressX = converter(x);
                string hostNameOrAddressY = converter(y);
                return pinger.CompareHostsByPingTime(hostNameOrAddressX, hostNameOrAddressY);
            }
        }

        private static Pinger instance = new Pinger();
        /// <summary>
        /// Age after which a cached result is pinged again, which is five minutes.
        /// </summary>
        private static TimeSpan ItemRefreshThreshold = new TimeSpan(0, 5, 0);

        /// <summary>
        /// Synchronizes access to a 'pingInfo'.
        /// </summary>
        /// <seealso cref="pingThreadSyncRoot"/>
        private Dictionary<string, PingInfo> pingInfo = new Dictionary<string, PingInfo>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Background thread, so it does not keep the process alive on exit.
        /// </summary>
        private Thread pingThread;
        /// <summary>
        /// Used only as a signal: Enqueue pulses it and DoPinging waits on it when nothing needs
        /// pinging.
        /// </summary>
        private readonly object pingThreadSyncRoot = new object();
        /// <summary>
        /// Idle wait of 120000 ms, that is two minutes, between checks when no host is due.
        /// </summary>
        private const int RefreshHostsTime = 2 * 60 * 1000;
        /// <summary>
        /// Read by the ping loop at the top of each pass; 1 ends the loop.
        /// </summary>
        private int stopPingThread;

        public Pinger()
        {
            pingThread = new Thread(new ThreadStart(DoPinging));
            pingThread.IsBackground = true;
            pingThread.Start();
        }

        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Threading.Thread.Start")]
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId = "System.Threading.Thread.#ctor(System.Threading.ParameterizedThreadStart)")]
        public void Enqueue<T>(IEnumerable<T> items, Converter<T, string> converter)
        {
            if (items == null) { throw new ArgumentNullException("items"); }
            if (converter == null) { throw new ArgumentNullException("converter"); }

            // Null or empty host strings are dropped, and duplicates that differ only by case
            // collapse into one entry.
            HashSet<string> hosts = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (T item in items)
            {
                string hostNameOrAddress = converter(item);
                if (string.IsNullOrEmpty(hostNameOrAddress))
                {
                    continue;
                }
                hosts.Add(hostNameOrAddress);
            }

            bool newItemsAdded = false;
            // Existing entries are kept as they are, so re-enqueuing a host does not reset its
            // result or trigger an early ping.
            lock (pingInfo)
            {
                foreach (string hostNameOrAddress in hosts)
                {
                    if (!pingInfo.ContainsKey(hostNameOrAddress))
                    {
                        PingInfo info = new PingInfo(hostNameOrAddress);
                        pingInfo.Add(hostNameOrAddress, info);
                        newItemsAdded = true;
                    }
                }
            }
            // The ping thread is woken only when a new host was added, because known hosts follow
            // the normal refresh schedule.
            if (newItemsAdded)
            {
                lock (pingThreadSyncRoot)
                {
                    Monitor.Pulse(pingThreadSyncRoot);
                }
            }
        }

        public T GetBestHost<T>(IEnumerable<T> items, Converter<T, string> converter)
        {
            if (items == null) { throw new ArgumentNullException("items"); }
            if (converter == null) { throw new ArgumentNullException("converter"); }

            // The input is copied to a list so it is enumerated once more after Enqueue without
            // re-running a lazy source.
            List<T> hosts = items.ToList();
            Enqueue(hosts, converter);

            long? minPingTime = null;
            T bestHost = default(T);
            foreach (T host in hosts)
            {
                string hostNameOrAddress = converter(host);
                if (string.IsNullOrEmpty(hostNameOrAddress))
                {
                    continue;
                }

                PingInfo info;
                lock (pingInfo)
                {
                    // Skipped only if the host is missing, for example when its converter result
                    // was empty at enqueue time.
                    if (!pingInfo.TryGetValue(hostNameOrAddress, out info))
                    {
                        continue;
                    }
                }

                // Can block for up to ten seconds while this host's first ping is still pending.
                PingReply reply = info.Reply;
                if (reply != null &&
                    reply.Status == IPStatus.Success)
                {
                    // Strict comparison keeps the earliest host on ties: with round trips 30, 12
                    // and 12 ms the second host wins; if none replied successfully, default(T) is
                    // returned.
                    if (!minPingTime.HasValue || minPingTime.Value > reply.RoundtripTime)
                    {
                        minPingTime = reply.RoundtripTime;
                        bestHost = host;
                    }
                }
            }
            return bestHost;
        }

        public void SortByQuality<T>(T[] items, Converter<T, string> converter)
        {
            if (items == null) { throw new ArgumentNullException("items"); }
            if (converter == null) { throw new ArgumentNullException("converter"); }

            // Enqueue runs first so that each host has an entry before the comparer reads it.
            Enqueue(items, converter);

            ItemsComparer<T> comparer = new ItemsComparer<T>(this, converter);
            Array.Sort<T>(items, comparer);
        }

        /// <summary>
        /// Hosts that are unknown, unanswered or failed score long.MaxValue, so they sort after
        /// every host that replied; two such hosts compare equal.
        /// </summary>
        private int CompareHostsByPingTime(string x, string y)
        {
            PingInfo infoX = null, infoY = null;
            lock (pingInfo)
            {
                if (x != null)
                {
                    pingInfo.TryGetValue(x, out infoX);
                }
                if (y != null)
                {
                    pingInfo.TryGetValue(y, out infoY);
                }
            }

            long xVal = long.MaxValue;
            if (infoX != null)
            {
                // Reading Reply can wait up to ten seconds, so sorting an array with hosts not yet
                // pinged may block for that long.
                PingReply replyX = infoX.Reply;
                if (replyX != null && replyX.Status == IPStatus.Success)
                {
                    xVal = replyX.RoundtripTime;
                }
            }

            long yVal = long.MaxValue;
            if (infoY != null)
            {
                PingReply replyY = infoY.Reply;
                if (replyY != null && replyY.Status == IPStatus.Success)
                {
                    yVal = replyY.RoundtripTime;
                }
            }
            return xVal.CompareTo(yVal);
        }

        [DebuggerStepThrough]
        private void DoPinging()
        {
            while (stopPingThread == 0)
            {
                try
                {
                    List<PingInfo> pingList = new List<PingInfo>();
                    // Due entries are collected while holding both locks, in the order
                    // pingThreadSyncRoot then pingInfo, and the pings themselves run after the
                    // locks are released so callers are not blocked during network waits.
                    lock (pingThreadSyncRoot)
                    {
                        lock (pingInfo)
                        {
                            foreach (PingInfo info in pingInfo.Values)
                            {
                                if (info.IsPingRequired)
                                {
                                    pingList.Add(info);
                                }
                            }
                        }

                        if (pingList.Count == 0)
                        {
                            // Sleeps until Enqueue pulses or two minutes pass, then rechecks which
                            // entries are due.
                            Monitor.Wait(pingThreadSyncRoot, RefreshHostsTime);
                            continue;
                        }
                    }

                    foreach (PingInfo info in pingList)
                    {
                        info.Ping();
                    }
                }
                catch (ThreadAbortException) { break; }
                catch (Exception e)
                {
                    // Other errors are logged and the loop carries on with the next pass.
                    Logger.Log(MessageType.Error, e.ToString());
                }
            }
        }

        /// <summary>
        /// Only raises the stop flag; the thread leaves its loop the next time it reaches the
        /// check, which can follow an idle wait of up to two minutes.
        /// </summary>
        public void Dispose()
        {
            Interlocked.Exchange(ref stopPingThread, 1);
        }

        public static Pinger Instance
        {
            get { return instance; }
        }
    }
}
