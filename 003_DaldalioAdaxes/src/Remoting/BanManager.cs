/*
 * Keeps an in-memory, case-insensitive table mapping host names to UTC ban expiry times, which the
 * server's ban check consults on each call. A ban lapses when the current UTC time reaches its
 * expiry; ClearExpiredBans removes lapsed entries.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;

using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Remoting
{
    internal static class BanManager
    {
        /// <summary>
        /// Keys ignore case, so HOST1 and host1 share one entry.
        /// </summary>
        private static readonly Dictionary<string, DateTime> bannedHosts
            = new Dictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);

        internal static void BanHost(string hostName, TimeSpan timeToBan)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(hostName, "hostName");

            lock (bannedHosts)
            {
                // A repeated ban replaces the old expiry rather than extending it; a negative span
                // gives an entry that has already lapsed.
                DateTime banExpirationTime = DateTime.UtcNow + timeToBan;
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
            // An empty table answers without taking the lock.
            if (bannedHosts.Count == 0)
            {
                banExpirationTime = DateTime.MinValue;
                return false;
            }

            lock (bannedHosts)
            {
                if (bannedHosts.TryGetValue(hostName, out banExpirationTime))
                    return DateTime.UtcNow < banExpirationTime;

                banExpirationTime = DateTime.MinValue;
                return false;
            }
        }

        internal static void ThrowIfContextIsBanned(string contextId)
        {
            if (bannedHosts.Count == 0)
                return;

            // The context id is parsed only when some ban exists; its DNS host name is the key
            // looked up.
            ClientContextId context = ClientContextId.Parse(contextId);

            if (IsBannedHost(context.DnsHostName, out var banExpirationTime))
            {
                throw new HostBannedException(context.DnsHostName, banExpirationTime);
            }
        }

        internal static void ClearExpiredBans()
        {
            lock (bannedHosts)
            {
                // Lapsed hosts are collected first because a Dictionary cannot be changed while it
                // is enumerated.
                List<string> clearedHosts = new List<string>();
                DateTime curTime = DateTime.UtcNow;

                foreach (KeyValuePair<string, DateTime> ban in bannedHosts)
                {
                    if (ban.Value < curTime)
                        clearedHosts.Add(ban.Key);
                }

                foreach (string host in clearedHosts)
                {
                    bannedHosts.Remove(host);
                }
            }
        }
    }
}
