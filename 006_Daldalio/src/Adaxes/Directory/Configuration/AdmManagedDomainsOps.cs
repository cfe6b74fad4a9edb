/*
 * Serves managed-domain information to clients, combining live domain properties from
 * ManagedDomainServices with slower-to-compute extra data. The extra data is the available
 * Exchange organization types and whether a Microsoft 365 tenant is associated. It lives in a
 * cache owned by a nested provider, which rebuilds it on the thread pool whenever a combined
 * number built from domain and tenant sequence numbers changes. Readers never wait for a rebuild;
 * they get the last cached values or defaults. Startup attaches change handlers and queues the
 * first build, and Shutdown detaches them and cancels any pending build.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Connectors.OnPremise;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Remoting;

#pragma warning disable CA1416 // This call site is reachable on all platforms

namespace Daldalio.Adaxes.Directory.Configuration
{
	/// <summary>
	/// An instance of this class is used to access configuration info about the domains
	/// that are managed by Adaxes service.
	/// Only member functions declared by <see cref="IAdmManagedDomainsOps"/> are visible to the client.
	/// </summary>
	[ComVisible(true)]
	public class AdmManagedDomainsOps : MarshalByRefObjectBase, IAdmManagedDomainsOps2, IAdmManagedDomainsOps
	{
		/// <summary>
		/// Owns the extra-data cache for this instance; its handlers live between Startup and
		/// Shutdown.
		/// </summary>
		private readonly DomainExtraDataProvider extraDataProvider = new DomainExtraDataProvider();

		#region IAdmManagedDomainsOps Members

		public long GetLastKnownUsnChanged()
		{
			// Returns the number the current cache was built for, not the live one, so it lags
			// until a rebuild finishes.
			return this.extraDataProvider.CacheUsn;
		}

		public IAdmKeyValuePair[] GetDomainDisplayNames()
		{
			ManagedDomain[] domains = ManagedDomainServices.AllManagedDomains;
			var result = new List<IAdmKeyValuePair>();

			foreach (ManagedDomain domain in domains)
			{
				// Domains with a null or empty display name are left out, so the array can be
				// shorter than the domain list.
				if (!string.IsNullOrEmpty(domain.DisplayName))
				{
					result.Add(new AdmKeyValuePair(domain.Name, domain.DisplayName));
				}
			}

			return result.ToArray();
		}

		public IAdmManagedDomainInfo[] GetRegisteredDomains()
		{
			return this.GetRegisteredDomains(GetDomainInfoOptions.ReturnAll);
		}

		/// <summary>
		/// Attaches change handlers and queues the first cache build. Until a build completes,
		/// extra data comes back as defaults.
		/// </summary>
		internal void Startup()
		{
			this.extraDataProvider.Startup();
		}

		internal void Shutdown()
		{
			this.extraDataProvider.Shutdown();
		}

		#endregion


		#region IAdmManagedDomainsOps2 Members

		public IAdmManagedDomainInfo[] GetRegisteredDomains(GetDomainInfoOptions optionsArg)
		{
			return this.GetRegisteredDomainsCore(optionsArg).ToArray();
		}

		#endregion


		#region IAdmManagedDomainsOps3 Members

		/// <summary>
		/// Has an empty body; a call only reaches this object and returns.
		/// </summary>
		public void PingIAdmManagedDomainsOps2()
		{
		}

		#endregion



		/// <summary>
		/// Returning null gives this remoting object no lease, so lease expiry never disconnects
		/// it.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}



		/// <summary>
		/// Gets the organization type that is available for each specified managed domain.
		/// </summary>
		/// <param name="domains">The domains to return the result for.</param>
		internal Dictionary<string, ADM_EXCHANGE_ORGTYPE_ENUM> GetDomainsOrganizationTypes(ICollection<ManagedDomain> domains)
		{
			// Keys ignore case, matching the provider's cache comparer.
			var result = new Dictionary<string, ADM_EXCHANGE_ORGTYPE_ENUM>(domains.Count, StringComparer.OrdinalIgnoreCase);
			IDictionary<string, DomainExtraData> dict = this.extraDataProvider.GetForDomains(domains, GetDomainInfoOptions.ReturnExchangeOrgTypes);

			foreach (ManagedDomain domain in domains)
			{
				ADM_EXCHANGE_ORGTYPE_ENUM value;
				// A domain missing from the provider result gets the enum's zero value.
				if (!dict.TryGetValue(domain.Name, out DomainExtraData data))
				{
					value = default(ADM_EXCHANGE_ORGTYPE_ENUM);
				}
				else
				{
					value = data.AvailableExchangeOrganizationTypes;
				}

				// Indexer assignment, so a repeated name overwrites the earlier entry instead of
				// throwing.
				result[domain.Name] = value;
			}

			return result;
		}


		/// <summary>
		/// Get the list of domains registered in Adaxes with the specified filter.
		/// </summary>
		private List<IAdmManagedDomainInfo> GetRegisteredDomainsCore(GetDomainInfoOptions options)
		{
			ManagedDomain[] domains = ManagedDomainServices.AllManagedDomains;

			// Extra data is fetched only if at least one of the two extra-data flags is set.
			// Otherwise extraData stays null and every domain gets NONE and no tenant.
			bool fetchExtraDataOptionsSet = (options & GetDomainInfoOptions.ReturnExchangeOrgTypes) != 0
				|| (options & GetDomainInfoOptions.ReturnHasAssociatedM365Tenant) != 0;
			IDictionary<string, DomainExtraData> extraData = null;
			if (fetchExtraDataOptionsSet)
			{
				// May queue a cache rebuild, but returns at once with the current cached values.
				extraData = this.extraDataProvider.GetForDomains(domains, options);
			}

			var result = new List<IAdmManagedDomainInfo>(domains.Length);
			foreach (ManagedDomain domain in domains)
			{
				DomainExtraData? data = null;
				if (extraData != null && extraData.TryGetValue(domain.Name, out DomainExtraData value))
				{
					data = value;
				}

				ADM_EXCHANGE_ORGTYPE_ENUM orgType = data?.AvailableExchangeOrganizationTypes
					?? ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_NONE;

				// Reflects only the on-premise bit; for example, a domain with only EXCHANGEONLINE
				// set gets false here.
				bool isExchangeSupported = (orgType & ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_ONPREMISE) != 0;

				var domainInfo = new AdmManagedDomainInfo()
				{
					DomainType = domain.DirectoryType,
					Name = domain.Name,
					DisplayName = domain.DisplayName,
					Forest = domain.ForestName,
					DefaultNamingContext = domain.DefaultNamingContext,
					SecurityIdentifier = domain.SecurityIdentifier,
					Guid = domain.Guid,
					Status = domain.Status.ToAdmStatusEnum(),
					DomainStatus = domain.Status.ToStatusEnum(),
					IsExchangeSupported = isExchangeSupported,
					AvailableExchangeOrganizationTypes = orgType,
					UpnSuffixes = domain.UpnSuffixes,
					DefaultUpnSuffix = domain.DefaultUpnSuffix,
					HasAssociatedM365Tenants = data?.HasAssociatedM365Tenant ?? false,
				};

				if (domain is OnPremiseManagedDomain onPremDom)
				{
					domainInfo.NetbiosName = onPremDom.NetbiosName;
					// Missing infrastructure info falls back to the 2000 mixed level.
					domainInfo.Mode = onPremDom.InfrastructureInfo?.FunctionalLevel
						?? ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2000MIXED;

					// ForestMode is set only when the forest name is non-empty, the forest is
					// registered and it is on-premise; otherwise it keeps its default.
					if (!string.IsNullOrEmpty(domain.ForestName)
						&& ManagedDomainServices.TryGetManagedForest(domain.ForestName, out ManagedForest managedForest)
						&& managedForest is OnPremiseManagedForest onPremFor)
					{
						domainInfo.ForestMode = onPremFor.InfrastructureInfo.FunctionalLevel;
					}
				}
				else if (domain is AzureADManagedDomain azureDom)
				{
					// Azure AD domains report the on-premise domains synced to them instead of
					// NetBIOS and mode data.
					domainInfo.SyncedDomainNames = azureDom.GetOnPremiseSyncedDomains().ToArray();
				}

				result.Add(domainInfo);
			}

			return result;
		}


		/// <summary>
		/// Represents auxiliary domain properties that are obtained comparatively long
		/// and not based on actual data available in the domain.
		/// </summary>
		/// <remarks>
		/// Also, there is often no sense to fetch these properties, unless the caching operation
		/// has been requested earlier.
		/// For example, a user does not need to know if an organization type is available for the domain,
		/// unless he plans to manage Microsoft 365 in the domain.
		/// </remarks>
		private readonly struct DomainExtraData
		{
			public bool HasAssociatedM365Tenant { get; init; }

			public ADM_EXCHANGE_ORGTYPE_ENUM AvailableExchangeOrganizationTypes { get; init; }

			/// <summary>
			/// Keeps each field only if its option flag is set. For example, options with only
			/// ReturnExchangeOrgTypes yield HasAssociatedM365Tenant false plus the cached org
			/// types.
			/// </summary>
			public DomainExtraData Copy(GetDomainInfoOptions options)
			{
				bool hasAssociatedM365Tenant = false;
				if ((options & GetDomainInfoOptions.ReturnHasAssociatedM365Tenant) != 0)
				{
					hasAssociatedM365Tenant = this.HasAssociatedM365Tenant;
				}

				ADM_EXCHANGE_ORGTYPE_ENUM orgType = ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_NONE;
				if ((options & GetDomainInfoOptions.ReturnExchangeOrgTypes) != 0)
				{
					orgType = this.AvailableExchangeOrganizationTypes;
				}

				return new DomainExtraData()
				{
					HasAssociatedM365Tenant = hasAssociatedM365Tenant,
					AvailableExchangeOrganizationTypes = orgType,
				};
			}
		}


		/// <summary>
		/// Provides managed domain info objects with extra data.
		/// </summary>
		private class DomainExtraDataProvider
		{
			/// <summary>
			/// Object that should be locked to access objects from different threads.
			/// </summary>
			private readonly object syncRoot = new object();

			/// <summary>
			/// Replaced as a whole under the lock by RefreshCache, never changed in place, so a
			/// reader holding the lock sees one complete build.
			/// </summary>
			private Dictionary<string, DomainExtraData> cache = new Dictionary<string, DomainExtraData>(StringComparer.OrdinalIgnoreCase);

			/// <summary>
			/// Source number the current cache corresponds to; starts at zero, so the first
			/// comparison against a live number normally differs.
			/// </summary>
			private long lastKnownSourceDataUsn;

			/// <summary>
			/// Number of the rebuild currently queued or running, or null when none is pending. It
			/// is used to drop duplicate requests and stale results.
			/// </summary>
			private long? requestedSourceDataUsn;

			/// <summary>
			/// Cancelled when a newer rebuild is requested or on Shutdown.
			/// </summary>
			private CancellationTokenSource refreshCancellationTokenSource;

			/// <summary>
			/// <see langword="true"/>, if <see cref="Startup"/> has been called
			/// and event handler have been attached successfully.
			/// Allows to call <see cref="Shutdown"/> once.
			/// </summary>
			private bool initialized;


			public long CacheUsn
			{
				get
				{
					lock (this.syncRoot)
					{
						return this.lastKnownSourceDataUsn;
					}
				}
			}


			/// <summary>
			/// The handlers are attached before the first refresh request, so a change during the
			/// initial build requests a newer one.
			/// </summary>
			public void Startup()
			{
				ManagedDomainServices.Registration
					+= new EventHandler<ManagedDomainRegistrationEventArgs>(this.OnManagedDomainRegistration);
				ManagedDomainServices.StatusChanged
					+= new EventHandler<ManagedDomainStatusEventArgs>(this.OnManagedDomainStatusChanged);
				M365TenantManager.Instance.Cache.Change += OnM365TenantCacheChanged;

				this.RequestRefresh(GetSourceDataUsn());
				this.initialized = true;
			}


			public void Shutdown()
			{
				// Shutdown returns early unless Startup reached its last step.
				if (!this.initialized)
				{
					return;
				}

				ManagedDomainServices.Registration
					-= new EventHandler<ManagedDomainRegistrationEventArgs>(this.OnManagedDomainRegistration);
				ManagedDomainServices.StatusChanged
					-= new EventHandler<ManagedDomainStatusEventArgs>(this.OnManagedDomainStatusChanged);
				M365TenantManager.Instance.Cache.Change -= OnM365TenantCacheChanged;

				lock (this.syncRoot)
				{
					// The cancelled build then discards its result; clearing the field leaves no
					// source to cancel later.
					this.refreshCancellationTokenSource?.Cancel();
					this.refreshCancellationTokenSource = null;
				}
			}


			public IDictionary<string, DomainExtraData> GetForDomains(
				ICollection<ManagedDomain> domains,
				GetDomainInfoOptions options)
			{
				// Returns without reading the sequence number or touching the cache. This empty
				// dictionary uses the default, case-sensitive comparer.
				if (domains.Count == 0)
				{
					return new Dictionary<string, DomainExtraData>(1);
				}

				var result = new Dictionary<string, DomainExtraData>(domains.Count, StringComparer.OrdinalIgnoreCase);
				var domainsCopy = new List<ManagedDomain>(domains);
				// Read outside the lock. A mismatch with the cached number queues a rebuild, but
				// this call still answers from the current cache.
				long sourceDataUsn = GetSourceDataUsn();

				lock (this.syncRoot)
				{
					if (sourceDataUsn != this.lastKnownSourceDataUsn)
					{
						this.RequestRefreshCore(sourceDataUsn);
					}

					FillResultFromCacheOrDefault(domainsCopy, options, result);
					return result;
				}
			}


			private void OnManagedDomainRegistration(object sender, ManagedDomainRegistrationEventArgs e)
			{
				this.RequestRefresh(GetSourceDataUsn());
			}


			private void OnManagedDomainStatusChanged(object sender, ManagedDomainStatusEventArgs e)
			{
				this.RequestRefresh(GetSourceDataUsn());
			}


			private void OnM365TenantCacheChanged(object sender, EventArgs e)
			{
				this.RequestRefresh(GetSourceDataUsn());
			}


			private void RequestRefresh(long sourceDataUsn)
			{
				lock (this.syncRoot)
				{
					this.RequestRefreshCore(sourceDataUsn);
				}
			}


			/// <summary>
			/// Skips the request when the cache already matches or the same number is already
			/// pending. Otherwise it cancels the previous build and queues a new one. Example: with
			/// the cache at A and B pending, a request for C cancels B's token and queues C, so B's
			/// result is dropped.
			/// </summary>
			private void RequestRefreshCore(long sourceDataUsn)
			{
				if (sourceDataUsn == this.lastKnownSourceDataUsn
					|| (this.requestedSourceDataUsn == sourceDataUsn))
				{
					return;
				}

				this.refreshCancellationTokenSource?.Cancel();

				var refreshCts = new CancellationTokenSource();
				this.refreshCancellationTokenSource = refreshCts;
				this.requestedSourceDataUsn = sourceDataUsn;
				// The lambda captures the local refreshCts, so the work item checks its own token
				// rather than whatever the field holds later.
				ThreadPool.QueueUserWorkItem((_) => this.RefreshCache(sourceDataUsn, refreshCts));
			}


			private void FillResultFromCacheOrDefault(
				ICollection<ManagedDomain> domains,
				GetDomainInfoOptions options,
				Dictionary<string, DomainExtraData> result)
			{
				foreach (var domain in domains)
				{
					// Non-operating domains get default values even if a cache entry exists.
					if (!domain.Status.IsOperating)
					{
						result[domain.Name] = default;
						continue;
					}

					if (this.cache.TryGetValue(domain.Name, out var cachedValue))
					{
						// Copy clears the fields whose option flags were not requested.
						result[domain.Name] = cachedValue.Copy(options);
					}
					else
					{
						result[domain.Name] = default;
					}
				}
			}


			private void RefreshCache(long sourceDataUsn, CancellationTokenSource cancellationTokenSource)
			{
				try
				{
					// Built outside the lock because it walks every domain and tenant; only the
					// swap is locked.
					var cache = BuildCache(cancellationTokenSource.Token);

					lock (this.syncRoot)
					{
						// Drops the result if a newer request has replaced this one or the build
						// was cancelled.
						if (this.requestedSourceDataUsn != sourceDataUsn
							|| cancellationTokenSource.IsCancellationRequested)
						{
							return;
						}

						this.cache = cache;
						this.lastKnownSourceDataUsn = sourceDataUsn;
					}
				}
				catch (OperationCanceledException)
				{
				}
				catch (Exception exc)
				{
					// On any other failure the error is logged and the old cache stays, so readers
					// keep getting the previous values.
					Logger.Log(1300, new Utils.SystemLog.LogMessageOptions() { Exception = exc });
				}
				finally
				{
					lock (this.syncRoot)
					{
						// Clears the pending marker only if it still names this build, so a newer
						// request is not erased; after a failure, the same number can then be
						// requested again.
						if (this.requestedSourceDataUsn == sourceDataUsn)
						{
							this.requestedSourceDataUsn = null;
						}
					}
				}
			}


			/// <summary>
			/// Only operating domains get entries. Add throws on two names that differ only in
			/// case, and RefreshCache logs that exception.
			/// </summary>
			private static Dictionary<string, DomainExtraData> BuildCache(CancellationToken cancellationToken)
			{
				ManagedDomain[] allManagedDomains = ManagedDomainServices.AllManagedDomains;
				var tenants = M365TenantManager.Instance.Cache.GetTenants();
				var cache = new Dictionary<string, DomainExtraData>(allManagedDomains.Length, StringComparer.OrdinalIgnoreCase);

				foreach (ManagedDomain managedDomain in allManagedDomains)
				{
					// Checked once per domain, so a replaced build stops early.
					cancellationToken.ThrowIfCancellationRequested();

					if (!managedDomain.Status.IsOperating)
					{
						continue;
					}

					cache.Add(managedDomain.Name, CreateExtraData(managedDomain, tenants, cancellationToken));
				}

				return cache;
			}


			private static DomainExtraData CreateExtraData(
				ManagedDomain domain,
				M365Tenant[] tenants,
				CancellationToken cancellationToken)
			{
				var orgType = ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_NONE;
				bool hasAssociatedTenant = false;

				// Azure AD domains with Exchange services start with EXCHANGEONLINE; on-premise
				// domains may add ONPREMISE and EXTERNAL.
				if (domain is AzureADManagedDomain azureAdDomain && azureAdDomain.HasExchangeServices)
				{
					orgType = ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_EXCHANGEONLINE;
				}

				if (domain is OnPremiseManagedDomain onPremiseDomain)
				{
					if (onPremiseDomain.ExchangeInstalled)
					{
						orgType |= ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_ONPREMISE;
					}

					// EXTERNAL is set when at least one forest is possible for linked mailboxes.
					if (!OnPremiseExchangeOperations.GetForestsPossibleForLinkedMailboxes(onPremiseDomain).IsNullOrEmpty())
					{
						orgType |= ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_EXTERNAL;
					}
				}

				foreach (M365Tenant tenant in tenants)
				{
					cancellationToken.ThrowIfCancellationRequested();

					// Stops once an associated tenant is found and EXCHANGEONLINE is set, since
					// later tenants can only set these same values.
					if (hasAssociatedTenant && (orgType & ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_EXCHANGEONLINE) != 0)
					{
						break;
					}

					// A tenant whose scope can hold objects in this domain marks it associated,
					// and adds EXCHANGEONLINE if that tenant has Exchange Online enabled.
					if (tenant.AssociatedObjectsScope.CanHaveObjectsInDomain(domain.Name))
					{
						hasAssociatedTenant = true;

						if (tenant.IsExchangeOnlineEnabled)
						{
							orgType |= ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_EXCHANGEONLINE;
						}
					}
				}

				return new DomainExtraData()
				{
					HasAssociatedM365Tenant = hasAssociatedTenant,
					AvailableExchangeOrganizationTypes = orgType,
				};
			}


			/// <summary>
			/// Combines both sources into one int hash. It is only compared for equality and never
			/// for order, and its value can differ between processes.
			/// </summary>
			private static long GetSourceDataUsn()
			{
				return HashCode.Combine(
					ManagedDomainServices.GetLastKnownUsnChanged(),
					M365TenantManager.Instance.Cache.UpdateSequenceNumber);
			}
		}
	}
}
