using Daldalio.Adaxes.Utils;
using System;
using System.IO;

namespace Daldalio.Adaxes.CheckForUpdates
{
	/// <summary>
	/// Central place responsible for caching update information.
	/// </summary>
	internal sealed class CheckForUpdatesInfoCache
	{
		// URL for update check.
		private const string updatesUrl = "https://updates.example/update/product.xml";

		// Instance containing actual updates information. 
		private CheckForUpdatesInfoXmlDocument info;

		// Synchronization helpers to work in a thread safe manner.
		private readonly object syncRoot = new object();
		/// <summary>
		/// MinValue makes the first call reload, because info is still null and UtcNow is after
		/// MinValue.
		/// </summary>
		private DateTime expirationDate = DateTime.MinValue;


		public CheckForUpdatesInfoCache()
		{
		}


		/// <summary>
		/// Gets the singleton instance of <see cref="CheckForUpdatesInfoCache"/>.
		/// </summary>
		public static CheckForUpdatesInfoCache Instance => instance.Value;

		/// <summary>
		/// Retrieves the update information, either from cache or by refreshing it from the source.
		/// </summary>
		/// <returns>An instance of <see cref="CheckForUpdatesInfoXmlDocument"/> containing the update information.</returns>
		public CheckForUpdatesInfoXmlDocument GetInfo()
		{
			// A single lock covers both the expiry check and the reload, so concurrent callers
			// wait and share one download instead of fetching in parallel.
			lock (syncRoot)
			{
				// Validate if the cache is expired or empty.
				if (info == null || DateTime.UtcNow >= expirationDate)
				{
					try
					{
						ReloadCache();
						// The expiry is advanced only after a successful reload. A failed reload
						// leaves it in the past, so the next call tries the download again.
						expirationDate = DateTime.UtcNow.Add(cacheLifetime);
					}
					catch
					{
						// If cache is expired, preserve the "expired" cache in case of error.
						if (info == null)
						{
							// With nothing cached yet, the download or parse error is passed on to
							// the caller. Once data exists, stale info is returned instead.
							throw;
						}
					}
				}

				return info;
			}
		}


		private void ReloadCache()
		{
			using MemoryStream stream = new MemoryStream(WebClientFactory.Instance.Create().DownloadData(updatesUrl));
			// info is replaced only after Deserialize succeeds, so a failed parse keeps the
			// previous document.
			info = CheckForUpdatesInfoXmlDocument.Deserialize(stream);
		}


		// Singleton instance.
		private static readonly Lazy<CheckForUpdatesInfoCache> instance = new();

		// Time that defines the cache lifetime before expiration.
		private static readonly TimeSpan cacheLifetime = TimeSpan.FromMinutes(30);
	}
}
