/*
 * Keeps idle client connections in per-key stacks, so callers can reuse them. A returned
 * connection is pushed with the current time. GetClient pops the most recently returned one, or
 * yields null when none is pooled. A one-shot timer rearms itself after each pass and disposes
 * entries left unused longer than the idle timeout. Disposing the pool closes all pooled
 * connections. It also makes later returns dispose their connection instead of pooling it.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Daldalio.Remoting.Channels.Tcp
{
	internal class TcpClientConnectionPool: IDisposable
	{
		private readonly TimeSpan idleTimeout;

		private int disposed;
		private readonly Timer cleanupTimer;
		/// <summary>
		/// Keys are compared ordinal and case-insensitive. Each PoolItem is locked while its linked
		/// list is read or changed.
		/// </summary>
		private readonly ConcurrentDictionary<string, PoolItem> itemsMap = new ConcurrentDictionary<string, PoolItem>(StringComparer.OrdinalIgnoreCase);

		public TcpClientConnectionPool(TimeSpan idleTimeout)
		{
			this.idleTimeout = idleTimeout;
			// Fires once after idleTimeout. CleanupIdleClients rearms it at the end of each pass,
			// so two passes never overlap.
			cleanupTimer = new Timer(CleanupIdleClients, null, this.idleTimeout, Timeout.InfiniteTimeSpan);
		}

		public void Dispose()
		{
			Interlocked.Exchange(ref disposed, 1);

			foreach (var pair in itemsMap)
			{
				var item = pair.Value;
				lock (item)
				{
					pair.Value.CleanupAll();
				}
			}
			// The same lock is taken around the rearm in CleanupIdleClients. Once disposed is set,
			// no Change call can follow the timer's disposal.
			lock (cleanupTimer)
			{
				cleanupTimer.Dispose();
			}
		}

		private bool Disposed => Interlocked.CompareExchange(ref disposed, 0, 0) == 1;

		/// <summary>
		/// Returns null both for an unknown key and for a key whose stack is empty. Pooled
		/// connections are not checked for liveness here.
		/// </summary>
		public TcpClientConnection GetClient(string key)
		{
			if (!itemsMap.TryGetValue(key, out PoolItem item))
			{
				return null;
			}
			lock (item)
			{
				ConnectionInfo rootInfo = item.Root;
				if (rootInfo == null)
				{
					return null;
				}
				item.Root = rootInfo.Next;
				return rootInfo.Client;
			}
		}

		public void ReturnClient(string key, TcpClientConnection client)
		{
			if (Disposed)
			{
				client.Dispose();
				return;
			}
			// The timestamp records the time of return, not of last traffic. Idle age is counted
			// from this moment.
			var newRoot = new ConnectionInfo(client);
			PoolItem item = itemsMap.GetOrAdd(key, _ => new PoolItem());
			lock (item)
			{
				newRoot.Next = item.Root;
				item.Root = newRoot;
			}
		}

		private void CleanupIdleClients(object state)
		{
			try
			{
				foreach (var pair in itemsMap)
				{
					var item = pair.Value;
					lock (item)
					{
						pair.Value.CleanupIdle(idleTimeout);
					}
				}
			}
			catch (Exception) { }
			finally
			{
				// Runs even when a pass throws, so one failing Dispose does not stop later
				// cleanups.
				lock (cleanupTimer)
				{
					if (!Disposed)
					{
						cleanupTimer.Change(idleTimeout, Timeout.InfiniteTimeSpan);
					}
				}
			}
		}

		private class PoolItem
		{
			public ConnectionInfo Root { get; set; }

			public void CleanupIdle(TimeSpan idleTimeout)
			{
				ConnectionInfo prevInfo = null;
				ConnectionInfo currentInfo = Root;
				while (currentInfo != null)
				{
					// Example with a 60 s timeout: an entry returned 45 s ago is kept, while one
					// returned 70 s ago is disposed and unlinked.
					if (currentInfo.LastUsageTime.Add(idleTimeout) >= DateTime.Now)
					{
						prevInfo = currentInfo;
						currentInfo = currentInfo.Next;
						continue;
					}
					currentInfo.Client.Dispose();
					currentInfo = currentInfo.Next;
					if (prevInfo == null)
					{
						// When the removed entry was the head, the root moves to the next node.
						// Otherwise the previous kept node is linked past it.
						Root = currentInfo;
					}
					else
					{
						prevInfo.Next = currentInfo;
					}
				}
			}

			public void CleanupAll()
			{
				ConnectionInfo currentInfo = Root;
				while (currentInfo != null)
				{
					currentInfo.Client.Dispose();
					currentInfo = currentInfo.Next;
				}
			}
		}

		private class ConnectionInfo
		{
			private readonly TcpClientConnection client;
			private readonly DateTime lastUsageTime;
			private ConnectionInfo next;

			public ConnectionInfo(TcpClientConnection client)
			{
				this.client = client;
				lastUsageTime = DateTime.Now;
			}

			public TcpClientConnection Client => client;

			public DateTime LastUsageTime => lastUsageTime;

			public ConnectionInfo Next
			{
				get => next;
				set => next = value;
			}
		}
	}
}
