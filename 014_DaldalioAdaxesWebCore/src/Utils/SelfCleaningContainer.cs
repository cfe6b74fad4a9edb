/*
 * A keyed store whose entries expire after their own sliding lifetime and are then removed, with
 * any IDisposable values disposed. Removal happens lazily when TryGetValue, Renew or ModifyItem
 * meets an expired entry. It also happens in bulk through Cleanup, which runs from a timer made by
 * the injected factory and before each GetItems. Every dictionary access locks the dictionary
 * itself, which subclasses can reach as SyncRoot, and removed values are always disposed after the
 * lock is released. Subclasses can keep expired entries by overriding CanItemBeRemoved.
 */
using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Utils.Logging;

namespace Daldalio.Adaxes.Web.Core.Utils
{
    public class SelfCleaningContainer<T> : IDisposable
    {
        /// <summary>
        /// Also serves as the lock object for every access below.
        /// </summary>
        private Dictionary<string, SelfCleaningContainerItem> container;
        private IDisposable timer;
        private ILogger logger;

        private bool disposed;

        public SelfCleaningContainer(
                ITimerFactory timerFactory, TimeSpan cleanupInterval, ILogger logger)
        {
            if (timerFactory == null)
            {
                throw new ArgumentNullException("timerFactory");
            }

            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            // CleanupAction is handed to the timer together with the interval, and the timer is
            // disposed along with the container.
            this.timer = timerFactory.Create(CleanupAction, cleanupInterval);
            this.container = new Dictionary<string, SelfCleaningContainerItem>();
            this.logger = logger;
        }

        public int Count
        {
            get
            {
                // The count includes expired entries that have not yet been cleaned up.
                lock (container)
                {
                    return container.Count;
                }
            }
        }

        /// <summary>
        /// Returns the dictionary used as the lock, so a subclass that locks it excludes every
        /// method of this class for as long as it holds the lock.
        /// </summary>
        protected object SyncRoot
        {
            get { return container; }
        }

        public void Add(string key, T item, TimeSpan lifeTime)
        {
            // Dictionary.Add throws on a duplicate key, including one whose entry has expired but
            // has not yet been cleaned up.
            lock (container)
            {
                container.Add(key, new SelfCleaningContainerItem(item, lifeTime));
            }
        }

        /// <summary>
        /// Removes the item with the given key from the dictionary.
        /// </summary>
        /// <param name="key">
        /// Key of the item to remove.
        /// </param>
        /// <returns>
        /// True if the item existed in the dictionary and was removed; false otherwise.
        /// </returns>
        public bool Remove(string key)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(key, "key");

            IDisposable itemToDispose = null;
            bool itemWasRemoved = false;
            try
            {
                lock (container)
                {
                    SelfCleaningContainerItem itemToRemove;
                    // The entry is removed even when it has expired or is protected by
                    // CanItemBeRemoved, and its value is disposed once the lock is released.
                    if (container.TryGetValue(key, out itemToRemove))
                    {
                        itemToDispose = itemToRemove.Value as IDisposable;
                        container.Remove(key);
                        itemWasRemoved = true;
                    }
                }
            }
            finally
            {
                DisposeOne(itemToDispose);
            }

            return itemWasRemoved;
        }

        /// <summary>
        /// Tries to get a dictionary's item by its key. If the item wasn't found or has expired
        /// then value is set to the default value.
        /// </summary>
        /// <param name="key">
        /// Key of the item.
        /// </param>
        /// <param name="value">
        /// The item's value.
        /// </param>
        /// <returns>
        /// True if the item was found and successfully set; false otherwise.
        /// </returns>
        public bool TryGetValue(string key, out T value)
        {
            IDisposable itemToDispose = null;
            try
            {
                lock (container)
                {
                    SelfCleaningContainerItem item;
                    if (container.TryGetValue(key, out item))
                    {
                        // An expired entry is treated as missing and removed on the spot rather
                        // than waiting for the next cleanup.
                        if (ShouldItemBeRemoved(item))
                        {
                            itemToDispose = item.Value as IDisposable;
                            container.Remove(key);
                            value = default(T);
                            return false;
                        }

                        value = item.Value;
                        return true;
                    }
                    else
                    {
                        value = default(T);
                        return false;
                    }
                }
            }
            finally
            {
                // The finally runs after the lock is released on every return path, so a value's
                // Dispose never runs while the lock is held.
                DisposeOne(itemToDispose);
            }
        }

