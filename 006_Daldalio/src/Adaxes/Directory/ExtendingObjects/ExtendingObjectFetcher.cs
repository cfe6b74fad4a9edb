/*
 * Finds, creates and repairs extending objects: entries under the backend's extending-objects
 * container whose adm-ExtendingObjectGuid holds a directory object's GUID. Every search runs one
 * level below that container without result caching. When a search returns entries whose DN
 * carries a CNF conflict marker, each of them is merged via ExtendingObjectMerger into one
 * surviving entry for its GUID, and the search is run again so callers see the merged state.
 * BindToExtendingObject looks up an existing entry or, given a parameter provider, creates one
 * named cn=<guid>. It recovers when another client creates the same name at the same moment.
 * Binding checks the entry's objectClass values, deleting entries that lack the expected extending
 * class and appending any missing auxiliary classes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.Directory.ExtendingObjects
{
    /// <summary>
    /// Keeps no instance fields; all work is done through static helpers and the shared Instance.
    /// </summary>
    internal class ExtendingObjectFetcher : IExtendingObjectFetcher
    {
        /// <summary>
        /// Single shared instance; since the class has no per-instance state, every caller can use
        /// it.
        /// </summary>
        public static ExtendingObjectFetcher Instance { get; } = new ExtendingObjectFetcher();
        /// <summary>
        /// Written to objectVersion on every entry created here, and on an entry reused after a
        /// concurrent create.
        /// </summary>
        const int objectVersion = 1;

        /// <summary>
        /// Win32 codes turned into HRESULTs by ComHresult.FromWin32 to filter COMExceptions: a name
        /// that already exists on create, a value that already exists on the objectClass append,
        /// and a missing entry when reading a conflict record.
        /// </summary>
        const int ErrorObjectAlreadyExists = 5010;
        const int ErrorDsAttributeOrValueExists = 8205;
        const int ErrorDsNoSuchObject = 8240;

        public int ObjectVersion
        {
            get { return objectVersion; }
        }

        /// <summary>
        /// Matches a single GUID across all object types ("*") and goes through the
        /// conflict-checking overload, so a merge may run first. Only the first match is read;
        /// disposing the enumerator ends the search, and null is returned when nothing matches.
        /// </summary>
        public AdmSearchResult FetchExtendingObject(
            Guid directoryObjectGuid, ICollection<string> propertiesToLoad)
        {
            var criteria = Criteria.Criteria.Create(
                "adm-ExtendingObjectGuid",
                [directoryObjectGuid], "*");

            using (var matchedEntryIterator = FetchExtendingObjects(criteria, propertiesToLoad).GetEnumerator())
            {
                return matchedEntryIterator.MoveNext() ? matchedEntryIterator.Current : null;
            }
        }

        public IEnumerable<AdmSearchResult> FetchExtendingObjects(
            ICollection<Guid> directoryObjectGuids,
            ICollection<string> propertiesToLoad)
        {
            // An empty GUID collection yields an empty sequence at once, without running a search.
            if (directoryObjectGuids.Count == 0)
            {
                return [];
            }
            var criteria = Criteria.Criteria.Create(
                "adm-ExtendingObjectGuid", directoryObjectGuids, "*");

            return FetchExtendingObjects(criteria, propertiesToLoad);
        }

        /// <summary>
        /// With skipConflictCheck the lazy searcher is returned untouched. Otherwise all results
        /// are buffered and scanned first. Example: three results where one DN contains ":CNF:"
        /// leads to one merge, then a fresh searcher. The return value is then a List when no
        /// conflicts were found, or a new lazy searcher after merging.
        /// </summary>
        public IEnumerable<AdmSearchResult> FetchExtendingObjects(
            Criteria.Criteria criteria, ICollection<string> propertiesToLoad, bool skipConflictCheck = false)
        {
            var searcher = CreateSearcher(criteria, propertiesToLoad);
            if (skipConflictCheck)
            {
                return searcher;
            }
            // Buffering is needed because every result must be checked for conflicts before
            // deciding what to return.
            var searchResults = new List<AdmSearchResult>();
            // Allocated only when the first conflict appears, so the common case allocates nothing
            // extra.
            List<AdmSearchResult> searchResultsWithConflict = null;
            foreach (var searchResult in searcher)
            {
                searchResults.Add(searchResult);
                if (IsObjectWithConflict(searchResult))
                {
                    if (searchResultsWithConflict == null)
                    {
                        searchResultsWithConflict = [];
                    }
                    searchResultsWithConflict.Add(searchResult);
                }
            }
            // IsNullOrEmpty also covers the list never having been created.
            if (!searchResultsWithConflict.IsNullOrEmpty())
            {
                foreach (var searchResult in searchResultsWithConflict)
                {
                    MergeSimilarExtendingObject(searchResult);
                }
                // The buffered list is dropped because merging can rewrite the surviving entry and
                // delete the conflicting ones it holds.
                return CreateSearcher(criteria, propertiesToLoad);
            }
            return searchResults;
        }

        /// <summary>
        /// When no properties are requested, the LDAP attribute list "1.1" is sent, which asks the
        /// server to return entries without attribute values.
        /// </summary>
        private static DirectorySearcher CreateSearcher(
            Criteria.Criteria criteria, ICollection<string> propertiesToLoad)
        {
            return DirectorySearcherBuilder.Default(BackendInfo.Instance.ExtendingObjectsContainerPath)
                .Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
                .DoNotCacheResults()
                .AddPropertiesToLoad(propertiesToLoad.IsNullOrEmpty() ? ["1.1"] : [.. propertiesToLoad])
                .Criteria(criteria)
                .Build();
        }

        /// <summary>
        /// Applies the same base path, one-level scope and no-cache settings, then lets the caller
        /// add criteria and properties before Build. Results from this searcher get no conflict
        /// check or merge.
        /// </summary>
        public DirectorySearcher CreateSearcher(Action<DirectorySearcherBuilder> initializer)
        {
            var searcherBuilder = DirectorySearcherBuilder.Default(BackendInfo.Instance.ExtendingObjectsContainerPath)
                .Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
                .DoNotCacheResults();

            initializer(searcherBuilder);
            return searcherBuilder.Build();
        }

        public IAdmObject BindToExtendingObject(
            Guid objectGuid, string objectType, ICollection<string> propertiesToLoad,
            Func<CreateExtendingObjectParams> createParamsProvider)
        {
            // A null objectType, a type without metadata, or metadata with an empty
            // ExtendingObjectType all fall back to the "adm-ExtendingObject" class. The first two
            // cases also get no auxiliary classes.
            ObjectClassExtensionInfo objectClassExtensionInfo = null;
            if (objectType != null)
            {
                var objectTypeMetadata = ObjectTypeMetadataProvider.Get(objectType);
                if (objectTypeMetadata != null)
                {
                    objectClassExtensionInfo = new ObjectClassExtensionInfo(
                        string.IsNullOrEmpty(objectTypeMetadata.ExtendingObjectType)
                            ? "adm-ExtendingObject"
                            : objectTypeMetadata.ExtendingObjectType,
                        objectTypeMetadata.AuxiliaryObjectTypes);
                }
            }
            objectClassExtensionInfo ??= new ObjectClassExtensionInfo(
                "adm-ExtendingObject", []);

            // The caller's list is merged with objectClass and objectGuid. The private binder
            // reads objectClass from the search result.
            var propertiesToLoadMerged = AdsiHelper.MergeAttributeNames(
                propertiesToLoad != null ? [.. propertiesToLoad] : null,
                new string[] { "objectClass",
                               "objectGuid" });

            // The lookup goes through the conflict-checking fetch, so duplicate entries for this
            // GUID may be merged before binding.
            var extendingObjectSearchResult = FetchExtendingObject(objectGuid, propertiesToLoadMerged);
            if (extendingObjectSearchResult != null)
            {
                // Null here means the existing entry lacked the extending class or its class
                // repair failed. In either case the entry was deleted, so the create path below
                // can reuse its name.
                var extendingObject = BindToExtendingObject(extendingObjectSearchResult, objectClassExtensionInfo);
                if (extendingObject != null)
                {
                    return extendingObject;
                }
            }
            // Without a provider the method only looks up and never creates.
            if (createParamsProvider == null)
            {
                return null;
            }
            var createParams = createParamsProvider();
            // Create only builds the entry in the ADSI property cache. Nothing reaches the
            // directory until SetInfo.
            var extendingContainer = (IADsContainer)AdmObjectBinder.BindToObject(BackendInfo.Instance.ExtendingObjectsContainerPath);
            // Guid.ToString() uses the hyphenated "D" form, so the name looks like
            // cn=xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx.
            var relativeName = "cn" + "=" + objectGuid;

            IAdmObject extendingObject2 = (IAdmObject)extendingContainer.Create(objectClassExtensionInfo.ExtendingClass, relativeName);
            // The GUID is stored as its byte array, the same form the adm-ExtendingObjectGuid
            // searches match against.
            extendingObject2.Put("adm-ExtendingObjectGuid", objectGuid.ToByteArray());
            extendingObject2.Put("adm-DirectoryType", (int)createParams.DirectoryType);
            extendingObject2.Put("objectVersion", objectVersion);
            // With auxiliary classes, objectClass is written as the auxiliary classes followed by
            // the extending class, so the extending class comes last.
            if (objectClassExtensionInfo.AuxilaryObjectClasses.Count > 0)
            {
                var allClasses = new List<string>();
                allClasses.AddRange(objectClassExtensionInfo.AuxilaryObjectClasses);
                allClasses.Add(objectClassExtensionInfo.ExtendingClass);

                extendingObject2.Put("objectClass", allClasses.ToArray());
            }
            // Sync ids are written only when the provider supplies them.
            if (createParams.SynchronizationIds != null)
            {
                extendingObject2.Put("adm-ExtendingObjectSyncIds", createParams.SynchronizationIds);
            }
            try
            {
                extendingObject2.SetInfo();
            }
            catch (COMException ex) when (ex.HResult == ComHresult.FromWin32(ErrorObjectAlreadyExists))
            {
                // The same name was created by someone else between the lookup and SetInfo, so the
                // entry is fetched and bound again. If it still cannot be found or bound, the
                // original exception is rethrown. The version and sync ids put below stay in the
                // property cache; nothing here commits them.
                extendingObjectSearchResult = FetchExtendingObject(objectGuid, propertiesToLoadMerged);
                if (extendingObjectSearchResult == null)
                    throw;

                extendingObject2 = BindToExtendingObject(extendingObjectSearchResult, objectClassExtensionInfo);
                if (extendingObject2 == null)
                    throw;

                extendingObject2.Put("objectVersion", objectVersion);
                if (createParams.SynchronizationIds != null)
                {
                    extendingObject2.Put("adm-ExtendingObjectSyncIds", createParams.SynchronizationIds);
                }
                return extendingObject2;
            }
            return extendingObject2;
        }

        /// <summary>
        /// Returns a bound object only when the entry carries the expected extending class. Missing
        /// auxiliary classes are added in place. Null means the entry was deleted.
        /// </summary>
        private static IAdmObject BindToExtendingObject(
            AdmSearchResult searchResult, ObjectClassExtensionInfo objectClassExtensionInfo)
        {
            var currentObjectClasses = searchResult.GetValues<string>(
                "objectClass");
            bool foundExtendingClass = false;
            // optimization: the extending class is almost always located at the end of the array of object classes
            for (var i = currentObjectClasses.Length - 1; i >= 0; i--)
            {
                string currentClass = currentObjectClasses[i];
                if (StringComparer.OrdinalIgnoreCase.Equals(objectClassExtensionInfo.ExtendingClass, currentClass))
                {
                    foundExtendingClass = true;
                    break;
                }
            }
            // An entry of the wrong class is removed so the caller can create a correct one under
            // the same cn.
            if (!foundExtendingClass)
            {
                AdsiHelper.DeleteEntryIfExist(searchResult.AdsPath);
                return null;
            }

            // Collects each expected auxiliary class absent from the entry, compared
            // case-insensitively; stays null when none are missing.
            List<string> missingObjectClasses = null;
            foreach (string expectedObjectClass in objectClassExtensionInfo.AuxilaryObjectClasses)
            {
                bool found = false;
                foreach (string currentClass in currentObjectClasses)
                {
                    if (StringComparer.OrdinalIgnoreCase.Equals(expectedObjectClass, currentClass))
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    missingObjectClasses ??= [];
                    missingObjectClasses.Add(expectedObjectClass);
                }
            }

            var extendingObject = AdmObjectBinder.BindToObject(searchResult);
            // No missing classes means no write: the bound object is returned as is.
            if (missingObjectClasses == null)
            {
                return extendingObject;
            }
            // Only the missing values are appended, and SetInfoEx commits just the objectClass
            // attribute.
            extendingObject.PutEx(
                ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND,
                "objectClass",
                missingObjectClasses.ToArray());

            try
            {
                extendingObject.SetInfoEx(new string[] { "objectClass" });
            }
            catch (COMException ex) when (ex.ErrorCode == ComHresult.FromWin32(ErrorDsAttributeOrValueExists))
            {
                // If another client thread has also found missing object classes in the extending object
                // and has already updated it, the values already exist. The modification is safe to ignore
                //  in this case, and in any case there is no way we could recover from it.
            }
            catch (COMException)
            {
                // Any other failure to add the classes deletes the entry and returns null, so the
                // caller falls back to creating a fresh one.
                AdsiHelper.DeleteEntryIfExist(searchResult.AdsPath);
                return null;
            }
            return extendingObject;
        }

        /// <summary>
        /// Reads the GUID of one conflict entry, gathers every entry carrying that GUID, merges
        /// them into one and deletes the rest. Failures are logged and never thrown to the caller.
        /// Deletion runs in finally but only once objectsToDelete is set, which happens after the
        /// merged entry is committed.
        /// </summary>
        private static void MergeSimilarExtendingObject(AdmSearchResult searchResult)
        {
            AdmSearchResult[] conflictingSearchResults = null;
            byte[] extendingObjectGuid = null;
            List<AdmSearchResult> objectsToDelete = null;
            try
            {
                try
                {
                    // The conflict entry is read by its own path. If it no longer exists, for
                    // example because another merge already removed it, there is nothing to do.
                    extendingObjectGuid = FetchExtendingObjectId(searchResult.AdsPath);
                }
                catch (COMException cex) when (cex.ErrorCode == ComHresult.FromWin32(ErrorDsNoSuchObject))
                {
                    return;
                }

                // A record that carries no adm-ExtendingObjectGuid cannot be matched to a
                // directory object, so it is deleted instead of merged.
                if (extendingObjectGuid == null)
                {
                    AdsiHelper.DeleteEntryIfExist(searchResult.AdsPath);
                    return;
                }

                // Exact match on the GUID bytes, loading "*" so attribute values of every
                // duplicate can be copied.
                var criteria = new Criteria.Criteria();
                criteria.AddType("*", new SimpleCriteriaItem()
                {
                    Property = "adm-ExtendingObjectGuid",
                    Operator = "eq",
                    Values = { extendingObjectGuid },
                });
                using (var searchIterator = CreateSearcher(criteria, ["*"]).ExecuteSearch())
                {
                    conflictingSearchResults = searchIterator.FetchAll();
                }
                // No entries carry the GUID, so there is nothing to merge.
                if (conflictingSearchResults.Length == 0)
                {
                    return;
                }
                var extendingObjectId = new Guid(extendingObjectGuid);
                var merger = new ExtendingObjectMerger(extendingObjectId, conflictingSearchResults);
                var mergeResult = merger.Merge();
                if (mergeResult == null)
                {
                    return;
                }
                // SetInfo runs only when attributes or classes were actually copied onto the
                // merged entry.
                if (mergeResult.HasModifications)
                {
                    mergeResult.MergedObject.SetInfo();
                }
                // Set only after the commit above succeeds, so a failed merge deletes nothing in
                // finally.
                objectsToDelete = mergeResult.ObjectsToDelete;

                Logger.Log(1009,
                    new object[]
                    {
                        extendingObjectId,
                        mergeResult.MergedObject.ObjectInfo.Path.Path,
                        FormatSearchResultDNs(conflictingSearchResults)
                    },
                    null,
                    sender: null);
            }
            catch (Exception ex)
            {
                // If the failure happened before the GUID was read, the log shows
                // Strings.NotAvailable instead.
                var extendingObjectGuidString = extendingObjectGuid == null
                    ? Strings.NotAvailable
                    : new Guid(extendingObjectGuid).ToString();

                Logger.Log(1010,
                    new object[]
                    {
                        extendingObjectGuidString,
                        ex.Message,
                        FormatSearchResultDNs(conflictingSearchResults)
                    },
                    new LogMessageOptions { Exception = ex },
                    sender: null);
            }
            finally
            {
                // Each deletion is tried on its own, and COM failures are ignored so one failed
                // delete does not stop the others.
                if (objectsToDelete != null)
                {
                    foreach (var objectToDelete in objectsToDelete)
                    {
                        try
                        {
                            AdsiHelper.DeleteEntryIfExist(objectToDelete.AdsPath);
                        }
                        catch (COMException) { /* nop */ }
                    }
                }
            }
        }

        /// <summary>
        /// Base-scope search of exactly this path. Returns null when there is no result or the
        /// attribute is absent. Errors from the search reach the caller, which ignores only
        /// no-such-object.
        /// </summary>
        static byte[] FetchExtendingObjectId(AdsPath path)
        {
            var searcher = new DirectorySearcherBuilder()
                .BaseObjectPath(path)
                .Scope(ADS_SCOPEENUM.ADS_SCOPE_BASE)
                .AddPropertiesToLoad(new string[] { "adm-ExtendingObjectGuid" })
                .Build();
            using (var searchIterator = searcher.ExecuteSearch())
            {
                var results = searchIterator.FetchAll();
                if (results.Length == 0)
                {
                    return null;
                }
                var extendingObjectSearchResult = results[0];
                if (!extendingObjectSearchResult.Properties.Contains("adm-ExtendingObjectGuid"))
                {
                    return null;
                }
                return (byte[])extendingObjectSearchResult.Properties["adm-ExtendingObjectGuid"].Value;
            }
        }

        /// <summary>
        /// Only DN-form paths are checked. The cheap "CNF:" test runs first, then the two exact
        /// forms. Example: "CN=x\0ACNF:..." or "CN=x:CNF:..." match, but "CN=CNF:x" does not,
        /// because its "CNF:" is preceded by neither "\0A" nor ":".
        /// </summary>
        static bool IsObjectWithConflict(AdmSearchResult searchResult)
        {
            if (searchResult.AdsPath.PathType != AdsPathType.DN)
                return false;

            string dn = searchResult.AdsPath.DN;
            if (dn.IndexOf("CNF:", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                if (dn.IndexOf("\\0ACNF:", StringComparison.OrdinalIgnoreCase) >= 0 ||
                    dn.IndexOf(":CNF:", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Joins paths with ", ". Example: paths A and B give "A, B". A null or empty list gives
        /// Strings.NotAvailable.
        /// </summary>
        static string FormatSearchResultDNs(IList<AdmSearchResult> searchResults)
        {
            if (searchResults == null || searchResults.Count == 0)
            {
                return Strings.NotAvailable;
            }
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < searchResults.Count; i++)
            {
                sb.Append(searchResults[i].AdsPath.Path);
                if (i < searchResults.Count - 1)
                {
                    sb.Append(", ");
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Orders ascending by uSNChanged. A null result or a missing value counts as 0, so such
        /// entries sort first.
        /// </summary>
        private class ExtendingObjectUsnChangedComparer : Comparer<AdmSearchResult>
        {
            public override int Compare(AdmSearchResult x, AdmSearchResult y)
            {
                long usnChangedX = GetUsnChanged(x);
                long usnChangedY = GetUsnChanged(y);
                return usnChangedX.CompareTo(usnChangedY);
            }

            private static long GetUsnChanged(AdmSearchResult searchResult)
            {
                if (searchResult == null)
                {
                    return 0L;
                }
                if (!searchResult.Properties.Contains("uSNChanged"))
                {
                    return 0L;
                }
                // Assumes the value is boxed as a long.
                return (long)searchResult.Properties["uSNChanged"].Value;
            }
        }

        /// <summary>
        /// Chooses the surviving entry and collects the others. All entries except the chosen one
        /// end up in additionalResults and are deleted after the merge.
        /// </summary>
        class ExtendingObjectMerger
        {
            Guid extendingObjectId;
            readonly AdmSearchResult mainSearchResult;
            readonly List<AdmSearchResult> additionalResults;
            readonly Adaxes.Directory.Schema.IDirectorySchema backendSchema;
            public ExtendingObjectMerger(Guid extendingObjectId, AdmSearchResult[] allSearchResults)
            {
                this.extendingObjectId = extendingObjectId;
                // Sorts the caller's array in place, so the DN list logged later follows this
                // order. Walking from the end visits the highest USN first. Example: USNs 10
                // (normal), 20 (normal), 30 (CNF) give 30→additional, 20→main, 10→additional.
                Array.Sort(allSearchResults, new ExtendingObjectUsnChangedComparer());
                additionalResults = new List<AdmSearchResult>(allSearchResults.Length);

                for (int i = allSearchResults.Length - 1; i >= 0; i--)
                {
                    var searchResult = allSearchResults[i];
                    if (!IsObjectWithConflict(searchResult) && mainSearchResult == null)
                    {
                        mainSearchResult = searchResult;
                    }
                    else
                    {
                        additionalResults.Add(searchResult);
                    }
                }
                // The backend server's schema is used to classify object classes and attributes
                // during Merge.
                backendSchema = ServerInfoFactory.GetServerInfo(BackendInfo.Instance.Server).DirectorySchema;
            }

            /// <summary>
            /// Returns null only when there are no entries at all. Otherwise returns the merged
            /// object, whether anything changed, and the entries to delete.
            /// </summary>
            internal ExtendingObjectMergeResult Merge()
            {
                IAdmObject mergedObject;
                bool hasModifications = false;
                HashSet<string> mergedAttributes = new(StringComparer.OrdinalIgnoreCase);
                HashSet<string> objectClasses = null;

                // The main entry's mergeable attributes are marked as taken first, so its own
                // values are never overwritten by duplicates.
                if (mainSearchResult != null)
                {
                    mergedObject = AdmObjectBinder.BindToObject(mainSearchResult);
                    foreach (AdmSearchResultProperty attribute in mainSearchResult.Properties)
                    {
                        if (DoesAttributeHaveToBeMerged(attribute.Name))
                        {
                            mergedAttributes.Add(attribute.Name);
                        }
                    }
                }
                else
                {
                    if (additionalResults.Count == 0)
                    {
                        return null;
                    }
                    // Without a non-conflict entry, a new one named cn=<guid> is created. It uses
                    // the class of the first additional result, which has the highest USN. It is
                    // committed at once so it exists before values are copied onto it.
                    var rdn = new Rdn("cn", extendingObjectId.ToString("D", CultureInfo.InvariantCulture)).ToString();

                    var extendingObjectClass = additionalResults[0].ObjectType;
                    mergedObject = (IAdmObject)((IADsContainer)AdmObjectBinder.BindToObject(
                                        BackendInfo.Instance.ExtendingObjectsContainerPath))
                                    .Create(extendingObjectClass, rdn);
                    mergedObject.Put("adm-ExtendingObjectGuid", extendingObjectId.ToByteArray());
                    mergedObject.SetInfo();
                }
                // The two log attributes are marked as taken so they are never copied from
                // duplicates.
                mergedAttributes.Add("adm-ActionLog");
                mergedAttributes.Add("adm-ModificationLog");

                // Duplicates come newest first, so for each attribute the newest entry that has it
                // wins. Later entries skip attributes already in mergedAttributes.
                foreach (var objToMerge in additionalResults)
                {
                    // Auxiliary classes are gathered from every duplicate. Classes the schema does
                    // not know are skipped.
                    string[] objectClassesAttr = objToMerge.GetValues<string>("objectClass");
                    if (objectClassesAttr != null)
                    {
                        foreach (var objectClassName in objectClassesAttr)
                        {
                            var objectClass = backendSchema.TryGetObjectClass(objectClassName);
                            if (objectClass?.Kind == Adaxes.Directory.ObjectClassKind.Auxiliary)
                            {
                                objectClasses ??= new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                                objectClasses.Add(objectClassName);
                            }
                        }
                    }
                    foreach (AdmSearchResultProperty property in objToMerge.Properties)
                    {
                        if (!mergedAttributes.Contains(property.Name) && DoesAttributeHaveToBeMerged(property.Name))
                        {
                            // Values are converted to the property-cache form for their ADS type
                            // before Put.
                            AdsType adsType = AdsType.GetAdsType(property.AdsType);
                            var preparedValues = new object[property.Values.Count];
                            for (int i = 0; i < property.Values.Count; i++)
                            {
                                object value = property.Values[i];
                                preparedValues[i] = adsType.PrepareForPropertyCache(value);
                            }
                            mergedObject.Put(property.Name, preparedValues);
                            mergedAttributes.Add(property.Name);
                            hasModifications = true;
                        }
                    }
                }
                // Collected auxiliary classes are appended to objectClass, and the merge is
                // flagged as modified so the caller's SetInfo commits them.
                if (objectClasses != null)
                {
                    mergedObject.PutEx(
                        ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND,
                        "objectClass",
                        AdsiConvert.ToObject<string>([.. objectClasses]));
                    hasModifications = true;
                }

                return new ExtendingObjectMergeResult(mergedObject, hasModifications, additionalResults);
            }

            /// <summary>
            /// An attribute is merged only if the schema knows it, its OID starts with the given
            /// prefix, and it is writable. An unknown name, a foreign OID or a read-only attribute
            /// is left alone.
            /// </summary>
            private bool DoesAttributeHaveToBeMerged(string attributeName)
            {
                var attributeType = backendSchema.TryGetAttributeType(attributeName);
                if (attributeType == null)
                {
                    return false;
                }
                if (!attributeType.Oid.StartsWith("1.3.6.1.4.1.15741.2", StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
                if (!attributeType.CanWrite)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Immutable holder passed from Merge back to MergeSimilarExtendingObject.
        /// </summary>
        class ExtendingObjectMergeResult
        {
            readonly IAdmObject mergedObject;
            readonly bool hasModifications;
            readonly List<AdmSearchResult> objectsToDelete;
            public ExtendingObjectMergeResult(
                IAdmObject mergedObject, bool hasModifications, List<AdmSearchResult> objectsToDelete)
            {
                this.mergedObject = mergedObject;
                this.hasModifications = hasModifications;
                this.objectsToDelete = objectsToDelete;
            }

            public IAdmObject MergedObject => mergedObject;
            public List<AdmSearchResult> ObjectsToDelete => objectsToDelete;
            public bool HasModifications => hasModifications;
        }
    }
}
