/*
 * A dictionary whose values are held by weak references, so storing an entry does not keep its
 * value alive. When threadSafe is set at construction, every public operation runs under one
 * shared lock. A System.Timers.Timer periodically sweeps out keys whose values have been
 * collected. Lookups treat a collected value the same as a missing key, and Count includes dead
 * entries until the next sweep removes them.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using Timer = System.Timers.Timer;
using ElapsedEventArgs = System.Timers.ElapsedEventArgs;

namespace Daldalio.Adaxes.Utils
{
    public class WeakDictionary<TKey, TValue> : IDisposable
      where TKey: class
      where TValue: class
    {
        /// <summary>
        /// Timer interval in milliseconds, which makes the default sweep period five minutes.
        /// </summary>
        private const double DefaultInterval = 300000d;

        public WeakDictionary() : this(DefaultInterval, true)
        {

        }

        /// <summary>
        /// The timer starts here, so the sweep repeats from construction until Dispose.
        /// </summary>
        public WeakDictionary(double interval, bool threadSafe)
        {
            this.threadSafe = threadSafe;
            innerDictionary = new Dictionary<TKey, WeakReference<TValue>>();

            timer = new Timer(interval);
            // AutoReset is true, so the sweep repeats every interval after construction.
            timer.AutoReset = true;
            timer.Elapsed += CollectUnavailableReferences;
            timer.Start();
        }

        /// <summary>
        /// Stops the periodic sweep; entries already stored are left as they are.
        /// </summary>
        public void Dispose()
        {
            timer.Stop();
            timer.Dispose();
        }


        /// <summary>
        /// Adding an existing key replaces its weak reference instead of throwing, so the latest
        /// value wins.
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            ExceptionHelper.ThrowIfNull(key, nameof(key));
            ExceptionHelper.ThrowIfNull(value, nameof(value));

            AddImpl(key, value, threadSafe);
        }

        public void Remove(TKey key)
        {
            ExceptionHelper.ThrowIfNull(key, nameof(key));

            RemoveImpl(key, threadSafe);
        }

        /// <summary>
        /// True only when the key is present and its value has not been collected.
        /// </summary>
        public bool IsValueExist(TKey key)
        {
            return IsValueExistImpl(key, threadSafe);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            ExceptionHelper.ThrowIfNull(key, nameof(key));

            return TryGetValueImpl(key, threadSafe, out value);
        }


        public int Count()
        {
            return CountImpl(threadSafe);
        }


        private void AddImpl(TKey key, TValue value, Boolean threadSafe)
        {
            if (threadSafe)
            {
                lock (lockObject)
                {
                    if (innerDictionary.ContainsKey(key))
                    {
                        innerDictionary[key] = new WeakReference<TValue>(value);
                    }
                    else
                    {
                        innerDictionary.Add(key, new WeakReference<TValue>(value));
                    }
                }
            }
            else
            {
                if (innerDictionary.ContainsKey(key))
                {
                    innerDictionary[key] = new WeakReference<TValue>(value);
                }
                else
                {
                    innerDictionary.Add(key, new WeakReference<TValue>(value));
                }
            }
        }

        private void RemoveImpl(TKey key, Boolean threadSafe)
        {
            if (threadSafe)
            {
                lock (lockObject)
                {
                    innerDictionary.Remove(key);
                }
            }
            else
            {
                innerDictionary.Remove(key);
            }
        }

        private bool IsValueExistImpl(TKey key, Boolean threadSafe)
        {
            TValue value;

            return TryGetValueImpl(key, threadSafe, out value);
        }

        /// <summary>
        /// Only the dictionary lookup runs under the lock, and the weak reference is resolved after
        /// it. A collected target gives false with value set to null, exactly as a missing key
        /// does.
        /// </summary>
        private bool TryGetValueImpl(TKey key, Boolean threadSafe, out TValue value)
        {
            WeakReference<TValue> weakReference;

            if (threadSafe)
            {
                lock (lockObject)
                {
                    if (!innerDictionary.TryGetValue(key, out weakReference))
                    {
                        value = null;

                        return false;
                    }
                }
            }
            else
            {
                if (!innerDictionary.TryGetValue(key, out weakReference))
                {
                    value = null;

                    return false;
                }
            }

            if (!weakReference.TryGetTarget(out value))
            {
                value = null;

                return false;
            }

            return true;
        }

        private int CountImpl(Boolean threadSafe)
        {
            int count;

            if (threadSafe)
            {
                lock (lockObject)
                {
                    count = innerDictionary.Count;
                }
            }
            else
            {
                return innerDictionary.Count;
            }

            return count;
        }

        /// <summary>
        /// Runs on the timer's callback thread. With threadSafe, the whole sweep holds lockObject,
        /// so other callers wait until it finishes.
        /// </summary>
        private void CollectUnavailableReferences(object sender, ElapsedEventArgs e)
        {
            if (threadSafe)
            {
                lock (lockObject)
                {
                    CollectUnavailableReferencesImpl();
                }
            }
            else
            {
                CollectUnavailableReferencesImpl();
            }
        }

        /// <summary>
        /// Keys are copied to an array first because removing entries while enumerating Keys would
        /// throw. The non-locking variants are passed false because the caller has already handled
        /// locking.
        /// </summary>
        private void CollectUnavailableReferencesImpl()
        {
            var keys = new TKey[innerDictionary.Keys.Count];

            innerDictionary.Keys.CopyTo(keys, 0);

            for (var i = 0; i < keys.Length; i++)
            {
                var key = keys[i];

                if (!IsValueExistImpl(key, false))
                {
                    RemoveImpl(key, false);
                }
            }
        }


        private readonly Timer timer;
        private readonly Boolean threadSafe;
        private readonly Object lockObject = new Object();

        private readonly Dictionary<TKey, WeakReference<TValue>> innerDictionary;
    }
}