        /// <summary>
        /// Restarts an entry's expiry from now using its original lifetime. An expired, removable
        /// entry is removed and disposed instead of revived, and false is returned.
        /// </summary>
        public bool Renew(string key)
        {
            IDisposable itemToDispose = null;
            try
            {
                lock (container)
                {
                    SelfCleaningContainerItem item;
                    if (container.TryGetValue(key, out item))
                    {
                        if (ShouldItemBeRemoved(item))
                        {
                            itemToDispose = item.Value as IDisposable;
                            container.Remove(key);
                            return false;
                        }

                        item.Renew();
                        return true;
                    }

                    return false;
                }
            }
            finally
            {
                DisposeOne(itemToDispose);
            }
        }

        public Dictionary<string, T> GetItems()
        {
            // Cleaning first keeps expired entries out of the snapshot. The copy is a new
            // dictionary, but its values are the same objects the container holds.
            Cleanup();
            Dictionary<string, T> copy;
            lock (container)
            {
                copy = new Dictionary<string, T>(container.Count);
                foreach (var pair in container)
                {
                    copy.Add(pair.Key, pair.Value.Value);
                }
            }
            return copy;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// The timer is disposed only when disposing is true, as Dispose() passes, but the
        /// remaining values are disposed and the dictionary cleared either way. The disposed flag
        /// makes later calls return at once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                timer.Dispose();
            }

            this.disposed = true;

