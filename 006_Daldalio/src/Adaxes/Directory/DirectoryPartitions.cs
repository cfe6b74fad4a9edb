/*
 * Finds which directory partition holds a given DN and which host to contact for it.
 * DirectoryPartitionProvider keeps a map from DNS root to partitions. The map is built from the
 * backend server's RootDSE naming contexts, which are filed under an empty DNS root, and from each
 * managed forest's partitions. The provider rebuilds the map on its timer and on managed-domain
 * registration and status events, then swaps it in whole. GetObjectPartition picks the longest
 * matching partition DN, and the caller can then ask that partition for a host through
 * GetBestHost.
 */
using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory
{
    /// <summary>
    /// A partition that prefers a replica in the same site as the value GetSiteName returns for
    /// null, and carries its security reference domain.
    /// </summary>
    internal class ApplicationDirectoryPartition : DirectoryPartition
    {
        private readonly string securityReferenceDomain;

        public ApplicationDirectoryPartition(string dnsRoot, DN dn, string securityReferenceDomain) :
            base(dnsRoot, dn)
        {
            this.securityReferenceDomain = securityReferenceDomain;
        }

        /// <summary>
        /// Returns the first replica, in list order, whose site name matches currentSiteName
        /// ignoring case. If a replica's site lookup throws Win32Exception, that replica is
        /// skipped. If none matches, it falls back to the base choice of the first replica, or
        /// null.
        /// </summary>
        protected override string GetBestHostFromReplicaServers()
        {
            string currentSiteName = Interop.SafeNativeMethods.GetSiteName(null);
            foreach (string replicaServerName in ReplicaServerNames)
            {
                try
                {
                    string replicaSite = Interop.SafeNativeMethods.GetSiteName(replicaServerName);
                    if (StringComparer.OrdinalIgnoreCase.Equals(replicaSite, currentSiteName))
                    {
                        return replicaServerName;
                    }
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    // Possibly a name translation error, try another name.
                }
            }
            return base.GetBestHostFromReplicaServers();
        }

        public string SecurityReferenceDomain
        {
            get { return securityReferenceDomain; }
        }
    }

    /// <summary>
    /// A naming context and the DNS root it is filed under; an empty DNS root marks partitions read
    /// from the backend server's RootDSE.
    /// </summary>
    internal class DirectoryPartition
    {
        private readonly string dnsRoot;
        private readonly DN dn;
        private readonly List<string> replicaServerNames;
        /// <summary>
        /// Cached once so GetObjectPartition can suffix-compare strings without formatting the DN
        /// again on every lookup.
        /// </summary>
        private readonly string normalizedDN;

        public DirectoryPartition(string dnsRoot, DN dn)
        {
            this.dnsRoot = dnsRoot;
            this.dn = dn;
            this.normalizedDN = dn.ToString();
            this.replicaServerNames = new List<string>();
        }

        public string DnsRoot
        {
            get { return dnsRoot; }
        }

        public DN DN
        {
            get { return dn; }
        }

        public string NormalizedDN
        {
            get { return normalizedDN; }
        }

        /// <summary>
        /// Returns the instance's own list, so names added through this property are what
        /// GetBestHostFromReplicaServers chooses from.
        /// </summary>
        public List<string> ReplicaServerNames
        {
            get { return replicaServerNames; }
        }

        /// <summary>
        /// Tries in order: the backend server for an empty DNS root; the DNS root itself when a
        /// managed domain with that name is operating; a replica chosen by
        /// GetBestHostFromReplicaServers; and finally the DNS root even if the domain is not
        /// operating.
        /// </summary>
        public string GetBestHost()
        {
            if (DnsRoot.Length == 0)
            {
                // The best we can do. Performance optimization for a common case.
                return BackendInfo.Instance.Server;
            }

            ManagedDomain managedDomain;
            if (ManagedDomainServices.TryGetManagedDomain(DnsRoot, out managedDomain))
            {
                if (managedDomain.Status.IsOperating)
                {
                    // The domain is fully operational.
                    return DnsRoot;
                }
            }
            string bestHost = GetBestHostFromReplicaServers();
            if (!string.IsNullOrEmpty(bestHost))
            {
                return bestHost;
            }
            return DnsRoot;
        }

        /// <summary>
        /// Returns null for an empty list, otherwise the first entry. Derived classes override this
        /// to rank replicas.
        /// </summary>
        protected virtual string GetBestHostFromReplicaServers()
        {
            if (ReplicaServerNames.Count == 0)
            {
                return null;
            }
            if (ReplicaServerNames.Count == 1)
            {
                return ReplicaServerNames[0];
            }
            return ReplicaServerNames[0];
        }
    }

    /// <summary>
    /// Process-wide cache of partitions grouped by DNS root. The constructor builds the map
    /// synchronously, so it throws if the first build fails.
    /// </summary>
    internal sealed class DirectoryPartitionProvider : IDisposable
    {
        private static DirectoryPartitionProvider instance;
        private static readonly object instanceSyncRoot = new object();
        /// <summary>
        /// Replaced as a whole by RefreshPartitions rather than mutated, so a reader that has taken
        /// the reference keeps using one consistent map.
        /// </summary>
        private Dictionary<string, List<DirectoryPartition>> partitions;

        private static readonly TimeSpan refreshTimeout = new TimeSpan(0, 3, 0);
        private readonly IDisposable refreshPartitionsTimer;

        public DirectoryPartitionProvider(ITimerFactory timerFactory)
        {
            this.partitions = GetPartitions();
            // Periodic rebuild with the three-minute refreshTimeout, in addition to the
            // event-driven rebuilds subscribed below.
            this.refreshPartitionsTimer = timerFactory.Create(RefreshPartitions, refreshTimeout, false);

            ManagedDomainServices.Registration += OnManagedDomainRegistration;
            ManagedDomainServices.StatusChanged += OnManagedDomainStatusChanged;
        }

        /// <summary>
        /// Unsubscribes from the static events so the static event sources no longer reference this
        /// instance, then stops the timer.
        /// </summary>
        public void Dispose()
        {
            ManagedDomainServices.Registration -= OnManagedDomainRegistration;
            ManagedDomainServices.StatusChanged -= OnManagedDomainStatusChanged;
            refreshPartitionsTimer.Dispose();
        }

        public static DirectoryPartitionProvider Instance
        {
            get
            {
                // Double-checked locking: the outer test avoids the lock once the instance exists,
                // and the inner test stops two threads that both saw null from creating two
                // providers.
                if (instance == null)
                {
                    lock (instanceSyncRoot)
                    {
                        if (instance == null)
                        {
                            var newInstance = new DirectoryPartitionProvider(new TimerFactory());
                            // Makes the constructor's writes visible before the reference is
                            // published, so a thread on the lock-free path never sees a partly
                            // built provider.
                            System.Threading.Thread.MemoryBarrier();
                            instance = newInstance;
                            // Ties disposal to service shutdown because nothing else holds the
                            // singleton to dispose it.
                            Initializer.ServiceShuttingDown += (sender, args) => newInstance.Dispose();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Returns null when no partitions are filed under the DN's extracted domain name, or when
        /// none of them is a case-insensitive string suffix of the DN. Among matches the longest DN
        /// wins. For example, for an object under DC=DomainDnsZones,DC=corp,DC=com, the partition
        /// DC=DomainDnsZones,DC=corp,DC=com beats DC=corp,DC=com.
        /// </summary>
        public DirectoryPartition GetObjectPartition(DN objectDN)
        {
            string dnsRoot = Utils.Transform.ExtractDomainNameFromDN(objectDN);
            List<DirectoryPartition> dnsRootPartitions;
            if (!this.partitions.TryGetValue(dnsRoot, out dnsRootPartitions))
            {
                return null;
            }

            DirectoryPartition mostSpecificPartition = null;
            string normalizedObjectDN = objectDN.ToString();
            for (int i = 0; i < dnsRootPartitions.Count; i++)
            {
                if (normalizedObjectDN.EndsWith(dnsRootPartitions[i].NormalizedDN, StringComparison.OrdinalIgnoreCase))
                {
                    if (mostSpecificPartition == null || dnsRootPartitions[i].NormalizedDN.Length > mostSpecificPartition.NormalizedDN.Length)
                    {
                        mostSpecificPartition = dnsRootPartitions[i];
                    }
                }
            }
            return mostSpecificPartition;
        }

        /// <summary>
        /// On failure it logs event 1014 and keeps the previous map, so lookups keep working on
        /// stale data instead of losing every partition.
        /// </summary>
        private void RefreshPartitions()
        {
            Dictionary<string, List<DirectoryPartition>> newPartitions;
            try
            {
                newPartitions = GetPartitions();
            }
            catch (Exception ex)
            {
                Logger.Log(1014, new Utils.SystemLog.LogMessageOptions { Exception = ex });
                return;
            }

            System.Threading.Interlocked.Exchange(ref this.partitions, newPartitions);
        }

        /// <summary>
        /// Builds a new map with case-insensitive DNS root keys. If the RootDSE has no
        /// namingContexts, only the managed-forest partitions are added.
        /// </summary>
        private static Dictionary<string, List<DirectoryPartition>> GetPartitions()
        {
            // Create a map from DnsRoot to directory partitions for quick lookup.
            Dictionary<string, List<DirectoryPartition>> map = new Dictionary<string, List<DirectoryPartition>>(StringComparer.OrdinalIgnoreCase);

            // Construct the AD partitions with an empty DnsRoot from the naming contexts.
            var rootDse = AdmObjectBinder.BindToObject(
                new Adsi.AdsPath(BackendInfo.Instance.Server, "RootDSE"),
                null, false, new string[] {"namingContexts"}) as Interop.Adsi.IADs;
            string[] namingContexts = null;
            try
            {
                namingContexts = Adsi.Utils.AdsiConvert.ToArray<string>(rootDse.GetEx("namingContexts"));
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // The 'namingContexts' attribute does not exist.
            }
            if (namingContexts != null)
            {
                foreach (var namingContext in namingContexts)
                {
                    var adPartition = new DirectoryPartition(string.Empty, new DN(namingContext));
                    AddDirectoryPartition(map, adPartition);
                }
            }

            // Construct the partitions of the managed forests.
            foreach (var managedForest in ManagedDomainServices.AllManagedForests)
            {
                foreach (var partition in managedForest.GetPartitions())
                {
                    AddDirectoryPartition(map, partition);
                }
            }
            return map;
        }

        /// <summary>
        /// Groups partitions by DNS root. Partitions with the same DN are both appended, and no
        /// deduplication is done.
        /// </summary>
        private static void AddDirectoryPartition(Dictionary<string, List<DirectoryPartition>> map, DirectoryPartition partition)
        {
            List<DirectoryPartition> partitions;
            if (!map.TryGetValue(partition.DnsRoot, out partitions))
            {
                partitions = new List<DirectoryPartition>();
                map.Add(partition.DnsRoot, partitions);
            }
            partitions.Add(partition);
        }

        /// <summary>
        /// A status change can alter which partitions a managed forest reports, so the map is
        /// rebuilt immediately instead of waiting for the timer.
        /// </summary>
        private void OnManagedDomainStatusChanged(object sender, ManagedDomainStatusEventArgs e)
        {
            this.RefreshPartitions();
        }

        private void OnManagedDomainRegistration(object sender, ManagedDomainRegistrationEventArgs e)
        {
            this.RefreshPartitions();
        }
    }
}
