/*
 * Finds every extending object that carries adm-ExtendingObjectGuid and checks, in batches,
 * whether a directory search still finds the primary object with that GUID. Based on that it sets
 * or clears each object's deletion time, and permanently deletes objects whose time has passed.
 * Execute runs four steps in a fixed order: load the objects into ExtendingObjectInfo records,
 * collect the GUIDs that were found, adjust each record's DeletionTime in memory, then write back
 * only records that changed or are due. DateTime.MinValue means "no deletion time" throughout,
 * both when read and when written back.
 */
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.Azure;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;
using System;
using System.Collections.Generic;
using Task = Daldalio.Adaxes.Utils.Task;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// Task that marks or deletes extending objects depending on whether the corresponding
	/// primary objects still exist or not.
	/// </summary>
	internal class DeleteOrphanedExtendingObjectsTask : Task
	{
		private const string taskName = "DeleteOrphanedExtendingObjectsTask";

		/// <summary>
		/// Added to the current UTC time when an orphan is first seen; with the 180 days the
		/// manager client passes, an object first found orphaned today gets a deletion time 180
		/// days ahead.
		/// </summary>
		private readonly TimeSpan orphanedObjectLifetime;

		public DeleteOrphanedExtendingObjectsTask(TimeSpan orphanedObjectLifetime)
		{
			this.orphanedObjectLifetime = orphanedObjectLifetime;
		}

		public override TaskExecutionMode ExecutionMode => TaskExecutionMode.SeparateThread;

		public override void Execute()
		{
			List<ExtendingObjectInfo> extendingObjects = FetchExtendingObjects();
			HashSet<Guid> aliveObjectGuids = FetchAliveObjectGuids(extendingObjects);

			SetDeletionTime(extendingObjects, aliveObjectGuids);

			CommitExtendingObjectChanges(extendingObjects);
		}

		public override string ToString() => taskName;

		/// <summary>
		/// Snapshot of one extending object (its path, its primary object's GUID and its directory
		/// type) plus a deletion time whose changes are tracked for the commit step.
		/// </summary>
		private class ExtendingObjectInfo
		{
			private readonly AdsPath adsPath;
			private readonly Guid mainObjectGuid;
			private readonly DirectoryType directoryType;
			
			private DateTime deletionTime;
			private bool isDeletionTimeModified;

			private ExtendingObjectInfo(AdsPath adsPath, Guid mainObjectGuid, DirectoryType directoryType, DateTime deletionTime)
			{
				this.adsPath = adsPath;
				this.mainObjectGuid = mainObjectGuid;
				this.directoryType = directoryType;
				this.deletionTime = deletionTime;
			}
			public AdsPath AdsPath => adsPath;
			public Guid MainObjectGuid => mainObjectGuid;
			public DirectoryType DirectoryType => directoryType;
			public DateTime DeletionTime
			{
				get => deletionTime;
				set
				{
					// Only a real change sets the flag, so clearing an already clear time leaves
					// the record unmodified and the commit step skips it.
					if (deletionTime != value)
					{
						deletionTime = value;
						isDeletionTimeModified = true;
					}
				}
			}
			public bool IsDeletionTimeModified => isDeletionTimeModified;

			public static ExtendingObjectInfo Create(AdmSearchResult searchResult)
			{
				// Results without the GUID attribute give null, and FetchExtendingObjects drops
				// them.
				if (!searchResult.Properties.Contains("adm-ExtendingObjectGuid"))
				{
					return null;
				}

				Guid mainObjectGuid = new Guid((byte[])searchResult.Properties["adm-ExtendingObjectGuid"].Value);

				// A missing or null directory type counts as OnPremise, which keeps the object out
				// of the AzureAD-only second search.
				DirectoryType directoryType = searchResult.GetValue<int?>("adm-DirectoryType") is int value ? (DirectoryType)value : DirectoryType.OnPremise;

				DateTime deletionTime = DateTime.MinValue;
				if (searchResult.Properties.Contains("adm-ExtendingObjectDeletionTime"))
				{
					deletionTime = (DateTime)searchResult.Properties["adm-ExtendingObjectDeletionTime"].Value;
				}

				return new ExtendingObjectInfo(searchResult.AdsPath, mainObjectGuid, directoryType, deletionTime);
			}
		}

		private static List<ExtendingObjectInfo> FetchExtendingObjects()
		{
			var criteria = new Daldalio.Adaxes.Directory.Criteria.Criteria();
			// Matches objects of any type whose adm-ExtendingObjectGuid is not empty.
			criteria.AddType("*", new SimpleCriteriaItem
			{
				Property = "adm-ExtendingObjectGuid",
				Operator = "empty",
				Values = { false }
			});

			string[] extendingObjectPropertiesToLoad = new[]
			{
				"adm-ExtendingObjectGuid",
				"adm-ExtendingObjectDeletionTime",
				"adm-DirectoryType"
			};

			ExtendingObjectFetcher extendingObjectFetcher = ExtendingObjectFetcher.Instance;
			List<ExtendingObjectInfo> result = new List<ExtendingObjectInfo>();
			foreach (AdmSearchResult searchResult in ((IExtendingObjectFetcher)extendingObjectFetcher).FetchExtendingObjects(
				criteria,
				extendingObjectPropertiesToLoad,
				false))
			{
				ExtendingObjectInfo extendingObjectInfo = ExtendingObjectInfo.Create(searchResult);
				if (extendingObjectInfo != null)
				{
					result.Add(extendingObjectInfo);
				}
			}

			return result;
		}

		private static HashSet<Guid> FetchAliveObjectGuids(List<ExtendingObjectInfo> extendingObjects)
		{
			HashSet<Guid> result = new HashSet<Guid>();
			if (extendingObjects.Count == 0)
			{
				return result;
			}

			// Split processing to limit the number of search filter elements.
			const int step = 10000;
			int startIndex = 0;
			do
			{
				int currentStartIndex = startIndex;
				// With 25,000 records the batches are [0,10000), [10000,20000) and [20000,25000);
				// the loop stops once startIndex reaches Count.
				startIndex = Math.Min(currentStartIndex + step, extendingObjects.Count);
				FetchAliveObjectGuids(extendingObjects, currentStartIndex, startIndex, result);
			}
			while (startIndex < extendingObjects.Count);

			return result;
		}

		private static void FetchAliveObjectGuids(List<ExtendingObjectInfo> extendingObjects, int startIndex, int endIndex, HashSet<Guid> aliveGuids)
		{
			// Handles an empty range by returning without searching.
			if (startIndex >= endIndex)
			{
				return;
			}

			// A single equality criterion on objectGuid whose values are OR-ed, so one search
			// covers every primary GUID in the range.
			var criteriaItem = new SimpleCriteriaItem
			{
				Property = "objectGuid",
				Operator = "eq",
				ValueLogicalOperator = LogicalOperator.Or
			};
			for (int i = startIndex; i < endIndex; i++)
			{
				ExtendingObjectInfo extendingObjectInfo = extendingObjects[i];
				criteriaItem.AddValue(extendingObjectInfo.MainObjectGuid);
			}

			// Searches from the backend server's RootDSE with a virtual root and tombstone search
			// enabled. A GUID is recorded only when a result with that objectGuid comes back.
			DirectorySearcher searcher = DirectorySearcherBuilder
				.Default(new AdsPath(BackendInfo.Instance.Server, "RootDSE"))
				.VirtualRoot(true)
				.Tombstone(true)
				.DoNotCacheResults()
				.AddPropertiesToLoad("objectGuid")
				.Criteria(new Daldalio.Adaxes.Directory.Criteria.Criteria(criteriaItem, "*"))
				.Build();

			// aliveGuids is shared across all batches, so later batches and the final steps see
			// every GUID found so far.
			foreach (AdmSearchResult searchResult in searcher)
			{
				Guid? actualMainObjectGuid = searchResult.GetObjectGuid();
				if (actualMainObjectGuid != null)
				{
					aliveGuids.Add(actualMainObjectGuid.Value);
				}
			}

			// Check for extending objects whose primary objects have been deleted.
			criteriaItem.Values.Clear();
			// Reuses the same criterion object, now filled only with AzureAD GUIDs that the first
			// search did not find.
			for (int i = startIndex; i < endIndex; i++)
			{
				ExtendingObjectInfo extendingObjectInfo = extendingObjects[i];
				if (!aliveGuids.Contains(extendingObjectInfo.MainObjectGuid) && extendingObjectInfo.DirectoryType == DirectoryType.AzureAD)
				{
					criteriaItem.AddValue(extendingObjectInfo.MainObjectGuid);
				}
			}

			// When every GUID in this batch was found, or none is AzureAD, the per-domain searches
			// are skipped.
			if (criteriaItem.Values.Count == 0)
			{
				return;
			}

			// Check for deleted primary objects visible only in scenario "All synced objects visible".
			IEnumerable<AzureADManagedDomain> managedDomains = ManagedDomainServices.GetManagedDomains(DirectoryType.AzureAD);
			foreach (AzureADManagedDomain managedDomain in managedDomains)
			{
				// Only AzureAD domains that have a non-empty DomainsToHideSyncedObjectsFrom list
				// are searched again, using the all-synced-objects-visible result source.
				if (managedDomain.DomainsToHideSyncedObjectsFrom.Count == 0)
				{
					continue;
				}

				searcher = DirectorySearcherBuilder.Default(new AdsPath(managedDomain.Name, managedDomain.DefaultNamingContext))
					.Tombstone(true)
					.DoNotCacheResults()
					.AddPropertiesToLoad("objectGuid")
					.Criteria(new Daldalio.Adaxes.Directory.Criteria.Criteria(criteriaItem, "*"))
					.SearchResultSourceFactory(AzureADSearchResultSourceFactory.CreateAllSyncedObjectVisible(managedDomain))
					.Build();
				foreach (AdmSearchResult searchResult in searcher)
				{
					Guid? actualMainObjectGuid = searchResult.GetObjectGuid();
					if (actualMainObjectGuid != null)
					{
						aliveGuids.Add(actualMainObjectGuid.Value);
					}
				}
			}
		}

		/// <summary>
		/// A found primary object clears any pending deletion time. An orphan with no time gets
		/// UtcNow plus the lifetime. An orphan that already has a time keeps it, so the countdown
		/// is not restarted on every run.
		/// </summary>
		private void SetDeletionTime(List<ExtendingObjectInfo> extendingObjects, HashSet<Guid> aliveObjectGuids)
		{
			foreach (ExtendingObjectInfo extendingObjectInfo in extendingObjects)
			{
				if (aliveObjectGuids.Contains(extendingObjectInfo.MainObjectGuid))
				{
					extendingObjectInfo.DeletionTime = DateTime.MinValue;
				}
				else if (extendingObjectInfo.DeletionTime == DateTime.MinValue)
				{
					extendingObjectInfo.DeletionTime = DateTime.UtcNow.Add(orphanedObjectLifetime);
				}
			}
		}

		private static void CommitExtendingObjectChanges(List<ExtendingObjectInfo> extendingObjects)
		{
			foreach (ExtendingObjectInfo extendingObjectInfo in extendingObjects)
			{
				// Due when a deletion time is set and already earlier than DateTime.Now.
				bool needToDelete = extendingObjectInfo.DeletionTime != DateTime.MinValue && extendingObjectInfo.DeletionTime < DateTime.Now;
				// Records that are neither modified nor due are not bound or written.
				if (!extendingObjectInfo.IsDeletionTimeModified && !needToDelete)
				{
					continue;
				}

				IAdmObject obj = AdmObjectBinder.BindToObject(extendingObjectInfo.AdsPath);
				if (needToDelete)
				{
					obj.DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETE_PERMANENT);
				}
				else
				{
					if (extendingObjectInfo.DeletionTime == DateTime.MinValue)
					{
						// Clears the stored attribute when the primary object has been found
						// again.
						obj.Put("adm-ExtendingObjectDeletionTime", null);
					}
					else
					{
						obj.Put("adm-ExtendingObjectDeletionTime", extendingObjectInfo.DeletionTime);
					}

					// Commits the Put; without it the new deletion time would not be stored.
					obj.SetInfo();
				}
			}
		}
	}
}
