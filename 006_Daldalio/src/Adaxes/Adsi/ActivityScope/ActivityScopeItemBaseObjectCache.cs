/*
 * Caches scope base objects by GUID so they can be bound without a directory lookup each time. An
 * entry holds a minimal search result with the path, objectGuid and objectClass, or nothing for an
 * object recorded as deleted. Every access to the dictionary takes a lock on it. A timer
 * periodically calls UpdateCache, which drops entries idle longer than idleItemLifetime and
 * entries whose object now has a different DN. Event bus notifications drop moved or deleted
 * objects at once, and Dispose stops both the timer and the subscription.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.EventBus;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.Adsi.ActivityScope
{
	internal sealed class ActivityScopeItemBaseObjectCache
		:
		IActivityScopeItemBaseObjectCache,
		IDisposable
	{
		public ActivityScopeItemBaseObjectCache(
			String clientName,
			ITimerFactory timerFactory,
			TimeSpan updateCacheInterval,
			TimeSpan idleItemLifetime)
		{
			this.clientName = clientName;
			this.items = new Dictionary<Guid, BaseObjectCacheItem>();
			this.idleItemLifetime = idleItemLifetime;
			this.timer = timerFactory.Create(this.UpdateCache, updateCacheInterval, false);

			this.eventsSubscription = EventBus.Instance.Subscribe<ObjectMovedEvent, ObjectDeletedEvent>(
				this.OnObjectMoved, this.OnObjectDeleted);

		}

		/// <summary>
		/// Returns true with a null object when the GUID was stored through SetDeletedObject.
		/// Binding happens outside the lock and also refreshes the entry's last access time.
		/// </summary>
		public Boolean TryGetObject(Guid objectGuid, out IAdmObject admObject)
		{
			BaseObjectCacheItem cacheItem;
			lock (this.items)
			{
				if (!this.items.TryGetValue(objectGuid, out cacheItem))
				{
					admObject = null;
					return false;
				}
			}

			admObject = cacheItem.BindToObject();
			return true;
		}

		public void SetObject(IAdmObject admObject)
		{
			this.SetObjectCore(admObject.ObjectInfo.ObjectGuid, admObject);
		}

		public void SetDeletedObject(Guid objectGuid)
		{
			this.SetObjectCore(objectGuid, null);
		}

		public void Dispose()
		{
			this.timer.Dispose();
			this.eventsSubscription.Dispose();
		}

		public void ResetCache()
		{
			lock (this.items)
			{
				this.items.Clear();
			}
		}

		/// <summary>
		/// Replaces any entry for the GUID, which resets its last access time to now.
		/// </summary>
		private void SetObjectCore(Guid objectGuid, IAdmObject admObject)
		{
			BaseObjectCacheItem cacheItem = new BaseObjectCacheItem(admObject);
			lock (this.items)
			{
				this.items[objectGuid] = cacheItem;
			}
		}

		/// <summary>
		/// Snapshots the dictionary under the lock, runs the directory search without holding it,
		/// then removes outdated GUIDs under the lock again. Exceptions are logged so the timer
		/// callback does not throw.
		/// </summary>
		private void UpdateCache()
		{
			try
			{
				Dictionary<Guid, BaseObjectCacheItem> cacheCopy;
				List<Guid> outdatedGuids;
				lock (this.items)
				{
					cacheCopy = new Dictionary<Guid, BaseObjectCacheItem>(this.items);
				}

				outdatedGuids = new List<Guid>();
				this.AddOutdatedItemGuids(cacheCopy, outdatedGuids);

				if (outdatedGuids.Count > 0)
				{
					lock (this.items)
					{
						foreach (Guid guid in outdatedGuids)
						{
							items.Remove(guid);
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger.Log(LogMessagesService.UnhandledExceptionId, this.clientName,
					new LogMessageOptions()
					{
						Exception = ex
					});
			}
		}

		private void AddOutdatedItemGuids(Dictionary<Guid, BaseObjectCacheItem> cacheCopy, List<Guid> outdatedGuids)
		{
			DateTime currentTime = DateTime.Now;
			List<Object> searchedItemGuids = new List<object>(cacheCopy.Count);
			foreach (KeyValuePair<Guid, BaseObjectCacheItem> pair in cacheCopy)
			{
				// For example, with a 10 minute lifetime, an entry last accessed at 10:00 is
				// removed on a run at 10:11, since 10:10 is earlier than 10:11.
				if (pair.Value.LastAccessTime.Add(this.idleItemLifetime) < currentTime)
				{
					// There were no hits for a long time - removing from cache
					outdatedGuids.Add(pair.Key);
					continue;
				}

				// We will look for changed objects in one search operation
				searchedItemGuids.Add(pair.Key.ToByteArray());
			}

			if (searchedItemGuids.Count == 0)
			{
				return;
			}

			var searcher = DirectorySearcherBuilder
				.Everywhere()
				.AddPropertiesToLoad("objectGuid")
				.Build();
			searcher.SearchParameters.SearchResultSourceFactory = new ObjectGuidSearchResultSourceFactory(searchedItemGuids, searchInBackend: true);

			// Only cached objects that the search returns are checked; an entry whose object is
			// not found stays until it goes idle.
			foreach (AdmSearchResult searchResult in searcher)
			{
				if (!searchResult.Properties.Contains("objectGuid"))
				{
					continue;
				}
						
				byte[] objectGuidBytes = searchResult.Properties["objectGuid"].Value as Byte[];
				if (objectGuidBytes == null)
				{
					continue;
				}

				Guid objectGuid = new(objectGuidBytes);
				if (cacheCopy.TryGetValue(objectGuid, out var cacheItem))
				{
					// IsUpToDate fails for a deleted-object entry or a changed DN, so an object
					// found again after being recorded as deleted is also dropped.
					if (!cacheItem.IsUpToDate(searchResult))
					{
						// The object is changed - removing from cache
						outdatedGuids.Add(objectGuid);
					}
				}
			}
		}

		private void OnObjectMoved(ObjectMovedEvent e)
		{
			lock (this.items)
			{
				this.items.Remove(e.ObjectInfo.ObjectGuid);
			}
		}

		private void OnObjectDeleted(ObjectDeletedEvent e)
		{
			lock (this.items)
			{
				this.items.Remove(e.ObjectInfo.ObjectGuid);
			}
		}

		private readonly Dictionary<Guid, BaseObjectCacheItem> items;
		private readonly IDisposable timer;
		private readonly String clientName;
		private readonly TimeSpan idleItemLifetime;
		private readonly IDisposable eventsSubscription;

		private class BaseObjectCacheItem
		{
			public BaseObjectCacheItem(IAdmObject baseObject)
			{
				if (baseObject != null)
				{
					this.baseObjectSearchResult = CreateSearchResult(baseObject);
				}
				this.LastAccessTime = DateTime.Now;
			}

			/// <summary>
			/// Stored as a file time in a long through Interlocked, so the timer thread can read it
			/// while BindToObject writes it, without taking the cache lock.
			/// </summary>
			public DateTime LastAccessTime
			{
				get
				{
					return DateTime.FromFileTime(Interlocked.Read(ref this.lastAccessTime));
				}
				private set
				{
					long fileTime = value.ToFileTime();
					Interlocked.Exchange(ref this.lastAccessTime, fileTime);
				}
			}

			public IAdmObject BindToObject()
			{
				this.LastAccessTime = DateTime.Now;
				if (this.baseObjectSearchResult == null)
				{
					return null;
				}
				return AdmObjectBinder.BindToObject(this.baseObjectSearchResult, clientContext: null, pipelined: false);
			}

			private static AdmSearchResult CreateSearchResult(IAdmObject baseObject)
			{
				AdmSearchResult searchResult = new AdmSearchResult(baseObject.ObjectInfo.Path);
				searchResult.Properties.Add(new AdmSearchResultProperty(
					"objectGuid", ADSTYPEENUM.ADSTYPE_OCTET_STRING, new object[] { baseObject.ObjectInfo.ObjectGuid.ToByteArray() }));

				string objectClassName = AdsiHelper.GetObjectClassName(baseObject);
				if (!String.IsNullOrEmpty(objectClassName))
				{
					searchResult.Properties.Add(new AdmSearchResultProperty(
						"objectClass", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, new object[] { objectClassName }));
				}

				return searchResult;
			}

			/// <summary>
			/// Only the DN is compared, ignoring case, so changes to other attributes keep the
			/// entry.
			/// </summary>
			public Boolean IsUpToDate(AdmSearchResult searchResult)
			{
				if (searchResult.AdsPath.PathType != AdsPathType.DN)
				{
					return false;
				}

				if (this.baseObjectSearchResult == null)
				{
					return false;
				}

				if (!StringComparer.OrdinalIgnoreCase.Equals(this.baseObjectSearchResult.AdsPath.DN, searchResult.AdsPath.DN))
				{
					return false;
				}

				return true;
			}

			private readonly AdmSearchResult baseObjectSearchResult;
			private Int64 lastAccessTime;
		}
	}
}
