/*
 * Keeps data objects in an in-memory dictionary under generated keys and drops entries that have
 * gone unused for longer than a set idle lifetime. Derived classes supply keys through GenerateKey
 * and may refuse removal of an idle item through CanRemoveIdleItem. A one-shot timer fires after
 * each idle lifetime, runs a cleanup pass under the dictionary lock and then re-arms itself, so
 * passes never overlap. Getting or touching an item refreshes its last-access time. Every public
 * entry point checks the disposed flag first, and Dispose stops the timer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.Common
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506",
        Justification = "Class library design.")]
    public abstract class CacheItemManager<TKey, TData> : IDisposable
        where TData : class
    {
        /// <summary>
        /// Every read and write of this dictionary happens inside lock(items), whether from request
        /// threads or from the cleanup pass on the timer thread.
        /// </summary>
        readonly Dictionary<TKey, CacheItem> items;
        /// <summary>
        /// The timer is one-shot, with an infinite period, and is re-armed only after each pass
        /// finishes.
        /// </summary>
        readonly Timer cleanupTimer;
        readonly TimeSpan idleItemLifetime;
        /// <summary>
        /// When true, AddItem asks for new keys until it finds an unused one. When false, a
        /// duplicate key makes Dictionary.Add throw ArgumentException.
        /// </summary>
        readonly bool areKeyConflictsPossible;
        readonly string itemNotFoundMessage;

        bool disposed;

        protected CacheItemManager(TimeSpan idleItemLifetime,
            bool areKeyConflictsPossible, string itemNotFoundMessage)
        {
            this.idleItemLifetime = idleItemLifetime;
            this.areKeyConflictsPossible = areKeyConflictsPossible;
            this.itemNotFoundMessage = itemNotFoundMessage;

            items = new Dictionary<TKey, CacheItem>();
            // This Timer constructor creates the timer stopped, and WindUpCleanupTimer gives it
            // its first due time.
            cleanupTimer = new Timer(new TimerCallback(CleanupTimerCallback));

            WindUpCleanupTimer();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The null and disposed checks come before key generation, so GenerateKey never sees a
        /// null item.
        /// </summary>
        protected TKey AddItem(TData item)
        {
            if (item == null)
                throw new ArgumentNullException("item");
            ExceptionHelper.ThrowIfObjectDisposed(disposed, GetType());

            TKey key = GenerateKey(item);
            lock (items)
            {
                if (areKeyConflictsPossible)
                {
                    // GenerateKey must return a fresh key on each call for the same item, or this
                    // loop does not end.
                    while (items.ContainsKey(key))
                    {
                        key = GenerateKey(item);
                    }
                }
                items.Add(key, new CacheItem(item));
            }
            return key;
        }

        /// <summary>
        /// Throws CacheItemNotFoundException for keys never added, removed, or dropped by cleanup.
        /// A successful read restarts the item's idle clock.
        /// </summary>
        protected TData GetItem(TKey key)
        {
            ExceptionHelper.ThrowIfObjectDisposed(disposed, GetType());

            CacheItem item = GetCacheItem(key);
            item.Touch();
            return item.Data;
        }

        protected void RemoveItem(TKey key)
        {
            ExceptionHelper.ThrowIfObjectDisposed(disposed, GetType());

            lock (items)
            {
                // Removing a key that is not present does nothing.
                items.Remove(key);
            }
        }

        protected abstract TKey GenerateKey(TData item);

        /// <summary>
        /// Called during the cleanup pass while the items lock is held and the dictionary is being
        /// enumerated. Returning false keeps an idle item until at least the next pass.
        /// </summary>
        protected virtual bool CanRemoveIdleItem(TData item)
        {
            return true;
        }

        /// <summary>
        /// The flag is set before anything else, so repeated calls return at once. The timer is
        /// disposed only on explicit disposal, not from a finalizer path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            disposed = true;

            if (disposing)
            {
                cleanupTimer.Dispose();
            }
        }

        /// <summary>
        /// Same lookup and refresh as GetItem without returning the data. Use it to keep an item
        /// alive.
        /// </summary>
        protected void TouchItem(TKey key)
        {
            ExceptionHelper.ThrowIfObjectDisposed(disposed, GetType());

            CacheItem item = GetCacheItem(key);
            item.Touch();
        }

        /// <summary>
        /// The lock covers only the lookup. Touch on the returned item uses the item's own lock.
        /// </summary>
        CacheItem GetCacheItem(TKey key)
        {
            CacheItem item;
            lock (items)
            {
                if (!items.TryGetValue(key, out item))
                    throw new CacheItemNotFoundException(itemNotFoundMessage);
            }
            return item;
        }

        /// <summary>
        /// Errors are logged rather than rethrown, because an exception escaping a timer callback
        /// would end the process. The finally block re-arms the timer, so one failed pass does not
        /// stop later ones.
        /// </summary>
        void CleanupTimerCallback(object state)
        {
            try
            {
                CleanupDeadWorkItems();
            }
            catch (Exception e)
            {
                BackgroundThreadException ex = new BackgroundThreadException(
                    Strings.ErrorDeadCacheItems, e);
                Logger.Log(MessageType.Error, ex);
            }
            finally
            {
                try
                {
                    // Change on a timer disposed during the pass throws ObjectDisposedException,
                    // which ends the cycle here.
                    WindUpCleanupTimer();
                }
                catch (ObjectDisposedException)
                {
                    // The manager was disposed during the pass; no further passes are needed.
                }
            }
        }

        void WindUpCleanupTimer()
        {
            // For example, a 20-minute lifetime gives a due time of 1,200,000 ms that fires once.
            // The cast drops any fraction of a millisecond.
            cleanupTimer.Change((long)idleItemLifetime.TotalMilliseconds,
                Timeout.Infinite);
        }

        void CleanupDeadWorkItems()
        {
            // Keys are collected first and removed after the loop, because removing from a
            // Dictionary while enumerating it makes the enumerator throw.
            List<TKey> removedItems = new List<TKey>();
            lock (items)
            {
                foreach (KeyValuePair<TKey, CacheItem> pair in items)
                {
                    // For example, with a 20-minute lifetime an item last used at 10:00 is kept by
                    // a pass at 10:15 (10:20 >= 10:15) and removed by one at 10:25. Because passes
                    // run once per lifetime, an item can sit idle for nearly two lifetimes before
                    // it goes.
                    if (pair.Value.LastAccess.Add(idleItemLifetime) >= DateTime.Now)
                        continue;
                    if (!CanRemoveIdleItem(pair.Value.Data))
                        continue;
                    removedItems.Add(pair.Key);
                }
                foreach (TKey key in removedItems)
                {
                    items.Remove(key);
                }
            }
        }

        /// <summary>
        /// Each item locks on itself around lastAccess, so a touch from a request thread and a read
        /// by the cleanup pass never see a torn 64-bit DateTime.
        /// </summary>
        sealed class CacheItem
        {
            readonly TData data;
            DateTime lastAccess;

            public CacheItem(TData data)
            {
                this.data = data;
                this.lastAccess = DateTime.Now;
            }

            public TData Data
            {
                get
                {
                    return data;
                }
            }

            public DateTime LastAccess
            {
                get
                {
                    DateTime result;
                    lock (this)
                    {
                        result = lastAccess;
                    }
                    return result;
                }
            }

            public void Touch()
            {
                lock (this)
                {
                    lastAccess = DateTime.Now;
                }
            }
        }
    }
}