            // Dispose all remaining items.
            List<IDisposable> itemsToDispose = new List<IDisposable>();
            try
            {
                lock (container)
                {
                    foreach (KeyValuePair<string, SelfCleaningContainerItem> pair in container)
                    {
                        IDisposable value = pair.Value.Value as IDisposable;
                        if (value != null)
                        {
                            itemsToDispose.Add(value);
                        }
                    }

                    container.Clear();
                }
            }
            finally
            {
                DisposeAll(itemsToDispose);
            }
        }

        /// <summary>
        /// Applies operation to an entry while holding the lock, so operation runs under it. A live
        /// entry gets operation(current value), and its expiry restarts with its own lifetime,
        /// ignoring lifeTime. When the entry is missing, or expired and removable, a new entry
        /// built from operation(default(T)) is stored only if lifeTime is given. A missing entry
        /// with no lifeTime stays missing, and default(T) is returned.
        /// </summary>
        protected T ModifyItem(string key, TimeSpan? lifeTime, Func<T, T> operation)
        {
            IDisposable itemToDispose = null;
            SelfCleaningContainerItem storedItem;
            try
            {
                lock (container)
                {
                    if (container.TryGetValue(key, out storedItem))
                    {
                        if (ShouldItemBeRemoved(storedItem))
                        {
                            // The old value is disposed after the lock is released, and the
                            // replacement starts from default(T), not from the old value.
                            container.Remove(key);

                            itemToDispose = storedItem.Value as IDisposable;

                            // Recreate the item if the new life time was specified.
                            if (lifeTime.HasValue)
                            {
                                storedItem = new SelfCleaningContainerItem(
                                    operation(default(T)), lifeTime.Value);

                                container.Add(key, storedItem);
                            }
                        }
                        else
                        {
                            // Modify the item and renew it.
                            storedItem.Value = operation(storedItem.Value);
                            storedItem.Renew();
                        }
                    }
                    else
                    {
                        // Check if the item should be added, skip otherwise.
                        if (lifeTime.HasValue)
                        {
                            storedItem = new SelfCleaningContainerItem(
                                operation(default(T)), lifeTime.Value);

                            container.Add(key, storedItem);
                        }
                    }
                }
            }
            finally
            {
                DisposeOne(itemToDispose);
            }

            return storedItem == null
                    ? default(T)
                    : storedItem.Value;
        }

        /// <summary>
        /// Return false to keep an entry past its expiry; every expiry check goes through this
        /// hook.
        /// </summary>
        protected virtual bool CanItemBeRemoved(T value)
        {
            return true;
        }

        private bool ShouldItemBeRemoved(SelfCleaningContainerItem item)
        {
            if (!CanItemBeRemoved(item.Value))
            {
                return false;
            }

            return item.IsExpired();
        }

        private void CleanupAction()
        {
            Cleanup();
        }

        private void Cleanup()
        {
            List<IDisposable> itemsToDispose = new List<IDisposable>();
            try
            {
                try
                {
                    lock (container)
                    {
                        // Keys are collected and removed after the loop because a Dictionary
                        // cannot be changed while it is being enumerated.
                        List<string> keysToRemove = new List<string>();
                        foreach (KeyValuePair<string, SelfCleaningContainerItem> pair in container)
                        {
                            if (ShouldItemBeRemoved(pair.Value))
                            {
                                keysToRemove.Add(pair.Key);

                                IDisposable value = pair.Value.Value as IDisposable;
                                if (value != null)
                                {
                                    itemsToDispose.Add(value);
                                }
                            }
                        }

                        foreach (string key in keysToRemove)
                        {
                            container.Remove(key);
                        }
                    }
                }
                finally
                {
                    // Try to dispose each remaining item.
                    DisposeAll(itemsToDispose);
                }
            }
            catch (Exception exception)
            {
                // Errors in a cleanup pass are logged and not rethrown, so a failing pass does not
                // reach the timer or the caller of GetItems.
                logger.Error(WebLogMessageIds.SelfCleaningContainerFailedCleanup, exception);
            }
        }

        private void DisposeAll(List<IDisposable> itemsToDispose)
        {
            foreach (IDisposable itemToDispose in itemsToDispose)
            {
                DisposeOne(itemToDispose);
            }
        }

        /// <summary>
        /// A null argument is a no-op, and any exception from Dispose is logged at trace level and
        /// swallowed, so one faulty value does not stop the others.
        /// </summary>
        private void DisposeOne(IDisposable itemToDispose)
        {
            try
            {
                if (itemToDispose != null)
                {
                    itemToDispose.Dispose();
                }
            }
            catch (Exception exception)
            {
                // Just suppress all the exceptions.
                // It doesn't care if we fail to dispose any of the items.
                logger.Trace("Failed to dispose the item: {0}", exception);
            }
        }

        /// <summary>
        /// Pairs a value with a sliding expiry measured against local clock time. Example: created
        /// at 10:00 with a 20-minute lifetime, it expires after 10:20, and a Renew at 10:15 moves
        /// that to 10:35.
        /// </summary>
        public class SelfCleaningContainerItem
        {
            private T value;
            private DateTime expirationTime;
            private TimeSpan lifeTime;

            public SelfCleaningContainerItem(T value, TimeSpan lifetime)
            {
                this.value = value;
                this.expirationTime = DateTime.Now.Add(lifetime);
                this.lifeTime = lifetime;
            }

            public T Value
            {
                get { return value; }
                // The setter lets ModifyItem replace a value in place without resetting the expiry
                // by itself.
                set { this.value = value; }
            }

            public bool IsExpired()
            {
                // The test is strictly later than the expiry time, so at exactly the expiry
                // instant the entry still counts as live.
                return DateTime.Now > expirationTime;
            }

            public void Renew()
            {
                expirationTime = DateTime.Now.Add(lifeTime);
            }
        }
    }
}
