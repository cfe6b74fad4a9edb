/*
 * Keeps a case-insensitive table of host names with their UTC ban expiry times.
 * ThrowIfContextIsBanned rejects calls from a banned host, and the sponsor manager's 60-second
 * timer removes lapsed entries through ClearExpiredBans.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Remoting
{
	internal static class BanManager
	{
		private static readonly Dictionary<string, DateTime> bannedHosts =
			new Dictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);

		internal static void BanHost(string hostName, TimeSpan timeToBan)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(hostName, "hostName");

			lock (bannedHosts)
			{
				DateTime banExpirationTime = DateTime.UtcNow + timeToBan;
				// Banning a host again replaces its expiry time rather than adding to it.
				bannedHosts[hostName] = banExpirationTime;
			}
		}

		internal static void AllowHost(string hostName)
		{
			lock (bannedHosts)
			{
				bannedHosts.Remove(hostName);
			}
		}

		internal static bool IsBannedHost(string hostName, out DateTime banExpirationTime)
		{
			// When the table is empty, the method returns without taking the lock.
			if (bannedHosts.Count == 0)
			{
				banExpirationTime = DateTime.MinValue;
				return false;
			}

			lock (bannedHosts)
			{
				// A lapsed entry still gives its expiry time through the out value but returns
				// false until ClearExpiredBans removes it.
				if (bannedHosts.TryGetValue(hostName, out banExpirationTime))
				{
					return (DateTime.UtcNow < banExpirationTime);
				}

				banExpirationTime = DateTime.MinValue;
				return false;
			}
		}

		internal static void ThrowIfContextIsBanned(ClientContextId contextId)
		{
			DateTime dummyValue;
			if ((bannedHosts.Count != 0) && IsBannedHost(contextId.DnsHostName, out dummyValue))
			{
				throw new HostBannedException(contextId.DnsHostName, dummyValue);
			}
		}

		internal static void ClearExpiredBans()
		{
			lock (bannedHosts)
			{
				var itemsToRemove = new List<string>();
				DateTime now = DateTime.UtcNow;
				foreach (KeyValuePair<string, DateTime> item in bannedHosts)
				{
					if (item.Value < now)
					{
						itemsToRemove.Add(item.Key);
					}
				}

				foreach (string key in itemsToRemove)
				{
					bannedHosts.Remove(key);
				}
			}
		}
	}
}
