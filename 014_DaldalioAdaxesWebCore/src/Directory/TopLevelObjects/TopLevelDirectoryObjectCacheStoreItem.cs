/*
 * Holds one cached value under a key with a sliding five-minute expiry. The expiry is kept as
 * file-time ticks in a long, so Interlocked reads and writes it as a single value. The constructor
 * and Touch both set it to the local time plus IdleTime, and IsExpired compares it with the
 * current local time.
 */
using Daldalio.Adaxes.Utils;
using System;
using System.Threading;

namespace Daldalio.Adaxes.Web.Core.Directory.TopLevelObjects;

/// <summary>
/// Store item for tops cache
/// </summary>
public class TopLevelDirectoryObjectCacheStoreItem : ITempItemHolder
{
    internal static readonly TimeSpan IdleTime = TimeSpan.FromMinutes(5);

    private readonly string key;
    private readonly object data;

    private long expiresAt;

    public TopLevelDirectoryObjectCacheStoreItem(string key, object data)
    {
        this.key = key;
        this.data = data;

        Touch();
    }

    public bool IsExpired => ExpiresAt < DateTime.Now;

    string ITempItemHolder.Key => key;

    public object Data => data;

    public DateTime ExpiresAt
    {
        get
        {
            long ticks = Interlocked.Read(in expiresAt);
            // Zero maps to DateTime.MinValue, which IsExpired reports as expired.
            if (ticks == 0)
            {
                return DateTime.MinValue;
            }

            return DateTime.FromFileTime(ticks);
        }
        private set
        {
            long ticks = value.ToFileTime();
            Interlocked.Exchange(ref this.expiresAt, ticks);
        }
    }

    public void Touch()
    {
        this.ExpiresAt = DateTime.Now.Add(IdleTime);
    }
}
