/*
 * Keeps one persisted long per domain name, ConflictLastCheckedUsnCreated, in a static
 * case-insensitive cache backed by per-domain XML files. An entry is loaded lazily on its first
 * get or set and then held in memory. Setting a value changes only the cached object. The first
 * set registers CommitData on service shutdown, which then writes every cached entry, including
 * entries that were only read.
 */
using System;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using Daldalio.Adaxes.Utils;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Store
{
	public static class AzureADDomainInfoLocalStore
	{
		public static long GetConflictLastCheckedUsnCreated(string domainName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(domainName, nameof(domainName));

			return GetDomainInfoValue(domainName, info => info.ConflictLastCheckedUsnCreated);
		}

		public static void SetConflictLastCheckedUsnCreated(string domainName, long value)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(domainName, nameof(domainName));

			SetDomainInfoValue(domainName, (info, val) => info.ConflictLastCheckedUsnCreated = val, value);
		}

		private static T GetDomainInfoValue<T>(string domainName, Func<AzureADDomainInfo, T> getter)
		{
			AzureADDomainInfo info;

			// Access to the cache must be synchronized
			lock (cache)
			{
				if (cache.TryGetValue(domainName, out info))
				{
					return getter(info);
				}
			}

			// The file is read outside the lock, so two threads may both load it. The re-check
			// below keeps whichever instance was cached first, so all callers share one object.
			info = LoadDomainInfo(domainName);

			lock (cache)
			{
				if (cache.TryGetValue(domainName, out var cachedInfo))
				{
					info = cachedInfo;
				}
				else
				{
					cache.Add(domainName, info);
				}

				return getter(info);
			}
		}

		private static void SetDomainInfoValue<T>(string domainName, Action<AzureADDomainInfo, T> setter, T value)
		{
			// The exchange flips the flag only once, so the shutdown handler is subscribed just on
			// the first set.
			if (Interlocked.Exchange(ref hasModifications, 1) == 0)
			{
				Initializer.ServiceShuttingDown += (_, _) => CommitData();
			}

			AzureADDomainInfo info;

			// Access to the cache must be synchronized
			lock (cache)
			{
				if (cache.TryGetValue(domainName, out info))
				{
					setter(info, value);

					return;
				}
			}

			info = LoadDomainInfo(domainName);

			lock (cache)
			{
				if (cache.TryGetValue(domainName, out var cachedInfo))
				{
					info = cachedInfo;
				}
				else
				{
					cache.Add(domainName, info);
				}

				setter(info, value);
			}
		}

		private static AzureADDomainInfo LoadDomainInfo(string domainName)
		{
			try
			{
				string path = BuildDataFilePath(domainName);

				if (!File.Exists(path))
				{
					// A missing file yields a default entry whose value is 0.
					return new AzureADDomainInfo();
				}

				using var stream = File.OpenRead(path);

				return XmlSerializationHelper.DeserializeObjectByXmlSerializer<AzureADDomainInfo>(stream);
			}
			catch (Exception)
			{
				// Any read or deserialization failure also yields a default entry, and the next
				// commit writes that entry over the file.
				return new AzureADDomainInfo();
			}
		}

		private static void CommitData()
		{
			lock (cache)
			{
				foreach (var kv in cache)
				{
					// Failures are swallowed per domain, so one bad file does not stop the other
					// files from being written.
					try
					{
						string path = BuildDataFilePath(kv.Key);

						using (var stream =
							File.Exists(path)
							? File.Open(path, FileMode.Truncate, FileAccess.Write, FileShare.None)
							: File.Create(path))
						{
							XmlSerializationHelper.SerializeObjectByXmlSerializer(kv.Value, stream, true, true);
						}
					}
					catch (Exception)
					{
					}
				}
			}
		}

		private static string BuildDataFilePath(string domainName)
		{
			// The directory is created on demand, and the file name is the domain name with .data
			// appended.
			string dir = AdaxesEnvironment.GetTempApplicationDataDirectory(true) + "/AzureADDomains";

			if (!System.IO.Directory.Exists(dir))
			{
				System.IO.Directory.CreateDirectory(dir);
			}

			return dir + "/" + domainName + ".data";
		}

		[XmlRoot("domain")]
		public class AzureADDomainInfo
		{
			[XmlAttribute("conflictLastCheckedUsnCreated")]
			public long ConflictLastCheckedUsnCreated
			{
				get;
				set;
			}
		}

		private static readonly Dictionary<string, AzureADDomainInfo> cache = new(StringComparer.OrdinalIgnoreCase);

		private static int hasModifications;
	}
}
