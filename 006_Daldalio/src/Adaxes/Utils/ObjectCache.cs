/*
 * Keeps values in a keyed cache and sweeps out the ones that go unused, on a timer that fires
 * every timerPeriod. Each dictionary value is either a CacheItem, which holds its value strongly,
 * or a WeakReference to one. GetItem refreshes an entry's access time, and turns a weak entry back
 * into a strong one if its target is still alive. Each sweep either weakens or drops stale
 * entries, and drops weak entries whose target has been collected. All state is guarded by locking
 * on the instance.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Daldalio.Adaxes.Utils;

/// <summary>
/// Auto cleaning dictionary.
/// Removes objects that has not been accessed for timerPeriod and
/// objects that was collected by the garbage collector (weak references only).
/// </summary>
internal class ObjectCache<TKey, TValue> : IDisposable where TValue : class
{
    /// <summary>
    /// Holds a value together with its last access time, which the sweep uses to decide whether the
    /// entry is stale.
    /// </summary>
    private class CacheItem
    {
        public readonly TValue Value;
        public DateTime LastAccess;

        public CacheItem(TValue value, DateTime lastAccess)
        {
            Value = value;
            LastAccess = lastAccess;
        }
    }

    private Dictionary<TKey, object> dictionary;
    private Timer timer;

    private bool disposed;
    private readonly TimeSpan timerPeriod;
    private readonly bool useWeakReferences;

    public ObjectCache(TimeSpan timerPeriod, bool useWeakReferences)
    {
        this.timerPeriod = timerPeriod;

        dictionary = new Dictionary<TKey, object>();

        this.useWeakReferences = useWeakReferences;

        // The first tick comes one full period after construction, and ticks then repeat every
        // period.
        timer = new Timer(TimerCallback, null, this.timerPeriod, this.timerPeriod);
    }

    #region IDisposable Members

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    #endregion

    public int Count
    {
        get
        {
            lock (this)
                return dictionary.Count;
        }
    }

    /// <summary>
    /// Gets the item with the specified id.
    /// </summary>
    /// <param name="id">The id of item to retrieve</param>
    /// <returns>The found item or <c>null</c> is there were no item with this id.</returns>
    public TValue GetItem(TKey id)
    {
        ExceptionHelper.ThrowIfObjectDisposed(disposed, typeof(ObjectCache<TKey, TValue>));

        lock (this)
        {
            if (!dictionary.TryGetValue(id, out var item))
                return null;

            if (item is not CacheItem cacheItem)
            {
                // Any entry that is neither a CacheItem nor a WeakReference reads as a miss.
                if (item is not WeakReference weakReference)
                    return null;

                cacheItem = weakReference.Target as CacheItem;
                if (cacheItem == null)
                    return null;

                // Puts the strong entry back in place, so the next sweep measures its age from now
                // again.
                dictionary[id] = cacheItem;
            }

            cacheItem.LastAccess = DateTime.Now;

            return cacheItem.Value;
        }
    }

    public void AddItem(TKey id, TValue value)
    {
        ExceptionHelper.ThrowIfObjectDisposed(disposed, typeof(ObjectCache<TKey, TValue>));

        lock (this)
        {
            var item = new CacheItem(value, DateTime.Now);
            // Dictionary.Add throws if the key is already present, so an existing entry must be
            // removed before it can be replaced.
            dictionary.Add(id, item);
        }
    }

    public void RemoveItem(TKey id)
    {
        ExceptionHelper.ThrowIfObjectDisposed(disposed, typeof(ObjectCache<TKey, TValue>));

        lock (this)
            dictionary.Remove(id);
    }

    protected virtual void Dispose(bool disposing)
    {
        lock (this)
        if (!disposed)
        {
            if (disposing)
            {
                timer.Dispose();
                timer = null;

                dictionary = null;
            }

            disposed = true;
        }
    }

    private void TimerCallback(object state)
    {
        lock (this)
        {
            if (disposed)
                return;

            // Pauses the timer so that ticks do not overlap while a sweep runs. The lock is
            // released after this, so disposal is checked again below.
            timer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        try
        {
            // items to collect
            var toRemove = new Dictionary<TKey, object>();

            lock (this)
            {
                if (disposed)
                    return;

                foreach (var pair in dictionary)
                {
                    if (pair.Value is CacheItem item)
                    {
                        // With a 5-minute period, an item last read at 10:00 is stale at a 10:06
                        // tick but survives a 10:04 tick. An item can therefore last almost two
                        // periods.
                        if (item.LastAccess + timerPeriod < DateTime.Now)
                        {
                            if (useWeakReferences)
                                toRemove.Add(pair.Key, new WeakReference(item));
                            else
                            {
                                if (item is IDisposable disposable)
                                    disposable.Dispose();

                                toRemove.Add(pair.Key, null);
                            }
                        }
                    }
                    else
                    {
                        var weakReference = pair.Value as WeakReference;
                        if (weakReference != null)
                        {
                            if (!weakReference.IsAlive)
                                toRemove.Add(pair.Key, null);
                        }
                        else
                            toRemove.Add(pair.Key, null);
                    }
                }

                foreach (var pair in toRemove)
                {
                    if (pair.Value == null)
                        dictionary.Remove(pair.Key);
                    else
                        dictionary[pair.Key] = pair.Value;
                }
            }
        }
        finally
        {
            // Restarts the timer even when the sweep throws, so sweeping continues after an error.
            lock (this)
                if (!disposed)
                    timer.Change(timerPeriod, timerPeriod);
        }
    }

}
