/*
 * Runs as a background task that finds extending objects whose main directory object no longer
 * exists, schedules them for deletion, and deletes them once that time has passed. Execute runs
 * four steps in order: it loads every object with a non-empty adm-ExtendingObjectGuid, looks those
 * GUIDs up first under the virtual root and then, for Azure AD objects still missing, in Azure AD
 * managed domains, sets or clears each object's deletion time in memory, and finally writes only
 * the changes. DateTime.MinValue serves throughout as "no deletion scheduled", both in memory and
 * for an absent adm-ExtendingObjectDeletionTime attribute.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.Azure;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.ExtendingObjects
{
    internal class DeleteOrphanedExtendingObjectsTask : Utils.Task
    {
        /// <summary>
        /// Returned by ToString as the task's display name.
        /// </summary>
        private const string taskName = "DeleteOrphanedExtendingObjectsTask";

        /// <summary>
        /// Grace period added to the current UTC time when an extending object is first found
        /// orphaned.
        /// </summary>
        private readonly TimeSpan orphanedObjectLifetime;

        public DeleteOrphanedExtendingObjectsTask(TimeSpan orphanedObjectLifetime)
        {
            this.orphanedObjectLifetime = orphanedObjectLifetime;
        }

        /// <summary>
        /// Makes the task run on its own thread.
        /// </summary>
        public override TaskExecutionMode ExecutionMode => TaskExecutionMode.SeparateThread;

        public override void Execute()
        {
            List<ExtendingObjectInfo> extendingObjects = FetchExtendingObjects();

            HashSet<Guid> aliveObjectGuids = FetchAliveObjectGuids(extendingObjects);

            SetDeletionTime(extendingObjects, aliveObjectGuids);

            CommitExtendingObjectChanges(extendingObjects);
        }

        public override string ToString()
        {
            return taskName;
        }

        /// <summary>
        /// Collects an info record for each search result that carries adm-ExtendingObjectGuid;
        /// results lacking it are dropped because Create returns null for them.
        /// </summary>
        private static List<ExtendingObjectInfo> FetchExtendingObjects()
        {
            Criteria.Criteria criteria = new();
            // The "empty" operator with the value false matches objects of any type ("*") whose
            // adm-ExtendingObjectGuid is set.
            criteria.AddType("*", new SimpleCriteriaItem
            {
                Property = "adm-ExtendingObjectGuid",
                Operator = "empty",
                Values =
                {
                    false
                }
            });

            string[] propertiesToLoad =
            [
                "adm-ExtendingObjectGuid",
                "adm-ExtendingObjectDeletionTime",
                "adm-DirectoryType"
            ];

            IExtendingObjectFetcher fetcher = ExtendingObjectFetcher.Instance;

            List<ExtendingObjectInfo> result = [];

            foreach (AdmSearchResult searchResult in fetcher.FetchExtendingObjects(criteria, propertiesToLoad, false))
            {
                ExtendingObjectInfo? extendingObject = ExtendingObjectInfo.Create(searchResult);
                if (extendingObject is not null)
                {
                    result.Add(extendingObject);
                }
            }

            return result;
        }

        /// <summary>
        /// Splits the list into blocks so that each directory query carries at most 10,000 OR-ed
        /// GUID values. For example, 25,000 objects give the ranges [0,10000), [10000,20000) and
        /// [20000,25000). An empty list returns an empty set without any search.
        /// </summary>
        private static HashSet<Guid> FetchAliveObjectGuids(List<ExtendingObjectInfo> extendingObjects)
        {
            HashSet<Guid> aliveGuids = [];

            if (extendingObjects.Count == 0)
            {
                return aliveGuids;
            }

            const int blockSize = 10_000;
            int blockStartIndex = 0;

            do
            {
                int blockEndIndex = Math.Min(blockStartIndex + blockSize, extendingObjects.Count);

                FetchAliveObjectGuids(extendingObjects, blockStartIndex, blockEndIndex, aliveGuids);

                blockStartIndex = blockEndIndex;
            }
            while (blockStartIndex < extendingObjects.Count);

            return aliveGuids;
        }

        /// <summary>
        /// Adds to aliveGuids every GUID in [startIndex, endIndex) that still exists. The first
        /// search goes through RootDSE on the backend server with the virtual root and tombstones
        /// included, so a deleted but not yet purged object still counts as alive. The same
        /// criteria item is then cleared and filled again with only the Azure AD GUIDs that were
        /// not found.
        /// </summary>
        private static void FetchAliveObjectGuids(
            List<ExtendingObjectInfo> extendingObjects,
            int startIndex,
            int endIndex,
            HashSet<Guid> aliveGuids)
        {
            if (startIndex >= endIndex)
            {
                return;
            }

            SimpleCriteriaItem objectGuidCriteria = new()
            {
                Property = "objectGuid",
                Operator = "eq",
                ValueLogicalOperator = LogicalOperator.Or
            };

            // One OR-ed "objectGuid eq" value for each object in the block; duplicate GUIDs simply
            // repeat the value.
            for (int i = startIndex; i < endIndex; i++)
            {
                ExtendingObjectInfo extendingObject = extendingObjects[i];
                objectGuidCriteria.AddValue(extendingObject.MainObjectGuid);
            }

            foreach (AdmSearchResult searchResult in
                DirectorySearcherBuilder.Default(new AdsPath(BackendInfo.Instance.Server, "RootDSE"))
                .VirtualRoot(true)
                .Tombstone(true)
                .DoNotCacheResults()
                .AddPropertiesToLoad(["objectGuid"])
                .Criteria(new Criteria.Criteria(objectGuidCriteria, "*"))
                .Build())
            {
                Guid? guid = searchResult.GetObjectGuid();
                if (guid is { } idGuid)
                {
                    aliveGuids.Add(idGuid);
                }
            }

            // Clearing lets the same criteria object hold the smaller second set of GUIDs.
            objectGuidCriteria.Values.Clear();

            for (int i = startIndex; i < endIndex; i++)
            {
                ExtendingObjectInfo extendingObject = extendingObjects[i];

                // if the guid is already alive in a local domain, we have no need to search it in Azure
                if (aliveGuids.Contains(extendingObject.MainObjectGuid))
                {
                    continue;
                }

                // do not check non-Azure objects
                if (extendingObject.DirectoryType != DirectoryType.AzureAD)
                {
                    continue;
                }

                objectGuidCriteria.AddValue(extendingObject.MainObjectGuid);
            }

            // When every GUID in the block was already found, or none of the missing ones is Azure
            // AD, the managed-domain search is skipped.
            if (objectGuidCriteria.Values.Count == 0)
            {
                return;
            }

            foreach (AzureADManagedDomain adMD in ManagedDomainServices.GetManagedDomains(DirectoryType.AzureAD))
            {
                // Only Azure AD managed domains with at least one entry in
                // DomainsToHideSyncedObjectsFrom are searched.
                if (adMD.DomainsToHideSyncedObjectsFrom.Count == 0)
                {
                    continue;
                }

                foreach (AdmSearchResult searchResult in
                    DirectorySearcherBuilder.Default(new AdsPath(adMD.Name, adMD.DefaultNamingContext))
                    .Tombstone(true)
                    .DoNotCacheResults()
                    .AddPropertiesToLoad(["objectGuid"])
                    .Criteria(new Criteria.Criteria(objectGuidCriteria, "*"))
                    .SearchResultSourceFactory(AzureADSearchResultSourceFactory.CreateAllSyncedObjectVisible(adMD))
                    .Build())
                {
                    Guid? guid = searchResult.GetObjectGuid();
                    if (guid is { } idGuid)
                    {
                        aliveGuids.Add(idGuid);
                    }
                }
            }
        }

        /// <summary>
        /// Objects that are alive get MinValue, which cancels any pending deletion. Orphans without
        /// a deletion time get now plus the lifetime. Orphans already scheduled keep their time, so
        /// the countdown is not restarted. With 180 days, an object first found orphaned is stamped
        /// now+180d, the next runs leave it untouched, and it is deleted on the first run after
        /// that moment.
        /// </summary>
        private void SetDeletionTime(
            List<ExtendingObjectInfo> extendingObjects,
            HashSet<Guid> aliveObjectGuids)
        {
            foreach (ExtendingObjectInfo extendingObject in extendingObjects)
            {
                if (aliveObjectGuids.Contains(extendingObject.MainObjectGuid))
                {
                    extendingObject.DeletionTime = DateTime.MinValue;
                }
                else if (extendingObject.DeletionTime == DateTime.MinValue)
                {
                    extendingObject.DeletionTime = DateTime.UtcNow.Add(orphanedObjectLifetime);
                }
            }
        }

        /// <summary>
        /// An object is skipped unless its deletion time changed in this run or has already passed.
        /// An object whose time has passed is deleted as a leaf, even if its time changed in this
        /// run. Otherwise the attribute is cleared with null when the time is MinValue, or written
        /// with the new time, and then committed with SetInfo.
        /// </summary>
        private static void CommitExtendingObjectChanges(List<ExtendingObjectInfo> extendingObjects)
        {
            foreach (ExtendingObjectInfo extendingObject in extendingObjects)
            {
                // MinValue never counts as reached, so objects that were never scheduled are not
                // deleted.
                bool isDeletionTimeReached = extendingObject.DeletionTime != DateTime.MinValue
                    && extendingObject.DeletionTime < DateTime.Now;

                if (!extendingObject.IsDeletionTimeModified && !isDeletionTimeReached)
                {
                    continue;
                }

                IAdmObject admObject = AdmObjectBinder.BindToObject(extendingObject.AdsPath);

                if (isDeletionTimeReached)
                {
                    admObject.DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_LEAF);
                    continue;
                }

                if (extendingObject.DeletionTime == DateTime.MinValue)
                {
                    admObject.Put("adm-ExtendingObjectDeletionTime", null);
                }
                else
                {
                    admObject.Put("adm-ExtendingObjectDeletionTime", extendingObject.DeletionTime);
                }

                admObject.SetInfo();
            }
        }

        /// <summary>
        /// Snapshot of one extending object that records whether its deletion time was changed
        /// after loading, so that only changed objects are written back.
        /// </summary>
        private class ExtendingObjectInfo
        {
            private readonly AdsPath adsPath;
            /// <summary>
            /// Holds the value read from adm-ExtendingObjectGuid, which is compared with the
            /// objectGuid of directory objects.
            /// </summary>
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

                // An assignment of the same value does not mark the object as modified. For
                // example, setting MinValue on an alive object that had no deletion time causes no
                // write.
                set
                {
                    if (deletionTime == value)
                    {
                        return;
                    }

                    deletionTime = value;
                    isDeletionTimeModified = true;
                }
            }

            public bool IsDeletionTimeModified => isDeletionTimeModified;

            /// <summary>
            /// Returns null when adm-ExtendingObjectGuid is absent. The GUID is built from the
            /// attribute's bytes, the directory type defaults to OnPremise when adm-DirectoryType
            /// is absent, and the deletion time defaults to MinValue when
            /// adm-ExtendingObjectDeletionTime is absent.
            /// </summary>
            public static ExtendingObjectInfo? Create(AdmSearchResult searchResult)
            {
                if (!searchResult.Properties.Contains("adm-ExtendingObjectGuid"))
                {
                    return null;
                }

                Guid extendingObjectGuid = new Guid((byte[])searchResult.Properties["adm-ExtendingObjectGuid"].Value);

                DirectoryType directoryType = searchResult.GetValue<int?>("adm-DirectoryType") is { } dirType
                    ? (DirectoryType)dirType
                    : DirectoryType.OnPremise;

                DateTime deletionTime = DateTime.MinValue;
                if (searchResult.Properties.Contains("adm-ExtendingObjectDeletionTime"))
                {
                    deletionTime = (DateTime)searchResult.Properties["adm-ExtendingObjectDeletionTime"].Value;
                }

                return new ExtendingObjectInfo(searchResult.AdsPath, extendingObjectGuid,
                    directoryType, deletionTime);
            }
        }
    }
}
