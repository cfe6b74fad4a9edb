/*
 * Keeps one lazily created, process-wide snapshot of all custom commands, keyed by GUID and loaded
 * by searching the Custom Commands container. Every read goes through GetData under a single lock.
 * GetData reloads when there is no snapshot or the directory changes tracker reports changes, and
 * tracker checks are throttled to one per 15 seconds. A failed load resets the tracker and the
 * check time so a later read retries. Each snapshot records its creation time, which
 * CustomCommandsChangesTracker uses as a version stamp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.CustomCommands.Parameters;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.CustomCommands
{
	internal sealed class CustomCommandsCache
	{
		private readonly object syncRoot = new object();
		/// <summary>
		/// Watches only adm-CustomCommand objects under the Custom Commands container.
		/// </summary>
		private readonly DirectoryChangesTracker changesTracker = new DirectoryChangesTracker(BackendInfo.GetContainerPath("CustomCommands"), new[] { "adm-CustomCommand" }, false);
		private CacheData data;
		/// <summary>
		/// Time of the last confirmed check. DateTime.MinValue makes the next IsUpToDate ask the
		/// tracker.
		/// </summary>
		private DateTime lastCheckTime;

		private static readonly Lazy<CustomCommandsCache> instance = new Lazy<CustomCommandsCache>();
		private static readonly TimeSpan minCheckInterval = TimeSpan.FromSeconds(15);

		public static CustomCommandsCache Instance
		{
			get { return instance.Value; }
		}

		public long UpdatedAt
		{
			// Reading this stamp may reload the data first, so it describes the snapshot GetData
			// returns.
			get { return GetData().CreatedAt; }
		}

		public AdmCustomCommandInfo[] GetCustomCommands()
		{
			CacheData cache = GetData();
			return cache.CustomCommands.Values.ToArray();
		}

		/// <summary>
		/// Warms the cache on a thread-pool thread. Errors are swallowed, and a failed load leaves
		/// the next read to try again.
		/// </summary>
		public void PreloadAsync()
		{
			ThreadPool.QueueUserWorkItem(_ =>
			{
				try
				{
					GetData();
				}
				catch (Exception)
				{
				}
			});
		}

		public void Reset()
		{
			lock (syncRoot)
			{
				// Clearing data forces the next GetData to reload whatever the tracker says.
				data = null;
				ResetTracker();
			}
		}

		private CacheData GetData()
		{
			lock (syncRoot)
			{
				if (data == null || !IsUpToDate())
				{
					// The tracker is reloaded before the search. If the load fails, ResetTracker
					// clears it and the check time, while any previous snapshot is kept.
					ReloadTracker();
					try
					{
						data = LoadData();
					}
					catch (Exception)
					{
						ResetTracker();
						throw;
					}
				}

				return data;
			}
		}

		private CacheData LoadData()
		{
			Dictionary<Guid, AdmCustomCommandInfo> loadedCommands = LoadCustomCommands();
			return new CacheData(loadedCommands);
		}

		private bool IsUpToDate()
		{
			// For 15 seconds after the last check, data counts as current without asking the
			// tracker. For example, after a check at second 0, calls up to second 15 skip it.
			if (lastCheckTime != DateTime.MinValue && lastCheckTime.Add(minCheckInterval) > DateTime.Now)
				return true;

			if (changesTracker.IsUpToDate)
			{
				// Only a positive tracker answer restarts the 15-second window. A negative answer
				// makes GetData reload.
				lastCheckTime = DateTime.Now;
				return true;
			}

			return false;
		}

		private void ReloadTracker()
		{
			changesTracker.Reload();
			lastCheckTime = DateTime.Now;
		}

		private void ResetTracker()
		{
			changesTracker.Reset();
			lastCheckTime = DateTime.MinValue;
		}

		private static Dictionary<Guid, AdmCustomCommandInfo> LoadCustomCommands()
		{
			var criteria = new Criteria().AddType("adm-CustomCommand", (CriteriaItem)null);

			AdsPath customCommandsContainerPath = BackendInfo.GetContainerPath("CustomCommands");
			DirectorySearcher searcher = DirectorySearcherBuilder.Default(customCommandsContainerPath)
				.AddPropertiesToLoad(AdmCustomCommandInfo.PropertiesToLoad)
				.Criteria(criteria)
				.Build();

			var customCommands = new Dictionary<Guid, AdmCustomCommandInfo>();
			foreach (AdmSearchResult result in searcher)
			{
				var customCommandInfo = new AdmCustomCommandInfo(result, customCommandsContainerPath.ToString());

				// Commands whose ID does not parse as a GUID, or is the empty GUID, are skipped.
				if (Guid.TryParse(customCommandInfo.Id, out var customCommandGuid)
					&& customCommandGuid != Guid.Empty)
				{
					if (result.Properties.Contains("adm-CustomCommandParameters"))
					{
						string serializedParameters = (string)result.Properties["adm-CustomCommandParameters"].Value;
						var parameters = new CustomCommandParameters();
						parameters.Deserialize(serializedParameters);
						customCommandInfo.Parameters = parameters.Parameters;
					}

					// For duplicate GUIDs, TryAdd keeps the first command the search returned.
					customCommands.TryAdd(customCommandGuid, customCommandInfo);
				}
			}

			return customCommands;
		}

		private class CacheData
		{
			public Dictionary<Guid, AdmCustomCommandInfo> CustomCommands { get; }
			public long CreatedAt { get; }

			public CacheData(Dictionary<Guid, AdmCustomCommandInfo> customCommands)
			{
				CustomCommands = customCommands;
				// Stored as a file time in 100-nanosecond ticks, so snapshots can be compared as
				// plain longs.
				CreatedAt = DateTime.Now.ToFileTime();
			}
		}
	}
}
