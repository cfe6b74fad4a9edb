using System.Collections.Concurrent;
using Daldalio.Remoting.Channels;
using Daldalio.Remoting.Utils;

namespace Daldalio.Remoting.Lifetime;

/// <summary>
/// <c>IObjectRepository</c> implementation. Once the object is registered using the 
/// <c>EnsureObjectRegistered</c>, it will be tracked by the repository and eventually removed from the 
/// repository once the lease is expired. Objects without a lease are tracked as weak references.
/// </summary>
public sealed class ObjectRepository : IObjectRepository, IDisposable
{
    /// <summary>
    /// The timer is one-shot (period 0) and each cleanup pass re-arms it, so passes never overlap
    /// even if one runs longer than the interval.
    /// </summary>
    public ObjectRepository(int cleanupTimerIntervalMs = cleanupTimerDefaultIntervalMs)
    {
        cts = new CancellationTokenSource();

        this.cleanupTimerIntervalMs = cleanupTimerIntervalMs;

        // Use Timer instead of simple background Task<> to causes less memory traffic
        // (since we don't want to maintain classic state machine)
        cleanupTimer = new Timer(CleanupIdleObjects, cts.Token, this.cleanupTimerIntervalMs, 0);
    }

    public void Dispose()
    {
        // Cancel before taking the timer lock: a cleanup pass that is finishing sees the cancelled
        // token under the same lock and does not re-arm a disposed timer.
        cts.Cancel();
        cts.Dispose();

        // Locking on the timer pairs with the re-arm in CleanupIdleObjects, so Change is never
        // called on a disposed timer.
        lock (cleanupTimer)
        {
            cleanupTimer.Dispose();
        }
    }

    /// <inheritdoc />
    public MarshalByRefObjectBase? GetObject(string id)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(id, nameof(id));

        // An entry that is in the map can still yield null: its lease may have expired, or its
        // weak target may have been collected before the next cleanup pass removed it.
        if (!objectMap.TryGetValue(id, out var objInfo) || !objInfo.TryGetObject(out var obj))
        {
            return null;
        }

