/*
 * Routes events to handlers keyed by the exact compile-time event type and delivers them on
 * thread-pool threads. Subscribe adds a Subscription to a per-type list kept in a concurrent
 * dictionary. Disposing a subscription removes it and drops the list once it is empty. Subscribe
 * and Dispose lock the same list object, and Subscribe retries so the two stay consistent. Publish
 * snapshots the list under that lock and calls each handler outside it, swallowing handler
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading;

namespace Daldalio.Adaxes.Utils.EventBus
{
  /// <summary>
  /// Provides methods for subscribing to and publishing domain events.
  /// </summary>
  public sealed class EventBus : IEventBus
  {
    #region Fields
    private readonly ConcurrentDictionary<Type, List<Subscription>> subscriptions = new();
    #endregion

    /// <summary>
    /// Returns before any handler runs, so delivery order across separate Publish calls is not
    /// fixed. A handler registered for a base type is not called, because the lookup uses TEvent
    /// exactly.
    /// </summary>
    public void Publish<TEvent>(TEvent @event) where TEvent : IEvent
    {
      ThreadPool.QueueUserWorkItem(_ =>
      {
        Type key = typeof(TEvent);

        if (!subscriptions.TryGetValue(key, out var subs))
        {
          return;
        }

        Subscription[] copyOfSubs;
        // Copying under the lock lets handlers subscribe or dispose during dispatch without
        // changing the list being enumerated.
        lock (subs)
        {
          copyOfSubs = subs.ToArray();
        }

        foreach (var sub in copyOfSubs)
        {
          try
          {
            sub.Handler.Invoke(@event);
          }
          catch (Exception)
          {
            // Prevent exception escape
          }
        }
      });
    }

    public IDisposable Subscribe<TEvent>(Action<TEvent> handler) where TEvent : IEvent
    {
      Type key = typeof(TEvent);
      Subscription subscription = new(key, subscriptions, arg => handler((TEvent)arg));

      bool subscribed = false;
      while (!subscribed)
      {
        // The factory seeds a new list with this subscription, so a fresh key needs no Add; the
        // reference check below detects that case.
        var subs = subscriptions.GetOrAdd(key, _ => [subscription]);

        lock (subs)
        {
          if (subs.Count == 0)
          {
            // The thread with dispose has just finished on another thread. I.e. we raced the dispose. We have to try again.
            continue;
          }

          if (ReferenceEquals(subscription, subs[0]))
          {
            // If we took the first subscription element it is a new subscription.
            // Do not add it twice
          }
          else
          {
            subs.Add(subscription);
          }
          subscribed = true;
        }
      }

      return subscription;
    }

    public IDisposable Subscribe<TEvent1, TEvent2>(Action<TEvent1> handler1, Action<TEvent2> handler2)
      where TEvent1 : IEvent
      where TEvent2 : IEvent
    {
      return new CompositeSubscription(Subscribe(handler1), Subscribe(handler2));
    }

    public IDisposable Subscribe<TEvent1, TEvent2, TEvent3>(Action<TEvent1> handler1, Action<TEvent2> handler2, Action<TEvent3> handler3)
      where TEvent1 : IEvent
      where TEvent2 : IEvent
      where TEvent3 : IEvent
    {
      return new CompositeSubscription(
        Subscribe(handler1),
        Subscribe(handler2),
        Subscribe(handler3)
      );
    }

    private sealed class Subscription(
        Type key,
        ConcurrentDictionary<Type, List<Subscription>> subscriptions,
        Action<object> handler) : IDisposable
    {
      private int disposed;

      public Action<object> Handler => handler;

      public void Dispose()
      {
        // The exchange makes the removal run only once, even when Dispose is called concurrently
        // or repeatedly.
        if (Interlocked.Exchange(ref disposed, 1) != 0)
        {
          return;
        }

        if (!subscriptions.TryGetValue(key, out var subs))
        {
          return;
        }

        lock (subs)
        {
          if (!subs.Remove(this))
          {
            return;
          }

          // Removing the key-value pair rather than just the key deletes the entry only if it
          // still maps to this list, so a newer list is left intact.
          if (subs.Count == 0)
          {
            ((ICollection<KeyValuePair<Type, List<Subscription>>>)subscriptions).Remove(new KeyValuePair<Type, List<Subscription>>(key, subs));
          }
        }
      }
    }

    /// <summary>
    /// Disposes its parts once, in the order given, and serves as the single handle for the
    /// multi-handler Subscribe overloads.
    /// </summary>
    private sealed class CompositeSubscription(params IDisposable[] subscriptions) : IDisposable
    {
      private int disposed;

      public void Dispose()
      {
        if (Interlocked.Exchange(ref disposed, 1) != 0)
        {
          return;
        }

        foreach (var subscription in subscriptions)
        {
          subscription.Dispose();
        }
      }
    }

    /// <summary>
    /// Shared process-wide bus; separately constructed buses keep separate subscription tables.
    /// </summary>
    public static IEventBus Instance { get; } = new EventBus();
  }
}
