/*
 * Writes a fixed, built-in list of schema updates into a directory container as one child object
 * per version. It then answers version and property queries from a copy of that container held in
 * a two-minute cache. The constructor sets the container path, creates any missing objects and
 * only then creates the cache, so the first read sees the entries this instance wrote. Every
 * public query locks the cache, refreshes it when it has expired, and reads the ascending list.
 * The version lookups and the property filter both depend on that ascending order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Connectors.Azure.Store;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Syncing
{
    internal sealed class AzureADSyncSchemaUpdates
    {
        /// <summary>
        /// Parent of the per-version objects, each named "cn=&lt;Version&gt;"; used by both the
        /// directory writes and the searches.
        /// </summary>
        private readonly AdsPath containerPath;
        /// <summary>
        /// Doubles as the lock for every read, which is what EnsureCacheUpToDateUnsafe relies on.
        /// </summary>
        private readonly UpdatesCache cache;

        public AzureADSyncSchemaUpdates()
        {
            // Must be set before EnsureDirectoryObjectsCreates, which builds every child path from
            // it.
            containerPath = BackendInfo.Instance.ReplicatedPartition.PartitionPath.CreateChildPath(RootRdn);
            EnsureDirectoryObjectsCreates();

            cache = new UpdatesCache();
        }

        /// <summary>
        /// Lazy&lt;T&gt; with no arguments builds the instance through the parameterless
        /// constructor at most once, even when the first accesses overlap.
        /// </summary>
        public static AzureADSyncSchemaUpdates Instance => instance.Value;

        /// <summary>
        /// Comes from the compiled-in Supported array, not the directory, so it can differ from
        /// SchemaVersion.
        /// </summary>
        public static int SupportedSchemaVersion => GetLastVersion(Supported);

        public AzureADSyncSchemaUpdate[] All
        {
            get
            {
                lock (cache)
                {
                    EnsureCacheUpToDateUnsafe();
                    // Returns a copy, so a later reload that clears and refills cache.All does not
                    // change what a caller holds.
                    return cache.All.ToArray();
                }
            }
        }

        public int SchemaVersion
        {
            get
            {
                lock (cache)
                {
                    EnsureCacheUpToDateUnsafe();
                    return GetLastVersion(cache.All);
                }
            }
        }

        /// <summary>
        /// Compares the directory's newest stored version with the newest built-in one; for
        /// example, stored 3 against built-in 2 gives false.
        /// </summary>
        public bool IsSchemaVersionSupportedByCurrentService()
        {
            AzureADSyncSchemaUpdate lastUpdate = null;
            lock (cache)
            {
                EnsureCacheUpToDateUnsafe();

                if (cache.All.Count > 0)
                    lastUpdate = cache.All[cache.All.Count - 1];
            }

            if (lastUpdate == null) // for empty Azure tenant
                return true;

            return lastUpdate.Version == GetLastVersion(Supported);
        }

        /// <summary>
        /// Result positions match the input; each entry is the newest stored schema version whose
        /// SupportFrom is at or below that service version.
        /// </summary>
        public int[] ToSupportedSchemaVersions(params Version[] versions)
        {
            var result = new int[versions.Length];
            lock (cache)
            {
                EnsureCacheUpToDateUnsafe();
                for (int i = 0; i < versions.Length; i++)
                    result[i] = GetSupportedSchemaVersion(versions[i], cache.All);
            }

            return result;
        }

        [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
        [SuppressMessage("ReSharper", "AssignNullToNotNullAttribute")]
        public string[] GetNotSupportedProperties(Store.AzureADResource resource)
        {
            return GetNotSupportedProperties(resource, SupportedSchemaVersion, null);
        }

        /// <summary>
        /// Gathers the properties for one resource from updates newer than lastSupportedVersion, up
        /// to maxVersion when it is given; with (Groups, 0, 1) this yields ["isAssignableToRole"],
        /// and with (Users, 0, 1) it yields nothing.
        /// </summary>
        public string[] GetNotSupportedProperties(Store.AzureADResource resource,
            int lastSupportedVersion, int? maxVersion)
        {
            List<string> result = null;
            lock (cache)
            {
                EnsureCacheUpToDateUnsafe();
                foreach (AzureADSyncSchemaUpdate update in cache.All)
                {
                    if (update.Version <= lastSupportedVersion)
                        continue;

                    if (maxVersion.HasValue && update.Version > maxVersion.Value)
                        break;

                    foreach (AzureADSyncSchemaTypeUpdate typeUpdate in update.TypeUpdates)
                    {
                        if (typeUpdate.Resource != resource)
                            continue;

                        if (result == null)
                            result = new List<string>();
                        result.AddRange(typeUpdate.Properties);
                        // Only the first type update for the resource in each schema update is
                        // used.
                        break;
                    }
                }
            }

            return result?.ToArray() ?? Array.Empty<string>();
        }

        /// <summary>
        /// Reads the last element as the newest, so the list must be in ascending order; an empty
        /// list gives 0.
        /// </summary>
        private static int GetLastVersion(IList<AzureADSyncSchemaUpdate> updates)
        {
            if (updates.Count == 0)
                return 0;
            return updates[updates.Count - 1].Version;
        }

        private static int GetSupportedSchemaVersion(Version version, IList<AzureADSyncSchemaUpdate> updates)
        {
            // Walks from newest to oldest, so a service version that meets several SupportFrom
            // values maps to the highest schema version; a version below all of them gives 0.
            for (int i = updates.Count - 1; i >= 0; i--)
            {
                if (version >= updates[i].SupportFrom)
                    return updates[i].Version;
            }
            return 0;
        }

        /// <summary>
        /// Ensures the container exists, then creates each missing per-version object; it binds to
        /// the container only once, when the first object needs creating.
        /// </summary>
        private void EnsureDirectoryObjectsCreates()
        {
            AdsiHelper.EnsureObjectExists(containerPath, "adm-AzureSyncSchemaUpdateContainer", null);

            IAdmContainer container = null;
            foreach (var schemaUpdate in Supported)
            {
                var rdn = $"cn={schemaUpdate.Version}";
                var containerObjPath = containerPath.CreateChildPath(rdn);
                if (AdsiHelper.DoesObjectExist(containerObjPath))
                    continue; // never change entries created by other instances

                if (container == null)
                    container = (IAdmContainer)AdmObjectBinder.BindToObject(containerPath, null, false, null);

                try
                {
                    var obj = (IAdmObject)container.Create("adm-AzureSyncSchemaUpdate", rdn);
                    schemaUpdate.SaveTo(obj);
                    obj.SetInfo();
                }
                catch (Exception ex)
                {
                    // The exception is rethrown, so the constructor, and with it Instance, fails.
                    Console.WriteLine(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// The caller must hold the cache lock. Within the two-minute window nothing is read. After
        /// it, only the single newest version is fetched, and the full list is reloaded only if
        /// that differs from the cached last version. A change that keeps the newest version the
        /// same is therefore not picked up. The window restarts whether or not a reload happened.
        /// </summary>
        private void EnsureCacheUpToDateUnsafe()
        {
            var now = DateTime.Now;
            if (cache.NotAfter > now)
                return;

            var lastVersion = 0;
            if (cache.All.Count > 0)
                lastVersion = cache.All[cache.All.Count - 1].Version;
            if (ReadLastVersion() != lastVersion)
            {
                cache.All.Clear();
                cache.All.AddRange(ReadAllUpdates());
            }

            cache.NotAfter = now.Add(UpdatesCache.Expiration);
        }

        private int ReadLastVersion()
        {
            // A descending sort with a size limit of 1 returns only the highest version; the loop
            // body runs at most once, and no results gives 0.
            foreach (var result in DirectorySearcherBuilder
                .Default(containerPath)
                .Criteria(GetCriteria())
                .AddPropertiesToLoad("adm-AzureSyncSchemaVersion")
                .Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
                .Sort(new AdmSortOption("adm-AzureSyncSchemaVersion", AdmSortDirection.Descending))
                .SizeLimit(1)
                .Build())
            {
                return result.GetValue<int>("adm-AzureSyncSchemaVersion");
            }
            return 0;
        }

        /// <summary>
        /// Entries come back sorted ascending by version, so repeated versions sit next to each
        /// other and only the first of each is kept.
        /// </summary>
        private List<AzureADSyncSchemaUpdate> ReadAllUpdates()
        {
            var search = DirectorySearcherBuilder
                .Default(containerPath)
                .Criteria(GetCriteria())
                .AddPropertiesToLoad("adm-AzureSyncSchemaVersion",
                    "adm-AdaxesServiceVersion", "adm-AzureProperties")
                .Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
                .Sort(new AdmSortOption("adm-AzureSyncSchemaVersion", AdmSortDirection.Ascending))
                .Build();

            var result = new List<AzureADSyncSchemaUpdate>();
            foreach (var searchResult in search)
            {
                // Entries that fail to load are dropped silently.
                if (!AzureADSyncSchemaUpdate.TryLoadFrom(searchResult, out var update))
                    continue;
                if (result.Count > 0 && result[result.Count - 1].Version == update.Version)
                    continue; // try to ignore multiple records
                result.Add(update);
            }

            return result;
        }

        private static Criteria.Criteria GetCriteria()
        {
            var criteria = new Criteria.Criteria();
            criteria.AddType("adm-AzureSyncSchemaUpdate");

            return criteria;
        }

        /// <summary>
        /// Must stay in ascending version order, because GetLastVersion and SupportedSchemaVersion
        /// take the last element as the newest.
        /// </summary>
        public static AzureADSyncSchemaUpdate[] Supported = {
            new AzureADSyncSchemaUpdate(1, AdaxesVersions.Adaxes2024, new []{
                new AzureADSyncSchemaTypeUpdate(Store.AzureADResource.Groups, "isAssignableToRole")}),
            new AzureADSyncSchemaUpdate(2, AdaxesVersions.Adaxes20262, new []{
                new AzureADSyncSchemaTypeUpdate(Store.AzureADResource.Users, "msExchResourceCapacity", "signInSessionsValidFromDateTime")
            })
        };

        public static string RootRdn = "CN=Azure Sync Schema Updates";

        private static readonly Lazy<AzureADSyncSchemaUpdates> instance = new Lazy<AzureADSyncSchemaUpdates>();

        /// <summary>
        /// NotAfter starts at DateTime.MinValue, so the first query always reads the directory.
        /// </summary>
        private class UpdatesCache
        {
            public static readonly TimeSpan Expiration = TimeSpan.FromMinutes(2);

            public List<AzureADSyncSchemaUpdate> All { get; } = new List<AzureADSyncSchemaUpdate>();

            public DateTime NotAfter { get; set; } = DateTime.MinValue;
        }
    }
}
