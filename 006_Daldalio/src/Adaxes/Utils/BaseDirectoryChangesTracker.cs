/*
 * Builds snapshots of a directory container and compares them so that derived trackers can tell
 * whether the tracked objects changed. The constructor picks the loader once. With no object
 * types, or with types on a server other than BackendInfo.Instance.Server, it uses the simple
 * loader, which records the highest uSNChanged and an object count. With types on the backend's
 * own server, it uses a loader that also records an all-objects pair sorted by uSNCreated and an
 * exact count capped at 500. Both loaders search through ReadContainerInfo, which tries a sorted
 * VLV search and falls back to enumerating every object. A caller stores the serializable
 * snapshot, passes it back to IsUpToDate, and keeps the snapshot returned through the out
 * parameter.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.Utils;

/// <summary>
/// A base class for directory changes tracker classes.
/// Provides utility methods and fields to read directory container's info.
/// </summary>
abstract class BaseDirectoryChangesTracker
{
    /// <summary>
    /// Set once in the constructor; all snapshot reads and the server used by
    /// ReadHighestCommittedUsn come from it.
    /// </summary>
    private readonly ContainerSnapshotLoader loader;

    /// <summary>
    /// Uses subtree scope and null types, so the simple loader runs searches with no type criteria.
    /// </summary>
    protected BaseDirectoryChangesTracker(AdsPath containerPath)
        : this(containerPath, null, ADS_SCOPEENUM.ADS_SCOPE_SUBTREE)
    {
    }

    protected BaseDirectoryChangesTracker(AdsPath containerPath, string[] objectTypes)
        : this(containerPath, objectTypes, ADS_SCOPEENUM.ADS_SCOPE_SUBTREE)
    {
    }

    protected BaseDirectoryChangesTracker(AdsPath containerPath, string[] objectTypes, ADS_SCOPEENUM searchScope)
    {
        ExceptionHelper.ThrowIfNull(containerPath, nameof(containerPath));
        // An empty array is treated like null, so CreateCriteria later returns null instead of an
        // empty type filter.
        if (objectTypes == null || objectTypes.Length == 0)
        {
            loader = new SimpleContainerSnapshotLoader(containerPath, searchScope, null);
            return;
        }
        // The server names are compared ordinally and ignoring case, so a difference in case alone
        // still selects the richer loader.
        if (StringComparer.OrdinalIgnoreCase.Equals(BackendInfo.Instance.Server, containerPath.Server))
        {
            loader = new InaccurateForLargeNumberSnapshotLoader(containerPath, searchScope, objectTypes);
            return;
        }
        loader = new SimpleContainerSnapshotLoader(containerPath, searchScope, objectTypes);
    }

    protected ContainerSnapshotLoader Loader
    {
        get { return loader; }
    }

    /// <summary>
    /// Reads the highest committed USN from the root DSE of the container's server rather than from
    /// the container's objects.
    /// </summary>
    protected long ReadHighestCommittedUsn()
    {
        return DirectoryConnectorProvider.Instance.GetConnector(loader.ContainerPath.Server)
            .GetServerInfo(loader.ContainerPath.Server)
            .RootDse.FetchHighestCommittedUsn();
    }

    // Note: this struct must not contain any references to COM interfaces
    // because it is saved in state info struct which is serialized.
    [Serializable]
    protected readonly struct ContainerSnapshotInfo
    {
        /// <summary>
        /// Highest uSNChanged among the tracked objects, or 0 when no object or no value was found.
        /// </summary>
        private readonly long maxUsnChanged;

        /// <summary>
        /// Only the rich loader sets this. A null value makes that loader treat the snapshot as not
        /// yet initialized.
        /// </summary>
        private readonly ContainerVlvSearchResult? allObjectsCountInfo;
        /// <summary>
        /// The simple loader stores the search's object count here. The rich loader stores an exact
        /// count, or null when more than 500 objects matched.
        /// </summary>
        private readonly int? preciseTotalQuantity;

        /// <summary>
        /// Leaves AllObjectsCountInfo null.
        /// </summary>
        public ContainerSnapshotInfo(long maxUsnChanged, int preciseTotalQuantity)
        {
            this.maxUsnChanged = maxUsnChanged;
            this.preciseTotalQuantity = preciseTotalQuantity;
        }

        public ContainerSnapshotInfo(long maxUsnChanged, ContainerVlvSearchResult allObjectsCountInfo, int? preciseTotalQuantity)
        {
            this.maxUsnChanged = maxUsnChanged;
            this.allObjectsCountInfo = allObjectsCountInfo;
            this.preciseTotalQuantity = preciseTotalQuantity;
        }

        public long MaxUsnChanged
        {
            get { return maxUsnChanged; }
        }

        public ContainerVlvSearchResult? AllObjectsCountInfo
        {
            get { return allObjectsCountInfo; }
        }
        public int? PreciseTotalQuantity
        {
            get { return preciseTotalQuantity; }
        }
    }

    /// <summary>
    /// Holds the highest value of a sorted attribute together with an object count, compared by
    /// value so the rich loader can detect a change with Equals.
    /// </summary>
    [Serializable]
    protected readonly struct ContainerVlvSearchResult : IEquatable<ContainerVlvSearchResult>
    {
        public long AttributeMaxValue { get; }
        public int TotalObjectCount { get; }

        public ContainerVlvSearchResult(long attributeMaxValue, int totalObjectCount)
        {
            AttributeMaxValue = attributeMaxValue;
            TotalObjectCount = totalObjectCount;
        }

        public override bool Equals(object obj)
        {
            return obj is ContainerVlvSearchResult result && Equals(result);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // unchecked lets the multiplication wrap on overflow instead of throwing in a
                // checked build.
                return (AttributeMaxValue.GetHashCode() * 397) ^ TotalObjectCount;
            }
        }

        public bool Equals(ContainerVlvSearchResult other)
        {
            return AttributeMaxValue == other.AttributeMaxValue &&
                TotalObjectCount == other.TotalObjectCount;
        }
    }

    /// <summary>
    /// LoadSnapshot builds a fresh snapshot, and IsUpToDate checks a stored one against the
    /// container and hands back the snapshot the caller should keep.
    /// </summary>
    protected abstract class ContainerSnapshotLoader
    {
        private readonly AdsPath containerPath;
        private readonly ADS_SCOPEENUM searchScope;
        private readonly string[] objectTypes;

        public abstract ContainerSnapshotInfo LoadSnapshot();
        public abstract bool IsUpToDate(ContainerSnapshotInfo snapshot, out ContainerSnapshotInfo actualSnapshot);

        protected ContainerSnapshotLoader(AdsPath containerPath, ADS_SCOPEENUM searchScope, string[] objectTypes)
        {
            this.containerPath = containerPath;
            this.searchScope = searchScope;
            this.objectTypes = objectTypes;
        }

        public AdsPath ContainerPath
        {
            get { return containerPath; }
        }

        protected ADS_SCOPEENUM SearchScope
        {
            get { return searchScope; }
        }

        protected string[] ObjectTypes
        {
            get { return objectTypes; }
        }

        protected static Criteria CreateCriteria(string[] objectTypes)
        {
            // Null types produce null criteria, so the search is not narrowed by type.
            if (objectTypes == null)
            {
                return null;
            }
            var result = new Criteria();
            result.AddTypes(objectTypes);
            return result;
        }

        /// <summary>
        /// Tries the VLV search first, and the expected error code yields (0, 0). Any other COM
        /// error is logged under 1124, and the same pair is then computed by enumerating every
        /// matching object.
        /// </summary>
        protected ContainerVlvSearchResult ReadContainerInfo(string attributeName, string[] objectTypesArg)
        {
            try
            {
                return ReadContainerInfoWithVlvSearch(attributeName, objectTypesArg);
            }
            catch (COMException ex) when (ex.ErrorCode == ComHresult.FromWin32(8240))
            {
                // expected exception when the container has less than 2 objects
                return new ContainerVlvSearchResult(0, 0);
            }
            catch (COMException ex)
            {
                Logger.Log(1124, ContainerPath, new LogMessageOptions() { Exception = ex });
                return ReadContainerInfoWithPlainSearch(attributeName, objectTypesArg);
            }
        }

        /// <summary>
        /// Sorts descending by the attribute and asks the VLV for only the entry at offset 1, so
        /// that one result carries the maximum. The VLV response's approximate total supplies the
        /// count. For example, values 10, 25 and 17 with a reported total of 3 give (25, 3).
        /// </summary>
        private ContainerVlvSearchResult ReadContainerInfoWithVlvSearch(string propertyName, string[] objectTypesArg)
        {
            int approximateObjectCount;

            using var iterator = new DirectorySearcherBuilder()
                .BaseObjectPath(ContainerPath)
                .ReferralChasing(ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER)
                .Scope(SearchScope)
                .Sort(new AdmSortOption(propertyName, AdmSortDirection.Descending))
                .VirtualListView(new AdmDirectoryVirtualListView() { Offset = 1, AfterCount = 0 })
                .AddPropertiesToLoad(propertyName)
                .Criteria(CreateCriteria(objectTypesArg))
                .Build()
                .ExecuteSearch();

            var op = iterator.FetchAll();
            // With no VLV response the count falls back to 0.
            if (iterator.ResultVirtualListView == null)
            {
                approximateObjectCount = 0;
            }
            else
            {
                approximateObjectCount = iterator.ResultVirtualListView.ApproximateTotal;
            }
            // No entry, or a top entry without the attribute, gives a maximum of 0 but keeps the
            // reported count.
            if (op.Length == 0)
            {
                return new ContainerVlvSearchResult(0, approximateObjectCount);
            }
            if (!op[0].Properties.Contains(propertyName))
            {
                return new ContainerVlvSearchResult(0, approximateObjectCount);
            }
            return new ContainerVlvSearchResult(op[0].GetValue<long>(propertyName), approximateObjectCount);
        }

        private ContainerVlvSearchResult ReadContainerInfoWithPlainSearch(string propertyName, string[] objectTypesArg)
        {
            // Enumerates every matching object without caching, counting all of them and keeping
            // the largest value. An object without the attribute is counted but does not change
            // the maximum, and no objects give (0, 0).
            var searcher = DirectorySearcherBuilder.Default(ContainerPath)
                .Scope(SearchScope) // default is subtree
                .DoNotCacheResults()
                .AddPropertiesToLoad(propertyName)
                .Criteria(CreateCriteria(objectTypesArg))
                .Build();

            int objectCount = 0;
            long result = 0;
            foreach (var record in searcher)
            {
                objectCount += 1;
                if (record.Properties.Contains(propertyName))
                {
                    // Only the first value is read, and it is cast to long.
                    long value = (long)record.Properties[propertyName].Values[0];
                    result = Math.Max(result, value);
                }
            }
            return new ContainerVlvSearchResult(result, objectCount);
        }
    }

    /// <summary>
    /// This loader is fast enough for most containers.
    /// However, for DCs full of objects and without accurate indexes for uSNChanged it may be not the best choice.
    /// </summary>
    private sealed class SimpleContainerSnapshotLoader : ContainerSnapshotLoader
    {
        public SimpleContainerSnapshotLoader(AdsPath containerPath, ADS_SCOPEENUM searchScope, string[] objectTypes)
            : base(containerPath, searchScope, objectTypes)
        {
        }

        /// <summary>
        /// One search per snapshot. The count, taken from the VLV total or from the enumeration,
        /// goes into PreciseTotalQuantity.
        /// </summary>
        public override ContainerSnapshotInfo LoadSnapshot()
        {
            var searchResult = ReadContainerInfo("uSNChanged", ObjectTypes);
            return new ContainerSnapshotInfo(searchResult.AttributeMaxValue, searchResult.TotalObjectCount);
        }

        public override bool IsUpToDate(ContainerSnapshotInfo snapshot, out ContainerSnapshotInfo actualSnapshot)
        {
            // Always reloads, so the returned snapshot is current either way. For example, a
            // stored pair (120, 7) against an actual pair (120, 8) returns false.
            actualSnapshot = LoadSnapshot();

            return actualSnapshot.MaxUsnChanged == snapshot.MaxUsnChanged &&
                actualSnapshot.PreciseTotalQuantity == snapshot.PreciseTotalQuantity;
        }
    }

    /// <summary>
    /// It's inefficient to execute a LDAP search operation filtered by uSNChanged for certain DCs.
    /// This snapshot loader builds a more complex snapshot in order to detect changes in snapshot reliably and quickly.
    /// </summary>
    private sealed class InaccurateForLargeNumberSnapshotLoader : ContainerSnapshotLoader
    {
        /// <summary>
        /// Exact counting stops at this many results. Larger containers get a null exact count.
        /// </summary>
        private const int maxLimitForPreciseTotalQuantity = 500;

        public InaccurateForLargeNumberSnapshotLoader(AdsPath containerPath, ADS_SCOPEENUM searchScope, string[] objectTypes)
            : base(containerPath, searchScope, objectTypes)
        {
        }

        public override ContainerSnapshotInfo LoadSnapshot()
        {
            // Runs three searches: the type-filtered uSNChanged maximum, an all-types pair sorted
            // by uSNCreated, and the capped exact count of typed objects.
            var maxUsnChanged = ReadContainerInfo("uSNChanged", ObjectTypes);
            var allObjectsCountInfo = ReadApproximateObjectCount();
            int? preciseTotalQuantity = ReadPreciseTotalQuantity();
            return new ContainerSnapshotInfo(maxUsnChanged.AttributeMaxValue, allObjectsCountInfo, preciseTotalQuantity);
        }

        /// <summary>
        /// Reliably detects changes in the container using a complex algorithm.
        /// </summary>
        public override bool IsUpToDate(ContainerSnapshotInfo snapshot, out ContainerSnapshotInfo actualSnapshot)
        {
            // The cheapest check runs first, and a different maximum settles the result before any
            // count search.
            var maxUsnChangedResult = ReadContainerInfo("uSNChanged", ObjectTypes);
            if (snapshot.MaxUsnChanged != maxUsnChangedResult.AttributeMaxValue)
            {
                // A modified or created object found => container contents have changed.
                // It can't be the first snapshot loading because of maxUsnChanged=0
                // so all additional attributes are already initialized.
                var allObjectsCountInfo = ReadApproximateObjectCount();
                var preciseTotalQuantity = ReadPreciseTotalQuantity();
                actualSnapshot = new ContainerSnapshotInfo(maxUsnChangedResult.AttributeMaxValue, allObjectsCountInfo, preciseTotalQuantity);
                return false;
            }

            // Everything looks good, container objects seem to have no new objects with higher uSN.

            var actualAllObjectsCountInfo = ReadApproximateObjectCount();
            // A snapshot without the all-objects pair did not come from this loader's
            // LoadSnapshot, so it is rebuilt in full and reported stale.
            if (snapshot.AllObjectsCountInfo == null)
            {
                // Initializing snapshot contents properly
                var preciseTotalQuantity = ReadPreciseTotalQuantity();
                actualSnapshot = new ContainerSnapshotInfo(maxUsnChangedResult.AttributeMaxValue, actualAllObjectsCountInfo, preciseTotalQuantity);
                return false;
            }

            // The same highest uSNCreated and the same total are taken as no change, and the
            // stored snapshot is returned as is.
            if (actualAllObjectsCountInfo.Equals(snapshot.AllObjectsCountInfo))
            {
                actualSnapshot = snapshot;
                return true;
            }

            // The all-objects pair moved, which objects outside the tracked types can also cause,
            // so the exact typed count decides. A match returns the old snapshot, so later calls
            // reach this branch again.
            if (snapshot.PreciseTotalQuantity != null)
            {
                var newPreciseTotalQuantity = ReadPreciseTotalQuantity();
                // A null new count means the cap was exceeded; it never matches and is reported as
                // a change.
                if (newPreciseTotalQuantity != null && newPreciseTotalQuantity.Value == snapshot.PreciseTotalQuantity.Value)
                {
                    actualSnapshot = snapshot;
                    return true;
                }

                actualSnapshot = new ContainerSnapshotInfo(
                    maxUsnChangedResult.AttributeMaxValue, actualAllObjectsCountInfo, newPreciseTotalQuantity);
                return false;
            }
            else
            {
                // Snapshot's ContainerSnapshotInfo might be initialized in this stage
                // without snapshot.PreciseTotalQuantity,
                // because it used to read the high number of objects in the container
                // and stopped at maxLimitForPreciseTotalQuantity which is too high.
                var actualPreciseTotalQuantity = ReadPreciseTotalQuantity();
                // With no stored exact count there is nothing to compare, so any shift in the
                // all-objects pair is reported as a change. The new exact count may again be null.
                actualSnapshot = new ContainerSnapshotInfo(
                    maxUsnChangedResult.AttributeMaxValue, actualAllObjectsCountInfo, actualPreciseTotalQuantity);
                return false;
            }
        }

        /// <summary>
        /// Approximate means that it might actually not count all objects in the container.
        /// However, most objects are counted accurately.
        /// </summary>
        private ContainerVlvSearchResult ReadApproximateObjectCount()
        {
            // Passes null types, so objects of every type in scope are counted and sorted by
            // uSNCreated.
            return ReadContainerInfo("uSNCreated", null);
        }

        /// <summary>
        /// Reads the number of objects in the container accurately.
        /// </summary>
        private int? ReadPreciseTotalQuantity()
        {
            // Unlike CreateCriteria, null types still get an empty Criteria object.
            var criteria = new Criteria();
            if (ObjectTypes != null)
            {
                criteria.AddTypes(ObjectTypes);
            }
            // Loads no properties and stops at the size limit, so the search only counts. For
            // example, 42 matches return 42, while 600 matches return null.
            var searcher = DirectorySearcherBuilder.Default(ContainerPath)
                .Scope(SearchScope) // default is subtree
                .DoNotCacheResults()
                .SizeLimit(maxLimitForPreciseTotalQuantity)
                .DoNotLoadProperties()
                .Criteria(criteria)
                .Build();

            try
            {
                int result = 0;
                using (var results = searcher.ExecuteSearch())
                {
                    result += results.FetchAll().Length;
                    if (results.IsSizeLimitExceeded)
                    {
                        return null;
                    }
                    return result;
                }
            }
            catch (COMException ex) when (ex.ErrorCode == ComHresult.FromWin32(8240))
            {
                // Expected exception when the container has less than 2 objects
                return 0;
            }
        }
    }
}
