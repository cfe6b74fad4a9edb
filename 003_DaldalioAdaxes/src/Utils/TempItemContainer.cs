using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Utils
{
	/// <summary>
	/// Contains a dictionary of in-memory expiring items.
	/// </summary>
	public class TempItemContainer<T> : IDisposable
		where T : ITempItemHolder
	{
		#region Fields/Constructors

		private readonly Dictionary<string, T> items;
		private readonly IDisposable cleanupTimer;

		/// <summary>
		/// Initializes container.
		/// </summary>
		/// <param name="timerFactory"><see cref="ITimerFactory"/> implementation used to create 
		/// timer that clear up expired items periodically.</param>
		/// <param name="cleanupPeriod">Interval between cleanups.</param>
		public TempItemContainer(ITimerFactory timerFactory, TimeSpan cleanupPeriod)
		{
			if (timerFactory == null)
			{
				throw new ArgumentNullException("timerFactory");
			}

			this.items = new Dictionary<string, T>();
			// The timer is one-shot per tick and rearmed after each cleanup, so cleanups never
			// overlap.
			this.cleanupTimer = timerFactory.Create(CleanupExpiredItems, cleanupPeriod, false);
		}

		/// <summary>
		/// Initializes container with <see cref="TimerFactory"/>.
		/// </summary>
		/// <param name="cleanupPeriod">Interval between cleanups.</param>
		internal TempItemContainer(TimeSpan cleanupPeriod)
			: this(new TimerFactory(), cleanupPeriod)
		{
		}

		/// <summary>
		/// Releases all resources used by instance of <see cref="TempItemContainer{T}"/>. 
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Item count limit. 
		/// If limit <b>is not</b> reached, item is added to the container.
		/// If limit <b>is</b> reached, <see cref="CheckNewItem"/> is called that cleans up expired items, and also checks the new item and may throw exception
		/// because it cannot be added.
		/// </summary>
		protected virtual int AdditionalCheckCountLimit
		{
			get { return 0; }
		}

		#endregion Fields/Constructors

		/// <summary>
		/// Gets total count of containing items.
		/// </summary>
		public int Count
		{
			get
			{
				// The count includes expired items that have not yet been cleaned up.
				lock (items)
				{
					return items.Count;
				}
			}
		}

		/// <summary>
		/// Adds item to container.
		/// </summary>
		public void Add(T itemHolder)
		{
			if (itemHolder == null)
			{
				throw new ArgumentNullException("itemHolder");
			}

			lock (items)
			{
				AddItemSafe(itemHolder);
			}
		}

		/// <summary>
		/// Checks existence of item with the specified key in container. 
		/// If item is expired (<see cref="ITempItemHolder.IsExpired"/> property equals true) 
		/// it is removed from container BUT the method returns false. 
		/// </summary>
		public bool ContainsKey(string key)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(key, "key");

			lock (items)
			{
				T existing;
				if (!items.TryGetValue(key, out existing))
				{
					return false;
				}

				if (existing.IsExpired)
				{
					RemoveItem(key);
					return false;
				}

				return true;
			}
		}

		/// <summary>
		/// Gets existing item with specified key.
		/// If existing item is expired (<see cref="ITempItemHolder.IsExpired"/> property equals true) 
		/// it is removed and new item is inserted instead.
		/// </summary>
		public T GetOrAdd(T itemHolder)
		{
			if (itemHolder == null)
			{
				throw new ArgumentNullException("itemHolder");
			}

			lock (items)
			{
				T existingItemHolder;
				if (TryGetUnsafe(itemHolder.Key, out existingItemHolder))
				{
					return existingItemHolder;
				}

				AddItemSafe(itemHolder);
				return itemHolder;
			}
		}

		/// <summary>
		/// Gets existing item with specified key.
		/// If existing item is expired (<see cref="ITempItemHolder.IsExpired"/> property equals true) 
		/// it is removed and result of calling <paramref name="itemCreator"/> method is inserted instead.
		/// </summary>
		public T GetOrAdd(string key, Func<T> itemCreator)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(key, "key");
			if (itemCreator == null)
			{
				throw new ArgumentNullException("itemCreator");
			}

			lock (items)
			{
				T existingItemHolder;
				if (TryGetUnsafe(key, out existingItemHolder))
				{
					return existingItemHolder;
				}

				// The creator runs inside the lock, and its item is stored under its own Key,
				// which may differ from the requested key; a duplicate key throws.
				T newItemHolder = itemCreator.Invoke();
				items.Add(newItemHolder.Key, newItemHolder);
				return newItemHolder;
			}
		}

		/// <summary>
		/// Gets all not expired items.
		/// </summary>
		public IList<T> GetAll()
		{
			lock (items)
			{
				if (items.Count == 0)
				{
					return Array.Empty<T>();
				}

				List<T> list = new List<T>(items.Count);
				// Expired items are skipped but not removed here.
				foreach (var pair in items)
				{
					if (!pair.Value.IsExpired)
					{
						list.Add(pair.Value);
					}
				}
				return list;
			}
		}

		/// <summary>
		/// Sets (adds or updated) item but does not check its existence and expiration (even limit checks!). 
		/// </summary>
		public void Set(T itemHolder)
		{
			if (itemHolder == null)
			{
				throw new ArgumentNullException("itemHolder");
			}

			lock (items)
			{
				// Overwrites without NotifyRemove on any replaced item.
				items[itemHolder.Key] = itemHolder;
			}
		}

		/// <summary>
		/// Removes item from container.
		/// </summary>
		public void Remove(string key)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(key, "key");

			lock (items)
			{
				RemoveItem(key);
			}
		}

		/// <summary>
		/// Removes the specified item by strict comparison (<see cref="ITempItemHolder.Key"/> and reference itself) from container.
		/// </summary>
		public void Remove(T item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			lock (items)
			{
				T existing;
				// Removes only when the stored item equals the given one, so a newer item under
				// the same key is kept.
				if (items.TryGetValue(item.Key, out existing) && object.Equals(item, existing))
				{
					RemoveItem(item.Key);
				}
			}
		}

		/// <summary>
		/// Gets item with the specified key from container. 
		/// If item is expired (<see cref="ITempItemHolder.IsExpired"/> property equals true) 
		/// it is removed from container BUT the method returns false. 
		/// </summary>
		public bool TryGet(string key, out T result)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(key, "key");

			lock (items)
			{
				return TryGetUnsafe(key, out result);
			}
		}

		/// <summary>
		/// Clears all items in container. Even expired items are removed.
		/// </summary>
		public void Clear()
		{
			// Notifications are collected under the lock and sent after it is released, so
			// handlers cannot block other callers or re-enter the lock.
			List<ITempItemOnRemove> itemsOnRemove = null;

			lock (items)
			{
				foreach (KeyValuePair<string, T> item in items)
				{
					if (item.Value is ITempItemOnRemove implementation)
					{
						if (itemsOnRemove == null)
							itemsOnRemove = new List<ITempItemOnRemove>();

						itemsOnRemove.Add(implementation);
					}
				}
				items.Clear();
			}

			if (itemsOnRemove != null)
			{
				foreach (ITempItemOnRemove item in itemsOnRemove)
				{
					item.NotifyRemove();
				}
			}
		}

		#region Protected/internal methods

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.cleanupTimer.Dispose();
			}
		}

		/// <summary>
		/// This method is called each time when new item is added and limit <see cref="AdditionalCheckCountLimit"/> is not zero.
		/// No items are removed automatically at this receipt. Usually significant effort is required to fetch expired items from the underlying store. 
		/// So it is up to derived class to call cleanup method or not.
		/// </summary>
		protected virtual void CheckNewItem(T newItemHolder, ICollection<T> currentItems)
		{
		}

		protected virtual void OnBeforeCleanupExpiredItems()
		{
		}

		#endregion Protected/internal methods

		#region Private methods

		private void AddItemSafe(T itemHolder)
		{
			// A limit of 0 disables the check; otherwise CheckNewItem sees the current items
			// before the add, and Add still throws on a duplicate key.
			if (AdditionalCheckCountLimit != 0 && items.Count >= AdditionalCheckCountLimit)
			{
				CheckNewItem(itemHolder, items.Values);
			}
			items.Add(itemHolder.Key, itemHolder);
		}

		private bool TryGetUnsafe(string key, out T result)
		{
			if (!items.TryGetValue(key, out result))
			{
				return false;
			}

			if (result.IsExpired)
			{
				RemoveItem(key);
				result = default(T);
				return false;
			}

			return true;
		}

		private void CleanupExpiredItems()
		{
			// Runs outside the lock so derived classes can do slow work without blocking callers.
			OnBeforeCleanupExpiredItems();

			lock (items)
			{
				List<string> expiredItems = new List<string>();
				foreach (KeyValuePair<string, T> pair in this.items)
				{
					if (pair.Value.IsExpired)
					{
						expiredItems.Add(pair.Key);
					}
				}

				foreach (string key in expiredItems)
				{
					RemoveItem(key);
				}
			}
		}

		private void RemoveItem(string key)
		{
			T item;
			if (items.TryGetValue(key, out item))
			{
				items.Remove(key);
				(item as ITempItemOnRemove)?.NotifyRemove();
			}
		}

		#endregion Private methods
	}
}
