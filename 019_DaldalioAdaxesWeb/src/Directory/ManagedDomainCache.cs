/*
 * Keeps one process-wide, periodically refreshed list of the domains that the service reports as
 * managed, grouped into forests. Every public lookup locks the shared static cache, refreshes it
 * if it was never filled or was last checked 30 or more seconds ago, and then reads it. A refresh
 * groups operating domains by forest name and puts all non-operating domains into one trailing
 * forest with a null name. The cache is static, so all instances share it, and the instance that
 * triggers a refresh supplies the service that is queried.
 */
using System;
using System.Collections.Generic;

using ADM_MANAGEDDOMAINSTATUS_ENUM =
	Daldalio.Adaxes.Interop.Adsi.PersistentObjects.ADM_MANAGEDDOMAINSTATUS_ENUM;
using IAdmManagedDomainInfo =
	Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IAdmManagedDomainInfo;
using IAdmService =
	Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IAdmService;
using IADsCollection =
	Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IADsCollection;
using InvalidDomainException = Daldalio.Adaxes.Adsi.Exceptions.InvalidDomainException;
using ExceptionHelper = Daldalio.Adaxes.Utils.ExceptionHelper;
using DomainFunctionality = Daldalio.Adaxes.Directory.ServerInfo.DomainFunctionality;

namespace Daldalio.Adaxes.Web.Directory
{
	public class ManagedDomainCache
	{
		#region Constructors
		public ManagedDomainCache(IAdmService service)
		{
			if (service == null)
			{
				throw new ArgumentNullException("service");
			}
			this.service = service;
		}
		#endregion


		#region Methods
		/// <summary>
		/// Returns a new list, so callers cannot change the cached list, but the ManagedForest
		/// objects in it are the cached ones.
		/// </summary>
		public ICollection<ManagedForest> GetForests()
		{
			lock (cacheInfo)
			{
				EnsureCacheIsInitializedAndUpToDate();
				List<ManagedForest> forests = new List<ManagedForest>(
					cacheInfo.Forests);

				return forests;
			}
		}
		/// <summary>
		/// With onlyOperational true, domains whose status is not operating are skipped, which
		/// drops every member of the null-named forest.
		/// </summary>
		public ICollection<ManagedDomain> GetDomains(bool onlyOperational)
		{
			List<ManagedDomain> allManagedDomains = new List<ManagedDomain>();
			lock (cacheInfo)
			{
				EnsureCacheIsInitializedAndUpToDate();
				foreach (ManagedForest forest in cacheInfo.Forests)
				{
					if (!onlyOperational)
					{
						allManagedDomains.AddRange(forest.Domains);
					}
					else
					{
						foreach (ManagedDomain domain in forest.Domains)
						{
							if (domain.Status == ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_OPERATING)
							{
								allManagedDomains.Add(domain);
							}
						}
					}
				}
			}
			return allManagedDomains;
		}
		/// <summary>
		/// Matches the name case-insensitively and returns a copy of the whole forest that contains
		/// it. For a non-operating domain this is the null-named forest holding all non-operating
		/// domains. An unknown name throws InvalidDomainException with the unregistered status.
		/// </summary>
		public ICollection<ManagedDomain> GetDomainsFromTheSameForest(
			string domainName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(domainName, "domainName");

			lock (cacheInfo)
			{
				EnsureCacheIsInitializedAndUpToDate();
				foreach (ManagedForest forest in cacheInfo.Forests)
				{
					foreach (ManagedDomain domain in forest.Domains)
					{
						if (StringComparer.OrdinalIgnoreCase.Equals(domain.Name, domainName))
						{
							return new List<ManagedDomain>(forest.Domains);
						}
					}
				}
			}
			throw new InvalidDomainException(ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_UNREGISTERED);
		}
		/// <summary>
		/// Returns the cached ManagedDomain instance itself, not a copy.
		/// </summary>
		public ManagedDomain GetDomain(string domainName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(domainName, "domainName");

			lock (cacheInfo)
			{
				EnsureCacheIsInitializedAndUpToDate();
				foreach (ManagedForest forest in cacheInfo.Forests)
				{
					foreach (ManagedDomain domain in forest.Domains)
					{
						if (StringComparer.OrdinalIgnoreCase.Equals(domain.Name, domainName))
						{
							return domain;
						}
					}
				}
			}
			throw new InvalidDomainException(ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_UNREGISTERED);
		}
		#endregion


