/*
 * Runs on a separate thread to decide, for each managed Entra ID domain, whether this service
 * should own its sync root, and changes ownership to match. Execute loads the domain directory
 * objects and reads each sync root. Under a lock on a static shared state, it refreshes roots the
 * service owns, lends or returns ownership according to each service's supported schema version,
 * and seizes roots whose owners are idle. Service data comes once per task instance from the
 * service monitor, sorted by schema version. Settings-change notifications go out only after the
 * lock is released, and only for domains whose ownership changed or whose recorded settings
 * disagree with the sync root.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.Azure.Store;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Syncing
{
	/// <summary>
	/// The periodic task is responsible for:
	/// - acquiring outdated Entra ID domain ownerships;
	/// - seizing ownership of Entra ID domains whose owners are idle;
	/// - lending ownership of Entra ID domains to newer services;
	/// - returning the borrowed ownership of Entra ID domains.
	/// </summary>
	class MaintainAzureADDomainOwnershipTask : Utils.Task
	{
		/// <summary>
		/// The domains are copied into a private list. Service monitoring data is fetched lazily,
		/// on the first call that needs it, and then reused for the rest of this instance's run.
		/// </summary>
		public MaintainAzureADDomainOwnershipTask(IEnumerable<AzureADManagedDomain> managedDomains)
		{
			this.managedDomains = new List<AzureADManagedDomain>(managedDomains);
			this.schemaUpdates = AzureADSyncSchemaUpdates.Instance;
			this.services = new Lazy<ServiceInfo[]>(this.GetServicesData, false);
		}

		public override TaskExecutionMode ExecutionMode
		{
			get { return TaskExecutionMode.SeparateThread; }
		}

		public override void Execute()
		{
			// Keyed by the leaf dc value of each found object, compared case-insensitively;
			// domains with no matching object are skipped in the loop below.
			Dictionary<string, IAdmObject> managedDomainName2Object = this.GetManagedDomainObjects();

			List<IAdmObject> modifiedManagedDomains = new List<IAdmObject>();
			Random random = new Random(DateTime.Now.Millisecond);
			// Ranges from 60 minutes to 74 min 59 s, because Next(900) returns 0..899 seconds. It
			// is used both as a grace period for creating missing sync roots and as the idle limit
			// above which any service may seize a root.
			TimeSpan maxServiceStartTime = ownershipExpirationTimeSpan + ownershipExpirationTimeSpan + TimeSpan.FromSeconds(random.Next(900));
			bool currentServiceSupportsOwnershipChanges = this.schemaUpdates.IsSchemaVersionSupportedByCurrentService();

			// The lock is on a static object, so concurrent executions from any instance are
			// serialized. IsFirstStart and the tracking map persist across runs.
			lock (sharedState)
			{
				// Only the first execution after process start sees true; the flag is cleared at
				// once so later runs take the non-startup paths.
				bool startup = sharedState.IsFirstStart;

				if (startup)
				{
					sharedState.IsFirstStart = false;
				}

				// Might contain outdated entries, actual entries are tracked in the loop below:
				Dictionary<string, DateTime> domainTrackTimes = new Dictionary<string, DateTime>(sharedState.Domain2StartTrackTimeMap, StringComparer.OrdinalIgnoreCase);
				// The map is rebuilt from scratch. A domain stays tracked only if this run re-adds
				// it, so entries for removed or no longer pending domains drop out.
				sharedState.Domain2StartTrackTimeMap.Clear();

				foreach (AzureADManagedDomain domain in this.managedDomains)
				{
					if (!managedDomainName2Object.TryGetValue(domain.Name, out IAdmObject managedDomain))
					{
						continue;
					}

					AzureADDomainSyncRoot syncRoot = AdmManagedDomainHelper.GetSyncRoot(managedDomain);

					// A root that is missing or has no owner is created rather than claimed in
					// this run. In a multi-server environment, creation waits until the domain
					// object is older than maxServiceStartTime, leaving other services time to
					// start first.
					if (syncRoot == null || string.IsNullOrEmpty(syncRoot.OwnerServiceDnsHostName))
					{
						if (!this.IsMultiServerEnvironment)
						{
							AdmManagedDomainHelper.EnsureSyncRootCreated(managedDomain);
						}
						else if (AdsiHelper.GetAttributeValue<DateTime>(managedDomain, "whenCreated", DateTime.MinValue, false).Add(maxServiceStartTime) < DateTime.UtcNow)
						{
							AdmManagedDomainHelper.EnsureSyncRootCreated(managedDomain);
						}

						continue;
					}

					syncRoot.Reload();

					// True when the domain is inactive and its object cache has not reached the
					// Ready status, meaning the first full sync has not finished.
					bool isInactiveInitialSync = domain.Status.IsInactive && !IsInitialSyncPerformed(domain);

					// The settings claim this service is the owner. If the sync root disagrees,
					// the domain is only queued for a settings-change notification so the settings
					// catch up.
					if (domain.Settings.IsCurrentServiceOwner)
					{
						if (!syncRoot.IsCurrentServiceOwner())
						{
							modifiedManagedDomains.Add(managedDomain);
						}
						else if (isInactiveInitialSync)
						{
							// We need to refresh the synchronization root because the task execution normally requires more time
							// than the owner redundant ping timeout. Without this code, any redundant service will take the ownership.
							syncRoot.TouchSyncRoot();

							syncRoot.SetSuccessor();
						}
						else if (!currentServiceSupportsOwnershipChanges && this.TryLendOwnershipToNewerService(syncRoot, domain))
						{
							modifiedManagedDomains.Add(managedDomain);
						}
						else if (this.IsItTimeToReturnLentOwnership(syncRoot))
						{
							syncRoot.ReturnLentOwnership();

							modifiedManagedDomains.Add(managedDomain);
						}
						else
						{
							// We need to refresh the synchronization root because the task execution normally requires more time
							// than the owner redundant ping timeout. Without this code, any redundant service instance will take the ownership.
							syncRoot.TouchSyncRoot();

							syncRoot.SetSuccessor();
						}

						continue;
					}

					// Not owner, with the initial sync pending. Outside a multi-server
					// environment, or at startup when the recorded owner is not alive, the root is
					// seized immediately.
					if (isInactiveInitialSync)
					{
						if (!this.IsMultiServerEnvironment || (startup && !this.IsOwnerAlive(syncRoot)))
						{
							syncRoot.SeizeSyncRoot(false);
							syncRoot.SetSuccessor();

							modifiedManagedDomains.Add(managedDomain);

							continue;
						}

						// If the owner has touched the root since tracking began, the domain is
						// dropped from tracking. After 5 minutes without a touch it is seized;
						// otherwise tracking continues with the original start time.
						if (domainTrackTimes.TryGetValue(domain.Name, out DateTime lastDomainTrackTime))
						{
							if (syncRoot.LastAccessTime > lastDomainTrackTime)
							{
								continue;
							}

							TimeSpan maxTrackInterval = TimeSpan.FromMinutes(5);

							if (lastDomainTrackTime.Add(maxTrackInterval) < DateTime.Now)
							{
								syncRoot.SeizeSyncRoot(false);
								syncRoot.SetSuccessor();

								modifiedManagedDomains.Add(managedDomain);

								continue;
							}
							else
							{
								sharedState.Domain2StartTrackTimeMap.Add(domain.Name, lastDomainTrackTime);

								continue;
							}
						}
						else if (startup)
						{
							// Just remember the track time after the service start.
							sharedState.Domain2StartTrackTimeMap.Add(domain.Name, DateTime.Now);

							continue;
						}
					}
					else
					{
						// An owner whose supported schema version is 0 may have ownership lent
						// away by this service.
						if (this.LendOwnershipToCurrentServiceIfLegacyOwner(syncRoot, domain))
						{
							modifiedManagedDomains.Add(managedDomain);

							continue;
						}
					}

					// Example: an owner idle for 45 minutes can be seized only by its recorded
					// successor. After about 80 minutes, which exceeds maxServiceStartTime, any
					// service can seize it, unless the owner is permanent, which only logs a
					// warning.
					TimeSpan isDomainOwnerIdleFor = DateTime.Now - syncRoot.LastAccessTime;

					if (isDomainOwnerIdleFor > ownershipExpirationTimeSpan)
					{
						// The owner is idle.

						if (syncRoot.IsOwnerPermanent)
						{
							LogWarning(
								LogWarningId.CannotTakeIdleDomainOwnerPermanent,
								new LogWarningParams
								{
									SyncRoot = syncRoot,
									Domain = domain,
								});
						}
						else if (syncRoot.IsCurrentServiceSuccessor() || (isDomainOwnerIdleFor > maxServiceStartTime))
						{
							// The current service is a successor or the owner has been idle for too long.
							syncRoot.SeizeSyncRoot(false);
							syncRoot.SetSuccessor();

							modifiedManagedDomains.Add(managedDomain);
						}
					}
				}
			}

			// Runs outside the lock, so notification handlers do not hold up other executions of
			// the task.
			foreach (IAdmObject managedDomain in modifiedManagedDomains)
			{
				ManagedDomainServices.NotifySettingsChanged((IAdmManagedDomain)managedDomain);
			}
		}

		public override string ToString()
		{
			return "Maintain Entra ID Domain Ownership Task";
		}

		/// <summary>
		/// True when the service monitor reports more than one service. The first access triggers
		/// the lazy service query.
		/// </summary>
		private bool IsMultiServerEnvironment
		{
			get { return this.services.Value.Length > 1; }
		}

		private Dictionary<string, IAdmObject> GetManagedDomainObjects()
		{
			// Use DN for search and checking to avoid domain name collisions.

			string[] dcPatterns = this.managedDomains.Select(domain => domain.Name).ToArray();

			// One-level search under the ManagedDomains container, matching the dc attribute
			// against each domain name plus a trailing wildcard. Results are filtered below by the
			// exact leaf RDN.
			DirectorySearcher searcher =
				DirectorySearcherBuilder.Default(BackendInfo.GetContainerPath("ManagedDomains"))
					.Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
					.PropertiesToLoad(new string[] { "objectClass", "objectGuid" })
					.Criteria(Criteria.Criteria.Create<string>("dc", dcPatterns, "*"))
					.Build();

			Dictionary<string, IAdmObject> dn2Object = new Dictionary<string, IAdmObject>(StringComparer.OrdinalIgnoreCase);

			foreach (AdmSearchResult sr in searcher)
			{
				// Only DN paths whose leaf RDN is of type dc are kept. If several results share a
				// leaf value, the first one bound wins.
				if (sr.AdsPath.PathType == AdsPathType.DN)
				{
					DN dn = new DN(sr.AdsPath.DN);
					Rdn dnLeaf = dn.Leaf;

					if (StringComparer.OrdinalIgnoreCase.Equals(dnLeaf.Type, "dc"))
					{
						string managedDomainName = dnLeaf.Value;

						if (!dn2Object.ContainsKey(managedDomainName))
						{
							IAdmObject managedDomain = AdmObjectBinder.BindToObject(sr, null, false);

							dn2Object.Add(managedDomainName, managedDomain);
						}
					}
				}
			}

			return dn2Object;
		}

		/// <summary>
		/// Returns true only if LendOwnership succeeds. Returns false when the owner is unknown or
		/// permanent, or no suitable service exists; the permanent and no-service cases also log
		/// that the current version is old.
		/// </summary>
		private bool TryLendOwnershipToNewerService(AzureADDomainSyncRoot syncRoot, AzureADManagedDomain domain)
		{
			string ownerServiceDnsHostName = syncRoot.OwnerServiceDnsHostName;

			if (string.IsNullOrEmpty(syncRoot.OwnerServiceDnsHostName))
			{
				return false;
			}

			ServiceInfo ownerServiceInfo = this.GetServiceInfo(ownerServiceDnsHostName);

			if (ownerServiceInfo == null)
			{
				return false;
			}

			if (syncRoot.IsOwnerPermanent)
			{
				LogWarning(
					LogWarningId.CurrentServiceVersionOld,
					new LogWarningParams
					{
						Domain = domain,
					});

				return false;
			}

			int ownerSchemaVersion = ownerServiceInfo.SupportedSchemaVersion;

			ServiceInfo availableServiceInfo = null;

			// Services are sorted by schema version in descending order, and the owner is among
			// them. Every service visited before one with the owner's version therefore has a
			// strictly higher version. The first such service that is alive is chosen.
			foreach (ServiceInfo serviceInfo in this.services.Value)
			{
				if (serviceInfo.SupportedSchemaVersion == ownerSchemaVersion)
				{
					break;
				}

				if (serviceInfo.IsAlive())
				{
					availableServiceInfo = serviceInfo;
					break;
				}
			}

			if (availableServiceInfo == null)
			{
				// No service with a higher version is available.

				LogWarning(
					LogWarningId.CurrentServiceVersionOld,
					new LogWarningParams
					{
						Domain = domain,
					});

				return false;
			}

			return syncRoot.LendOwnership(availableServiceInfo.DnsHostName);
		}

		/// <summary>
		/// Ownership goes back only when an original owner is recorded, is known to the monitor, is
		/// alive, and supports exactly the current schema version.
		/// </summary>
		private bool IsItTimeToReturnLentOwnership(AzureADDomainSyncRoot syncRoot)
		{
			string originalOwnerDnsHostName = syncRoot.OriginalOwnerDnsHostName;

			if (string.IsNullOrEmpty(originalOwnerDnsHostName))
			{
				return false;
			}

			ServiceInfo originalOwnerServiceInfo = this.GetServiceInfo(originalOwnerDnsHostName);

			if (originalOwnerServiceInfo == null)
			{
				return false;
			}

			if (!originalOwnerServiceInfo.IsAlive())
			{
				return false;
			}

			if (originalOwnerServiceInfo.SupportedSchemaVersion != this.schemaUpdates.SchemaVersion)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Applies only when another service owns the root with schema version 0 and is not
		/// permanent. The result is LendOwnership's return value for a null host name.
		/// </summary>
		private bool LendOwnershipToCurrentServiceIfLegacyOwner(AzureADDomainSyncRoot syncRoot, AzureADManagedDomain domain)
		{
			if (syncRoot.IsCurrentServiceOwner())
			{
				return false;
			}

			string ownerServiceDnsHostName = syncRoot.OwnerServiceDnsHostName;

			if (string.IsNullOrEmpty(ownerServiceDnsHostName))
			{
				return false;
			}

			ServiceInfo ownerServiceInfo = this.GetServiceInfo(ownerServiceDnsHostName);

			if (ownerServiceInfo == null)
			{
				return false;
			}

			if (ownerServiceInfo.SupportedSchemaVersion != 0)
			{
				return false;
			}

			if (syncRoot.IsOwnerPermanent)
			{
				LogWarning(
					LogWarningId.AnotherServiceVersionOld,
					new LogWarningParams
					{
						Domain = domain,
						SyncRoot = syncRoot
					});

				return false;
			}

			return syncRoot.LendOwnership(null);
		}

		/// <summary>
		/// Opens a new backend store for each check and reads its cache status.
		/// </summary>
		private static bool IsInitialSyncPerformed(AzureADManagedDomain domain)
		{
			AzureADObjectBackendStore store = new AzureADObjectBackendStore(domain);

			return (store.GetCacheStatus().StatusType == AzureADDomainCacheStatusType.Ready);
		}

		/// <summary>
		/// False when no owner is recorded, the host is not among the monitored services, or its
		/// last publish time is older than 30 minutes.
		/// </summary>
		private bool IsOwnerAlive(CrossServiceSyncRoot syncRoot)
		{
			string dnsHostName = syncRoot.OwnerServiceDnsHostName;

			if (string.IsNullOrEmpty(dnsHostName))
			{
				return false;
			}

			return this.GetServiceInfo(dnsHostName)?.IsAlive() ?? false;
		}

		/// <summary>
		/// Linear, case-insensitive host name match over the cached service list; returns null when
		/// no service matches.
		/// </summary>
		private ServiceInfo GetServiceInfo(string dnsHostName)
		{
			foreach (ServiceInfo serviceInfo in this.services.Value)
			{
				if (dnsHostName.Equals(serviceInfo.DnsHostName, StringComparison.OrdinalIgnoreCase))
				{
					return serviceInfo;
				}
			}

			return null;
		}

		/// <summary>
		/// Holds state that must survive between task runs: the first-start flag and the time each
		/// pending domain began to be tracked.
		/// </summary>
		private class SharedState
		{
			public bool IsFirstStart
			{
				get { return this.isFirstStart; }
				set { this.isFirstStart= value; }
			}

			public Dictionary<string, DateTime> Domain2StartTrackTimeMap
			{
				get { return this.domain2StartTrackTimeMap; }
			}

			private bool isFirstStart = true;
			private Dictionary<string, DateTime> domain2StartTrackTimeMap = new Dictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);
		}

		/// <summary>
		/// SyncRoot is read only by the two warnings that report the owner host; the
		/// outdated-current-version warning uses only Domain.
		/// </summary>
		private class LogWarningParams
		{
			public CrossServiceSyncRoot SyncRoot { get; set; }
			public AzureADManagedDomain Domain { get; set; }
		}

		#region Logging

		private enum LogWarningId
		{
			CannotTakeIdleDomainOwnerPermanent,
			AnotherServiceVersionOld,
			CurrentServiceVersionOld,
		}

		/// <summary>
		/// Each warning writes a numbered log event with the domain name. Owner-related warnings
		/// also include the owner host, or Strings.NotAvailable when none is recorded.
		/// </summary>
		private static void LogWarning(LogWarningId id, LogWarningParams parameters)
		{
			switch (id)
			{
				case LogWarningId.CannotTakeIdleDomainOwnerPermanent:
					{
						string ownerDnsHostName = parameters.SyncRoot.OwnerServiceDnsHostName;

						if (string.IsNullOrEmpty(ownerDnsHostName))
						{
							ownerDnsHostName = Strings.NotAvailable;
						}

						Daldalio.Adaxes.Logger.Log(1204, new object[] { parameters.Domain.Name, ownerDnsHostName }, null, sender: null);

						break;
					}
				case LogWarningId.AnotherServiceVersionOld:
					{
						string ownerDnsHostName = parameters.SyncRoot.OwnerServiceDnsHostName;

						if (string.IsNullOrEmpty(ownerDnsHostName))
						{
							ownerDnsHostName = Strings.NotAvailable;
						}

						Daldalio.Adaxes.Logger.Log(1207, new object[] { parameters.Domain.Name, ownerDnsHostName }, null, sender: null);

						break;
					}
				case LogWarningId.CurrentServiceVersionOld:
					{
						Daldalio.Adaxes.Logger.Log(1208, (object)parameters.Domain.Name, null);

						break;
					}
			}
		}

		#endregion

		#region Services Data

		/// <summary>
		/// Assumes the schema-version array returned for the version list matches it index for
		/// index, pairing each monitored service with its version.
		/// </summary>
		private ServiceInfo[] GetServicesData()
		{
			AdaxesServiceMonitoringData[] serviceDataItems = AdaxesServiceMonitor.GetData();

			Version[] serviceVersions = Array.ConvertAll(serviceDataItems, s => s.Version);
			int[] serviceSchemaVersions = this.schemaUpdates.ToSupportedSchemaVersions(serviceVersions);

			ServiceInfo[] services = new ServiceInfo[serviceDataItems.Length];

			for (int index = 0; index < serviceDataItems.Length; index++)
			{
				services[index] =
					new ServiceInfo(serviceDataItems[index].DnsHostName, serviceDataItems[index].PublishTimeUtc, serviceSchemaVersions[index]);
			}

			// Sort by supported schema version descendingly.

			Array.Sort(services, (ServiceInfo x, ServiceInfo y) =>
			{
				int versionComparSign = y.SupportedSchemaVersion.CompareTo(x.SupportedSchemaVersion);

				if (versionComparSign != 0)
				{
					return versionComparSign;
				}

				return x.PublishTimeUtc.CompareTo(x.PublishTimeUtc);
			});

			return services;
		}

		private class ServiceInfo
		{
			public string DnsHostName { get; }
			public DateTime PublishTimeUtc { get; }
			public int SupportedSchemaVersion { get; }

			public ServiceInfo(string dnsHostName, DateTime publishTimeUtc, int supportedSchemaVersion)
			{
				this.DnsHostName = dnsHostName;
				this.PublishTimeUtc= publishTimeUtc;
				this.SupportedSchemaVersion= supportedSchemaVersion;
			}

			/// <summary>
			/// A service counts as alive when it published monitoring data within the last 30
			/// minutes, measured in UTC.
			/// </summary>
			public bool IsAlive()
			{
				TimeSpan sessionExpirationTimeSpan = TimeSpan.FromMinutes(30);
				TimeSpan duration = DateTime.UtcNow.Subtract(this.PublishTimeUtc);

				return duration < sessionExpirationTimeSpan;
			}
		}

		#endregion

		/// <summary>
		/// Thirty minutes of sync-root inactivity marks an owner idle. The value also forms the
		/// fixed part of maxServiceStartTime.
		/// </summary>
		private static readonly TimeSpan ownershipExpirationTimeSpan = TimeSpan.FromMinutes(30);

		private readonly List<AzureADManagedDomain> managedDomains;
		private readonly Lazy<ServiceInfo[]> services;
		private readonly AzureADSyncSchemaUpdates schemaUpdates;

		/// <summary>
		/// Static, so a single state object serves all instances and runs of the task within the
		/// process.
		/// </summary>
		private static readonly SharedState sharedState = new SharedState();
	}
}
