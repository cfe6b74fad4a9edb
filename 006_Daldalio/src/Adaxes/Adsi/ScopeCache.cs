/*
 * Caches, for each scope item GUID, whether given object DNs were found to be in that scope, and
 * clears the whole cache when directory data may have changed. Callers use ArrangeObjectDNs to
 * split DNs into cached in-scope, cached not-in-scope and unknown ones, resolve the unknown ones
 * themselves, and record the outcome with SetObjectDNsInfo. A timer compares the highest committed
 * USNs of managed domains and the backend server with the map saved at the last USN-based reset,
 * and clears the cache when they differ. Event bus notifications about moved objects and
 * membership changes clear it at once. The item dictionary and each item's map have separate
 * locks, while the USN map and reset time are swapped with Interlocked.
 */
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Utils;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.Adsi
{
	internal sealed class ScopeCache : IDisposable
	{
		private Dictionary<string, long> _domainHighestCommittedUsnMap;
		private readonly Dictionary<Guid, ScopeItemCache> _items = new Dictionary<Guid, ScopeItemCache>();
		private readonly string _clientName;
		private readonly TimeSpan _minCacheLiveTime;
		private Timer _timer;
		/// <summary>
		/// The reset time is stored as a file time in a long so it can be read and written
		/// atomically with Interlocked; zero means no reset has been recorded and reads as
		/// DateTime.MinValue.
		/// </summary>
		private long _lastResetTimestamp;
		/// <summary>
		/// Set to 1 by the first Dispose call; later calls see 1 and do nothing.
		/// </summary>
		private int _disposed;
		private readonly IDisposable _eventsSubscription;


		public ScopeCache(TimeSpan minCacheLiveTime, TimeSpan checkHighestCommittedUsnInterval, string clientName)
		{
			_minCacheLiveTime = minCacheLiveTime;
			_clientName = clientName;
			// Treating construction as a reset makes the first timer check wait the full minimum
			// live time.
			LastResetTime = DateTime.Now;
			_domainHighestCommittedUsnMap = ReadAllHighestCommittedUsns();
			_eventsSubscription = Daldalio.Adaxes.Utils.EventBus.EventBus.Instance.Subscribe<ObjectModifiedEvent, ObjectMovedEvent>(OnObjectModified, OnObjectMoved);
			_timer = new Timer(TimerCallback, null, checkHighestCommittedUsnInterval, checkHighestCommittedUsnInterval);
		}


		public void Dispose()
		{
			if (Interlocked.Exchange(ref _disposed, 1) == 0) 
			{
				_timer.Dispose();
				_timer = null;
				_eventsSubscription.Dispose();
			}
		}


		private DateTime LastResetTime
		{
			get
			{
				var lastResetTimestamp = Interlocked.Read(ref _lastResetTimestamp);

				if (lastResetTimestamp == 0) 
				{
					return DateTime.MinValue;
				}

				return DateTime.FromFileTime(lastResetTimestamp);
			}
			set
			{
				var newLastResetTimestamp = value.ToFileTime();

				Interlocked.Exchange(ref _lastResetTimestamp, newLastResetTimestamp);
			}
		}


		public ScopeCacheArrangedObjectDNs ArrangeObjectDNs(Guid scopeItemGuid, ICollection<string> objectDNs)
		{
			ScopeItemCache scopeItemCache;

			lock (_items) 
			{
				if (!_items.TryGetValue(scopeItemGuid, out scopeItemCache)) 
				{
					scopeItemCache = null;
				}
			}

			ScopeCacheArrangedObjectDNs result;

			// With no entry for the GUID, every DN is reported as unknown, in input order; the
			// dictionary lock covers only the lookup, and the item's own lock guards its map.
			if (scopeItemCache == null) 
			{
				result = new ScopeCacheArrangedObjectDNs();
				foreach (var objectDN in objectDNs)
				{
					result.UnknownObjectDNs.AddLast(objectDN);
				}
			}
			else 
			{
				result = scopeItemCache.ArrangeObjectDNs(objectDNs);
			}

			return result;
		}


		public void SetObjectDNsInfo(Guid scopeItemGuid, ICollection<string> allObjectDNs,
			ICollection<string> inScopeObjectDNs)
		{
			ScopeItemCache scopeItemCache;

			lock (_items) 
			{
				// The entry is created on first use, so recording results is what starts caching
				// for a scope item.
				if (!_items.TryGetValue(scopeItemGuid, out scopeItemCache)) 
				{
					scopeItemCache = new ScopeItemCache();
					_items.Add(scopeItemGuid, scopeItemCache);
				}
			}

			scopeItemCache.SetObjectDNsInfo(allObjectDNs, inScopeObjectDNs);
		}


		public void Reset()
		{
			var actualDomainHighestCommittedUsnMap = ReadAllHighestCommittedUsns();

			Reset(actualDomainHighestCommittedUsnMap);
		}


		private void TimerCallback(object state)
		{
			try 
			{
				// The check is skipped until the minimum live time has passed since the last reset
				// of any kind: with a reset at 10:00 and a five-minute minimum, a tick at 10:03
				// returns and a tick at 10:06 reads the USNs.
				if (LastResetTime + _minCacheLiveTime > DateTime.Now) 
				{
					// min cache live time not expired yet
					return;
				}

				var currentDomainHighestCommittedUsnMap = _domainHighestCommittedUsnMap;
				var actualDomainHighestCommittedUsnMap = ReadAllHighestCommittedUsns();

				if (AreHighestCommittedUsnsSame(currentDomainHighestCommittedUsnMap, actualDomainHighestCommittedUsnMap))
				{
					return;
				}

				Reset(actualDomainHighestCommittedUsnMap);
			}
			catch (Exception e)
			{
				// Any failure, including a failed read of the backend server, is logged under the
				// client name instead of leaving the timer callback.
				Logger.Log(
					LogMessagesService.UnhandledExceptionId,
					_clientName,
					new LogMessageOptions
					{
						Exception = e
					});
			}
		}


		private static bool AreHighestCommittedUsnsSame(Dictionary<string, long> currentDomainHighestCommittedUsnMap,
			Dictionary<string, long> actualDomainHighestCommittedUsnMap)
		{
			// Maps with different counts are treated as different, so a domain that stops
			// operating or can no longer be read also causes a reset.
			if (currentDomainHighestCommittedUsnMap.Count != actualDomainHighestCommittedUsnMap.Count)
				return false;

			foreach (var kvp in currentDomainHighestCommittedUsnMap)
			{
				long actualHighestCommittedUsn;
				if (!actualDomainHighestCommittedUsnMap.TryGetValue(kvp.Key, out actualHighestCommittedUsn))
					return false;

				if (kvp.Value != actualHighestCommittedUsn)
					return false;
			}

			return true;
		}


		private static Dictionary<string, long> ReadAllHighestCommittedUsns()
		{
			var managedDomains = ManagedDomainServices.AllManagedDomains;

			var domainHighestCommittedUsnMap =
				new Dictionary<string, long>(managedDomains.Length, StringComparer.OrdinalIgnoreCase);
			foreach (var domain in managedDomains)
			{
				// Domains that are not operating, Azure AD directories and servers that throw
				// COMException are left out of the map instead of failing the whole read.
				if (!domain.Status.IsOperating) continue;
				if (domain.DirectoryType == DirectoryType.AzureAD)
					continue;

				long highestCommittedUsn;

				try
				{
					highestCommittedUsn = ReadServerHighestCommittedUsn(domain.Name);
				}
				catch (COMException)
				{
					continue;
				}

				domainHighestCommittedUsnMap.Add(domain.Name, highestCommittedUsn);
			}

			// The backend server is read without a catch, so a failure here reaches the caller.
			var backendServerHighestCommittedUsn = ReadServerHighestCommittedUsn(BackendInfo.Instance.Server);
			domainHighestCommittedUsnMap.Add(BackendInfo.Instance.Server, backendServerHighestCommittedUsn);

			return domainHighestCommittedUsnMap;
		}


		private static long ReadServerHighestCommittedUsn(string server)
		{
			var connector = DirectoryConnectorProvider.Instance.GetConnector(server);
			var serverInfo = connector.GetServerInfo(server);
			var rootDse = serverInfo.RootDse;
			var highestCommittedUsn = rootDse.FetchHighestCommittedUsn();
			return highestCommittedUsn;
		}


		private void OnObjectMoved(ObjectMovedEvent eventArgs)
		{
			// Passing null clears the cached items and restarts the live time but keeps the saved
			// USN map, so the next timer check still compares against the last values read.
			Reset(null);
		}


		private void OnObjectModified(ObjectModifiedEvent eventArgs)
		{
			// Only changes to member or adm-BusinessUnitMembershipRules clear the cache; other
			// attribute edits leave it in place.
			if (eventArgs.ModifiedAttributes.Contains("member") || eventArgs.ModifiedAttributes.Contains("adm-BusinessUnitMembershipRules"))
			{
				Reset(null);
			}
		}


		private void Reset(Dictionary<string, long> actualDomainHighestCommittedUsnMap)
		{
			if (actualDomainHighestCommittedUsnMap != null) 
			{
				Interlocked.Exchange(ref _domainHighestCommittedUsnMap, actualDomainHighestCommittedUsnMap);
			}

			lock (_items) 
			{
				_items.Clear();
			}

			LastResetTime = DateTime.Now;
		}


		private class ScopeItemCache
		{
			/// <summary>
			/// DNs are compared case-insensitively; true marks a DN last recorded as in scope.
			/// </summary>
			private readonly Dictionary<string, bool> _map = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);


			public ScopeCacheArrangedObjectDNs ArrangeObjectDNs(ICollection<string> objectDNs)
			{
				var scopeCacheArrangedDNs = new ScopeCacheArrangedObjectDNs();

				lock (_map) 
				{
					foreach (var objectDN in objectDNs)
					{
						bool isInScope;
						if (_map.TryGetValue(objectDN, out isInScope))
						{
							if (isInScope)
							{
								scopeCacheArrangedDNs.InScopeObjectDNs.AddLast(objectDN);
							}
							else 
							{
								scopeCacheArrangedDNs.NotInScopeObjectDNs.AddLast(objectDN);
							}
						}
						else 
						{
							scopeCacheArrangedDNs.UnknownObjectDNs.AddLast(objectDN);
						}
					}
				}

				return scopeCacheArrangedDNs;
			}


			public void SetObjectDNsInfo(ICollection<string> allObjectDNs, ICollection<string> inScopeObjectDNs)
			{
				// Every DN in allObjectDNs is written, replacing earlier values, and is marked in
				// scope only if inScopeObjectDNs also holds it; DNs found only in inScopeObjectDNs
				// are not recorded. Example: all {A, B} with in-scope {b} gives A false and B
				// true.
				var inScopeObjectDNsHash = new HashSet<string>(inScopeObjectDNs, StringComparer.OrdinalIgnoreCase);

				lock (_map) 
				{
					foreach (var objectDN in allObjectDNs)
					{
						_map[objectDN] = inScopeObjectDNsHash.Contains(objectDN);
					}
				}
			}
		}
	}
}