        return obj;
    }

    /// <inheritdoc />
    public void EnsureObjectRegistered(MarshalByRefObjectBase obj)
    {
        ExceptionHelper.ThrowIfNull(obj, nameof(obj));

        var id = obj.ObjectId;

        // A repeated registration keeps the first entry, so the lease captured the first time
        // stays in use.
        if (objectMap.ContainsKey(id))
        {
            return;
        }

        // RegisteredObjectInfo is captured inside. 
        // May override but that is fine since if there was a concurrent Unregister call - the lifetime is already zero.
        objectMap.TryAdd(id, new RegisteredObjectInfo(obj));
    }

    /// <inheritdoc />
    public void Unregister(MarshalByRefObjectBase obj)
    {
        ExceptionHelper.ThrowIfNull(obj, nameof(obj));

        var id = obj.ObjectId;

        objectMap.TryRemove(id, out _);
    }

    /// <inheritdoc />
    public IServiceProxy? GetProxy(string uri)
    {
        ExceptionHelper.ThrowIfNull(uri, nameof(uri));

        if (!proxyMap.TryGetValue(uri, out var weakRef) || !weakRef.TryGetTarget(out var proxy))
        {
            return null;
        }

        return proxy;
    }

    /// <inheritdoc />
    public IServiceProxy EnsureProxyRegistered(IServiceProxy proxy)
    {
        ExceptionHelper.ThrowIfNull(proxy, nameof(proxy));

        var uri = proxy.ObjRef.Uri;
        
        // Fast path: a live proxy for the same uri wins and the passed proxy is discarded, so
        // callers must use the returned instance.
        var inMemoryProxy = GetProxy(proxy.ObjRef.Uri);
        if (inMemoryProxy != null)
        {
            return inMemoryProxy;
        }

        // A live target is never replaced. A dead weak reference is revived in place under its own
        // lock, the same lock cleanup takes before removing a dead entry, so a revived entry is
        // not dropped.
        WeakReference<IServiceProxy> existingWeakRef;
        do
        {
            existingWeakRef = proxyMap.AddOrUpdate(
                uri, 
                _ => 
                {
                    return new WeakReference<IServiceProxy>(proxy);
                },
                (key, prevRef) => 
                {
                    if (!prevRef.TryGetTarget(out _))
                    {
                        lock (prevRef)
                        {
                            if (!prevRef.TryGetTarget(out _))
                            {
                                prevRef.SetTarget(proxy);
                            }
                        }
                    }

                    return prevRef;
                });
        }
        while (!existingWeakRef.TryGetTarget(out inMemoryProxy)); // Might be long cleared before second access

        return inMemoryProxy;
    }
    
    /// <inheritdoc />
    public IServiceProxy RegisterOrUpdateProxyIfNotModified(IServiceProxy newProxy, IServiceProxy compareWith)
    {
        ExceptionHelper.ThrowIfNull(newProxy, nameof(newProxy));
        ExceptionHelper.ThrowIfNull(compareWith, nameof(compareWith));

        var uri = newProxy.ObjRef.Uri;

        WeakReference<IServiceProxy> existingWeakRef;
        IServiceProxy? res;
        do
        {
            existingWeakRef = proxyMap.AddOrUpdate(
                uri,
                _ =>
                {
                    return new WeakReference<IServiceProxy>(newProxy);
                },
                (_, prevRef) =>
                {
                    if (!prevRef.TryGetTarget(out var target) || ReferenceEquals(target, compareWith)) // Works with null as well
                    {
                        lock (prevRef)
                        {
                            if (!prevRef.TryGetTarget(out target) || ReferenceEquals(target, compareWith))
                            {
                                prevRef.SetTarget(newProxy);
                            }
                        }
                    }

                    return prevRef;
                });
        }
        while (!existingWeakRef.TryGetTarget(out res)); // Might be long cleared before second access

        return res;
    }

    /// <summary>
    /// Runs on a thread-pool thread. Leased entries are dropped when the lease expires; entries
    /// without a lease are dropped once their weak target is gone.
    /// </summary>
    private void CleanupIdleObjects(object? state)
    {
        var token = (CancellationToken)state;
        if (token.IsCancellationRequested)
        {
            return;
        }

        try
        {
            // Remove expired or invalidate objects
            // Note that in case the object doesn't have a lifetime service do periodical weak ref checks instead
            foreach (var entry in objectMap)
            {
                var objInfo = entry.Value;
                if (objInfo.Lease == null)
                {
                    objInfo = entry.Value;
                    if (!objInfo.ObjRef.TryGetTarget(out _))
                    {
                        objectMap.TryRemove(entry.Key, out objInfo);
                    }
                }
                else
                {
                    objInfo = entry.Value;
                    if (objInfo.Lease.UpdateState() == LeaseState.Expired)
                    {
                        // Another thread may re-register the object between the expiry check and
                        // the removal, so the removed entry is checked again and put back if its
                        // lease is no longer expired.
                        if (objectMap.TryRemove(entry.Key, out var removedObjInfo))
                        {
                            // If, in between, something registers the object again -- just consider it a new registration and place it back
                            if (removedObjInfo.Lease?.CurrentState != LeaseState.Expired)
                            {
                                objectMap.TryAdd(entry.Key, removedObjInfo);
                            }
                        };
                    }
                }
            }

            // Remove any no longer referenced proxies
            foreach (var entry in proxyMap)
            {
                // The lock is taken on the weak reference itself, the same object
                // EnsureProxyRegistered locks, so a proxy revived in between is not removed.
                if (!entry.Value.TryGetTarget(out _))
                {
                    // Make sure there was no registration in between
                    var syncObj = entry.Value;
                    var ok = false;
                    try
                    {
                        Monitor.Enter(syncObj, ref ok);

                        if (!entry.Value.TryGetTarget(out _))
                        {
                            proxyMap.TryRemove(entry.Key, out _);
                        }
                    }
                    finally
                    {
                        if (ok)
                        {
                            Monitor.Exit(syncObj);
                        }
                    }
                }
            }
        }
        catch (Exception)
        {
            /* Eat any exception */
            // Might happen when shutting down the service -- some objects might already have been disposed
        }
        finally
        {
            // Sync point with Dispose
            lock (cleanupTimer)
            {
                // The timer is re-armed only while not cancelled. This is the only place the next
                // pass is scheduled, so an exception in the pass must not skip it.
                if (!token.IsCancellationRequested)
                {
                    cleanupTimer.Change(cleanupTimerIntervalMs, 0);
                }
            }
        }
    }

    /// <summary>
    /// Keys compare case-insensitively, so uris or ids that differ only in case map to the same
    /// entry.
    /// </summary>
    private readonly ConcurrentDictionary<string, WeakReference<IServiceProxy>> proxyMap =
        new (StringComparer.OrdinalIgnoreCase);

    private readonly ConcurrentDictionary<string, RegisteredObjectInfo> objectMap =
        new (StringComparer.OrdinalIgnoreCase);

    private const int cleanupTimerDefaultIntervalMs = 30_000; // Every half a minute

    private readonly Timer cleanupTimer; // Single instance of a timer
    private readonly int cleanupTimerIntervalMs;

    private readonly CancellationTokenSource cts; // Used to stop everything

    /// <summary>
    /// Contains object reference and optional lease. Stored in the map.
    /// Allows object retrieval without holding a long-lived strong reference.
    /// </summary>
    private readonly struct RegisteredObjectInfo
    {
        /// <summary>
        /// An object with a lease is kept strongly through the lease; only objects without one are
        /// held weakly.
        /// </summary>
        public RegisteredObjectInfo(MarshalByRefObjectBase obj)
        {
            lease = (Lease?)obj.GetLifetimeService();
            objRef = lease == null ? new WeakReference<MarshalByRefObjectBase>(obj) : null;
        }

        public Lease? Lease => lease;

        public WeakReference<MarshalByRefObjectBase>? ObjRef => objRef; 

        /// <summary>
        /// Tries to retrieve the wrapped object instance considering its lease.
        /// </summary>
        public bool TryGetObject(out MarshalByRefObjectBase? obj)
        {
            if (lease != null)
            {
                if (lease.CurrentState == LeaseState.Expired)
                {
                    obj = null;
                    return false;
                }

                // A lease in a non-expired state with zero lifetime still returns the object,
                // since such calls are infrastructure calls.
                obj = lease.ManagedObject; // Might be non-null even if lifetime is zero -- call will be an infrastructure call
                return true;
            }

            return objRef.TryGetTarget(out obj);
        }

        private readonly WeakReference<MarshalByRefObjectBase>? objRef;
        private readonly Lease? lease;
    }
}