		#region Private methods
		/// <summary>
		/// Callers must hold the lock on cacheInfo, because a refresh clears and refills the shared
		/// forest list in place.
		/// </summary>
		private void EnsureCacheIsInitializedAndUpToDate()
		{
			if (!cacheInfo.Initialized)
			{
				FetchManagedForests();
			}
			else
			{
				if (!IsCacheUpToDate())
				{
					FetchManagedForests();
				}
			}
		}
		private static bool IsCacheUpToDate()
		{
			// Example: a check at 10:00:00 gives an expiry of 10:00:30, so a call at exactly
			// 10:00:30 already counts as stale because the comparison is strict.
			DateTime cacheExpires = cacheInfo.CacheLastChecked.Add(cacheRefreshTimeout);
			return (cacheExpires > DateTime.Now);
		}
		private void FetchManagedForests()
		{
			// Stamping the time before the query also makes Initialized true. If the query throws,
			// the old forest list stays and the next refresh waits another 30 seconds.
			cacheInfo.CacheLastChecked = DateTime.Now;

			// Keys compare case-insensitively, so forest names that differ only in case share one
			// group. The empty key collects the non-operating domains.
			Dictionary<string, List<ManagedDomain>> managedDomainsInfo = new Dictionary<string, List<ManagedDomain>>(StringComparer.OrdinalIgnoreCase);
			IADsCollection domainInfos = service.GetManagedDomains();
			foreach (IAdmManagedDomainInfo domainInfo in domainInfos)
			{
				ManagedDomain domain;
				string forestName;

				if (domainInfo.Status == ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_OPERATING)
				{
					domain = new ManagedDomain(
						domainInfo.Name,
						domainInfo.Status,
						domainInfo.DefaultNamingContext,
						domainInfo.Mode);
					forestName = domainInfo.Forest;
				}
				else
				{
					domain = new ManagedDomain(
						domainInfo.Name, domainInfo.Status, null,
						DomainFunctionality.Undefined);
					forestName = string.Empty;
				}

				List<ManagedDomain> forestInfo;
				if (!managedDomainsInfo.TryGetValue(forestName, out forestInfo))
				{
					forestInfo = new List<ManagedDomain>();
					managedDomainsInfo.Add(forestName, forestInfo);
				}
				forestInfo.Add(domain);
			}

			// Example: operating A and B in forest F plus non-operating C give forest F {A, B},
			// then the null-named forest {C}, which is always added after the named ones.
			cacheInfo.Forests.Clear();
			foreach (KeyValuePair<string, List<ManagedDomain>> forestInfo in managedDomainsInfo)
			{
				if (!string.IsNullOrEmpty(forestInfo.Key))
				{
					string forestName = forestInfo.Key;
					cacheInfo.Forests.Add(new ManagedForest(forestName, forestInfo.Value));
				}
			}

			List<ManagedDomain> unknownForestInfo;
			if (managedDomainsInfo.TryGetValue(string.Empty, out unknownForestInfo))
			{
				cacheInfo.Forests.Add(new ManagedForest(null, unknownForestInfo));
			}
		}
		#endregion

		#region Fields
		private IAdmService service;
		private static readonly TimeSpan cacheRefreshTimeout = new TimeSpan(0, 0, 30);
		/// <summary>
		/// Static, so one cache and one lock object are shared by all instances.
		/// </summary>
		private static CacheInfo cacheInfo = new CacheInfo();
		#endregion

		#region Cache structure
		private class CacheInfo
		{
			#region Properties
			public List<ManagedForest> Forests
			{
				get { return forests; }
			}
			public DateTime CacheLastChecked
			{
				get { return cacheLastChecked; }
				set { cacheLastChecked = value; }
			}
			public bool Initialized
			{
				get { return cacheLastChecked != DateTime.MinValue; }
			}
			#endregion

			#region Fields
			private List<ManagedForest> forests = new List<ManagedForest>();
			private DateTime cacheLastChecked = DateTime.MinValue;
			#endregion
		}
		#endregion
	}
}
