using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Adsi;

/// <summary>
/// Finds, binds to and creates extending objects, which live one level below the backend
/// extending-objects container and are matched to a directory object through
/// adm-ExtendingObjectGuid. Before results are returned, copies that replication has split into
/// conflict-named parts are merged back into one object.
/// </summary>
internal class ExtendingObjectFetcher : IExtendingObjectFetcher
{
    private const int ErrorObjectAlreadyExists = 5010;
    private const int ErrorDsAttributeOrValueExists = 8205;
    private const int ErrorDsNoSuchObject = 8240;

    /// <summary>
    /// Gets <see cref="ExtendingObjectFetcher"/> singleton instance.
    /// </summary>
    public static ExtendingObjectFetcher Instance { get; } = new ExtendingObjectFetcher();

    /// <summary>
    /// Returns the first match or null. The default conflict check still runs, so the whole result
    /// set is read and any conflict parts are merged even though only one result is used.
    /// </summary>
    public AdmSearchResult? FetchExtendingObject(Guid directoryObjectGuid,
        ICollection<string>? propertiesToLoad)
    {
        var criteria = Criteria.Create("adm-ExtendingObjectGuid",
            [directoryObjectGuid],
            "*");

        using var iterator = FetchExtendingObjects(criteria, propertiesToLoad).GetEnumerator();
        return iterator.MoveNext() ? iterator.Current : null;
    }

    public IEnumerable<AdmSearchResult> FetchExtendingObjects(
        ICollection<Guid> directoryObjectGuids,
        ICollection<string>? propertiesToLoad)
    {
        // An empty GUID list returns an empty sequence without querying the directory.
        if (directoryObjectGuids.Count == 0)
        {
            return [];
        }

        var criteria = Criteria.Create("adm-ExtendingObjectGuid",
            directoryObjectGuids,
            "*");

        return FetchExtendingObjects(criteria, propertiesToLoad);
    }

    /// <summary>
    /// When skipConflictCheck is true, the searcher is returned unread and the caller's enumeration
    /// runs the query. Otherwise every result is read here. If any result is a conflict part, the
    /// first-pass results are discarded, each conflict is merged, and the search runs again so the
    /// caller sees the state after merging.
    /// </summary>
    public IEnumerable<AdmSearchResult> FetchExtendingObjects(
        Criteria criteria, 
        ICollection<string>? propertiesToLoad, 
        bool skipConflictCheck = false)
    {
        var searcher = CreateSearcher(criteria, propertiesToLoad);
        if (skipConflictCheck)
        {
            return searcher;
        }

        var searchResults = new List<AdmSearchResult>();
        List<AdmSearchResult>? searchResultsWithConflict = null;

        foreach (var searchResult in searcher)
        {
            searchResults.Add(searchResult);

            if (IsObjectWithConflict(searchResult))
            {
                searchResultsWithConflict ??= [];
                searchResultsWithConflict.Add(searchResult);
            }
        }

        if (!searchResultsWithConflict.IsNullOrEmpty())
        {
            foreach (var searchResult in searchResultsWithConflict!)
            {
                MergeSimilarExtendingObject(searchResult);
            }

            // The second searcher is returned unread, so conflict parts it yields are not merged
            // again in this call.
            searcher = CreateSearcher(criteria, propertiesToLoad);
            return searcher;
        }

        return searchResults;
    }

    /// <summary>
    /// Binds to the extending object with the given <paramref name="objectGuid" />
    /// with appropriate properties defined by <paramref name="objectType" />
    /// </summary>
    /// <param name="objectGuid">The object guid of the corresponding user, contact, group, or
    /// other directory object.</param>
    /// <param name="objectType">Must be a type from adm object schema 
    /// (<see cref="ObjectTypes.Contact"/>, <see cref="ObjectTypes.Group"/>, or
    /// <see cref="ObjectTypes.User"/>). Used for getting extending object type
    /// and auxilary object classes.</param>
    /// <param name="directoryType">Directory type. Used for creating new extending object</param>
    /// <param name="propertiesToLoad">Extending object properties to fetch.</param>
    /// <param name="createIfNotExist">If true extending object will be created
    /// immediately if it does not already exist.</param>
    /// <returns>
    /// Extending object or null if it does not exist and should not be created.
    /// </returns>
    public IAdmObject? BindToExtendingObject(
        Guid objectGuid,
        string? objectType,
        DirectoryType directoryType,
        ICollection<string>? propertiesToLoad,
        bool createIfNotExist)
    {
        IAdmObject? extendingObject;
        ObjectClassExtensionInfo? objectClassExtensionInfo = null;

        // A null or unknown object type, or metadata with no extending type, falls back to plain
        // adm-ExtendingObject with no auxiliary classes.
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

        // objectClass is always requested because the private overload validates it before
        // binding.
        var propertiesToFetch = AdsiHelper.MergeAttributeNames(
            propertiesToLoad?.ToArray(),
            "objectClass", "objectGuid");

        var searchResult = FetchExtendingObject(objectGuid, propertiesToFetch);

        // A result that binds to null has already been deleted by the private overload, for a
        // missing main class or a failed auxiliary-class update. The method then goes on as if no
        // object existed.
        if (searchResult != null)
        {
            extendingObject = BindToExtendingObject(
                searchResult,
                objectClassExtensionInfo);

            if (extendingObject != null)
            {
                return extendingObject;
            }
        }

        if (!createIfNotExist)
        {
            return null;
        }

        // Create standalone extending object and fix it's properties
        var container = (IADsContainer)AdmObjectBinder.BindToObject(
            BackendInfo.Instance.ExtendingObjectsContainerPath);
        // The RDN uses the GUID's default "D" format, e.g.
        // cn=00000000-0000-0000-0000-000000000000. This matches the name the merger uses when it
        // recreates an object.
        var newObjectPath = "cn=" + objectGuid;
        extendingObject = (IAdmObject)container.Create(
            objectClassExtensionInfo.ExtendingClass, newObjectPath);
        extendingObject.Put("adm-ExtendingObjectGuid",
            objectGuid.ToByteArray());
        extendingObject.Put("adm-DirectoryType",
            (int)directoryType);

        // With auxiliary classes, objectClass is written as the auxiliary classes followed by the
        // main class. Without them, only the class passed to Create is used.
        if (objectClassExtensionInfo.AuxilaryObjectClasses.Count > 0)
        {
            var objectClasses = new List<string>();
            objectClasses.AddRange(objectClassExtensionInfo.AuxilaryObjectClasses);
            objectClasses.Add(objectClassExtensionInfo.ExtendingClass);

            extendingObject.Put("objectClass",
                objectClasses.ToArray());
        }

        try
        {
            extendingObject.SetInfo();
        }
        catch (System.Runtime.InteropServices.COMException ex)
        {
            // ErrorObjectAlreadyExists means another process created the object between the fetch
            // and SetInfo, so its object is used instead. If it still cannot be fetched or bound,
            // the original COM error is rethrown.
            if (ex.HResult == ComHresult.FromWin32(ErrorObjectAlreadyExists))
            {
                searchResult = FetchExtendingObject(objectGuid, propertiesToFetch);

                if (searchResult == null)
                {
                    throw;
                }
                
                extendingObject = BindToExtendingObject(
                    searchResult,
                    objectClassExtensionInfo);

                if (extendingObject == null)
                {
                    throw;
                }

                return extendingObject;
            }

            throw;
        }

        return extendingObject;
    }

    /// <summary>
    /// A one-level search under the extending-objects container with result caching turned off.
    /// With no properties, "1.1" asks LDAP to return no attributes, so each result carries only its
    /// path.
    /// </summary>
    private static DirectorySearcher CreateSearcher(Criteria criteria, ICollection<string>? propertiesToLoad)
    {
        return DirectorySearcherBuilder.Default(BackendInfo.Instance.ExtendingObjectsContainerPath)
               .Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
               .DoNotCacheResults()
               .AddPropertiesToLoad(propertiesToLoad.IsNullOrEmpty()
                   ? ["1.1"]
                   : propertiesToLoad!.ToArray())
               .Criteria(criteria)
               .Build();
    }

    /// <summary>
    /// Extending object can be separated into several parts due to conflict in a Frs replicated folder.
    /// The method binds to all parts separately and tries to merge them into one object,
    /// deleting the other ones. Then you have to retry the request.
    /// </summary>
    /// <param name="searchResult">First extending object part.</param>
    private static void MergeSimilarExtendingObject(AdmSearchResult searchResult)
    {
        // Never throws. Failures are logged as errors. Parts are collected for deletion only after
        // the merged object has been written, so a failed write leaves every part in place.
        // Deletion in finally ignores COM errors.
        AdmSearchResult[]? searchResults = null;
        byte[]? extendingObjectId = null;
        List<AdmSearchResult>? objectsToDelete = null;

        try
        {
            try
            {
                // The GUID is re-read from the object itself because the part may have changed or
                // gone since the first search.
                extendingObjectId = FetchExtendingObjectId(searchResult.AdsPath);
            }
            catch (COMException ex)
            {
                if (ex.ErrorCode == ComHresult.FromWin32(ErrorDsNoSuchObject))
                {
                    // Extending object was probably deleted by another process.
                    return;
                }

                throw;
            }

            // A part without adm-ExtendingObjectGuid cannot be matched to any directory object, so
            // it is removed.
            if (extendingObjectId == null)
            {
                AdsiHelper.DeleteEntryIfExist(searchResult.AdsPath);
                return;
            }

            // All attributes of every part carrying the same raw GUID bytes are loaded,
            // conflict-named copies included.
            var criteria = new Criteria();

            criteria.AddType("*", new SimpleCriteriaItem
            {
                Property = "adm-ExtendingObjectGuid",
                Operator = "eq",
                Values = { extendingObjectId }
            });

            using (var iterator = CreateSearcher(criteria, ["*"]).ExecuteSearch())
            {
                searchResults = iterator.FetchAll();
            }

            // Every part may already have been deleted by another process.
            if (searchResults.Length == 0)
            {
                return;
            }

            var extendingObjectGuid = new Guid(extendingObjectId);

            var merger = new ExtendingObjectMerger(extendingObjectGuid, searchResults);
            var mergeResult = merger.Merge();

            if (mergeResult == null)
            {
                return;
            }

            if (mergeResult.HasModifications)
            {
                mergeResult.MergedObject.SetInfo();
            }

            // Set only after any SetInfo above succeeded.
            objectsToDelete = [.. mergeResult.ObjectsToDelete];

            var message = string.Format(
                System.Globalization.CultureInfo.CurrentCulture,
                AdsiStrings.InfoExtendingObjectsMergedTemplate, 
                extendingObjectGuid,
                mergeResult.MergedObject.ObjectInfo.Path.Path, 
                FormatSearchResultDNs(searchResults));

            Logger.Log(MessageType.Info, message);
        }
        catch (Exception ex)
        {
            var extendingObjectIdDescription = extendingObjectId == null
                ? Strings.NotAvailable
                : new Guid(extendingObjectId).ToString();

            var message = string.Format(
                System.Globalization.CultureInfo.CurrentCulture,
                AdsiStrings.ErrorExtendingObjextsMergeTemplate, 
                extendingObjectIdDescription,
                ex.Message, 
                FormatSearchResultDNs(searchResults));

            Logger.Log(MessageType.Error, message);
        }
        finally
        {
            if (objectsToDelete != null)
            {
                foreach (var result in objectsToDelete)
                {
                    try
                    {
                        AdsiHelper.DeleteEntryIfExist(result.AdsPath);
                    }
                    catch (COMException)
                    {
                        // We may not have rights to delete broken objects
                    }
                }
            }
        }
    }

    /// <summary>
    /// Base-scope read of one object. Returns null when the object is not returned or has no GUID
    /// value. A deleted object surfaces as a COMException that the caller handles.
    /// </summary>
    private static byte[]? FetchExtendingObjectId(AdsPath path)
    {
        using (var iterator = new DirectorySearcherBuilder()
                              .BaseObjectPath(path)
                              .Scope(ADS_SCOPEENUM.ADS_SCOPE_BASE)
                              .AddPropertiesToLoad("adm-ExtendingObjectGuid")
                              .Build()
                              .ExecuteSearch())
        {
            var searchResults = iterator.FetchAll();

            if (searchResults.Length == 0)
            {
                return null;
            }

            var searchResult = searchResults[0];

            if (!searchResult.Properties.Contains("adm-ExtendingObjectGuid"))
            {
                return null;
            }

            return (byte[])searchResult.Properties["adm-ExtendingObjectGuid"].Value!;
        }
    }

    /// <summary>
    /// Binds to the previously fetched extending object.
    /// </summary>
    /// <param name="searchResult">Previously fetched <see cref="AdmSearchResult"/>.</param>
    /// <param name="objectClassExtensionInfo">Used for creating standalone extended object and
    /// adding additional object classes not included in the corresponding user, contact or group.</param>
    /// <returns>Extending object of the defined type or null if 
    /// the <see cref="AdmSearchResult"/> does not match the extending object type.</returns>
    private static IAdmObject? BindToExtendingObject(
        AdmSearchResult searchResult,
        ObjectClassExtensionInfo objectClassExtensionInfo)
    {
        // Has a side effect: the entry is deleted when the main extending class is missing, or
        // when appending the missing auxiliary classes fails with any error other than
        // ErrorDsAttributeOrValueExists. The caller reads null as "no object".
        var objectClasses = searchResult.GetValues<string>("objectClass");

        var isExtendingClassPresent = false;
        for (var i = objectClasses.Length - 1; i >= 0; i--)
        {
            var objClass = objectClasses[i];
            if (StringComparer.OrdinalIgnoreCase.Equals(objectClassExtensionInfo.ExtendingClass, objClass))
            {
                isExtendingClassPresent = true;
                break;
            }
        }

        if (!isExtendingClassPresent)
        {
            // Main extending class is missing. Probably extending object was incorrectly created
            // through ADSI. Still, have to support legacy code.
            // Such incorrect extending object(s) may have been replicated to other domain controllers
            // Should probably remove those objects and create one proper extending object.

            AdsiHelper.DeleteEntryIfExist(searchResult.AdsPath);
            return null;
        }

        List<string>? missingExistingObjectClasses = null;

        foreach (var auxilaryObjectClass in objectClassExtensionInfo.AuxilaryObjectClasses)
        {
            var auxilaryObjectClassPresented = false;
            foreach (var objClass in objectClasses)
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(auxilaryObjectClass, objClass!))
                {
                    auxilaryObjectClassPresented = true;
                    break;
                }
            }

            if (!auxilaryObjectClassPresented)
            {
                missingExistingObjectClasses ??= [];
                missingExistingObjectClasses.Add(auxilaryObjectClass);
            }
        }

        var adObject = AdmObjectBinder.BindToObject(searchResult);
        if (missingExistingObjectClasses == null)
        {
            return adObject;
        }

        adObject.PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND,
            "objectClass",
            missingExistingObjectClasses.ToArray());

        try
        {
            adObject.SetInfoEx(new string[] { "objectClass" });
        }
        catch (COMException ex)
        {
            // ErrorDsAttributeOrValueExists means the classes are already present, e.g. added
            // concurrently, so the object is returned unchanged.
            if (ex.ErrorCode != ComHresult.FromWin32(
                    ErrorDsAttributeOrValueExists))
            {
                AdsiHelper.DeleteEntryIfExist(searchResult.AdsPath);
                return null;
            }
        }

        return adObject;
    }

    /// <summary>
    /// Only Object-type paths have a DN to inspect. "CNF:" alone is not enough: the DN must hold
    /// the escaped-newline form "\0ACNF:" or ":CNF:". For example, "CN=CNF:x,OU=A" returns false.
    /// </summary>
    private static bool IsObjectWithConflict(AdmSearchResult searchResult)
    {
        if (searchResult.AdsPath.PathType != AdsPathType.Object)
        {
            return false;
        }

        var dn = searchResult.AdsPath.DN;

        var indexOfConflictDelimeter = dn.IndexOf("CNF:", StringComparison.OrdinalIgnoreCase);
        if (indexOfConflictDelimeter >= 0)
        {
            // Either 
            //     OU=A\0ACNF:a2d2d895-7d44-4e1c-a968-8d96e5d81e54,OU=TestOu
            // or
            //     OU=A\0ACNF:a2d2d895-7d44-4e1c-a968-8d96e5d81e54,OU=TestOu\0ACNF:a2d2d895-7d44-4e1c-a968-8d96e5d81e54
            // in case of rename conflict

            if (dn.IndexOf("\\0ACNF:", StringComparison.OrdinalIgnoreCase) >= 0
                || dn.IndexOf(":CNF:", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Joins full ADS paths with ", ", e.g. two results give "path1, path2". Null or empty input
    /// gives Strings.NotAvailable.
    /// </summary>
    private static string FormatSearchResultDNs(IList<AdmSearchResult>? searchResults)
    {
        if (searchResults == null || searchResults.Count == 0)
        {
            return Strings.NotAvailable;
        }

        var builder = new System.Text.StringBuilder();

        for (var i = 0; i < searchResults.Count; i++)
        {
            builder.Append(searchResults[i].AdsPath.Path);
            if (i < searchResults.Count - 1)
            {
                builder.Append(", ");
            }
        }

        return builder.ToString();
    }

    /// <summary>
    /// Picks one part as the main object and copies mergeable attributes from the other parts onto
    /// it. All parts except the main one are returned for deletion.
    /// </summary>
    private class ExtendingObjectMerger
    {
        private Guid extendingObjectId;
        private readonly AdmSearchResult? mainSearchResult;
        private readonly List<AdmSearchResult> additionalResults;
        private readonly IDirectorySchema backendSchema;

        public ExtendingObjectMerger(Guid extendingObjectId, AdmSearchResult[] allSearchResults)
        {
            this.extendingObjectId = extendingObjectId;

            // Sorts the caller's array in place, ascending by uSNChanged. The caller later logs
            // the array in this order.
            Array.Sort(allSearchResults, new ExtendingObjectUsnChangedComparer());

            additionalResults = new List<AdmSearchResult>(allSearchResults.Length);

            // Results are sorted by USN, so iterating from the last one takes the most recently
            // changed object without conflict as the main one.
            for (var i = allSearchResults.Length - 1; i >= 0; i--)
            {
                var searchResult = allSearchResults[i];
                if (!IsObjectWithConflict(searchResult) &&
                    mainSearchResult == null)
                {
                    mainSearchResult = searchResult;
                }
                else
                {
                    additionalResults.Add(searchResult);
                }
            }

            backendSchema = ServerInfoFactory.GetServerInfo(BackendInfo.Instance.Server).DirectorySchema;
        }

        /// <summary>
        /// Returns null only when there are no parts at all. Without a main part, a new
        /// cn=&lt;guid&gt; object is created with the class of the most recent part and written at
        /// once, so later Put calls modify an existing entry.
        /// </summary>
        public ExtendingObjectMergeResult? Merge()
        {
            IAdmObject extendingObject;
            var hasModifications = false;
            var processedProperties = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            if (mainSearchResult != null)
            {
                extendingObject = AdmObjectBinder.BindToObject(mainSearchResult);

                // Do not copy "protected" attributes
                foreach (var property in mainSearchResult.Properties)
                {
                    if (DoesAttributeHaveToBeMerged(property.Name))
                    {
                        processedProperties.Add(property.Name);
                    }
                }
            }
            else
            {
                // When extending object is being deleted by some process and another process 
                // tries to query it, we can get into much trouble. The deleted extending object 
                // is simply absent from the search results and it looks like it was not 
                // deleted at all, because it exists somewhere on one of the domain controllers.
                // All conflict objects will be cleanedup during the request retry.
                // So for now we just try to recreate extending object.

                if (additionalResults.Count == 0)
                {
                    return null;
                }

                var newObjectPath = new Rdn("cn", extendingObjectId.ToString("D", System.Globalization.CultureInfo.InvariantCulture)).ToString();
                var objectClass = additionalResults[0].ObjectType;
                var container = (IADsContainer)AdmObjectBinder.BindToObject(
                    BackendInfo.Instance.ExtendingObjectsContainerPath);
                extendingObject = (IAdmObject)container.Create(objectClass, newObjectPath);
                extendingObject.Put("adm-ExtendingObjectGuid",
                    extendingObjectId.ToByteArray());
                extendingObject.SetInfo();
            }

            // We do not merge such "mod/act" logs, as they could be corrupted for multiple
            // domain controllers
            processedProperties.Add("adm-ActionLog");
            processedProperties.Add("adm-ModificationLog");

            HashSet<string>? extendingObjectClasses = null;
            // Copy properties
            foreach (var searchResult in additionalResults)
            {
                // Only auxiliary classes are collected from other parts. Their structural class is
                // not copied.
                var objectClasses = searchResult.GetValues<string>("objectClass");
                if (objectClasses != null)
                {
                    foreach (var objectClass in objectClasses)
                    {
                        var schemaClass = backendSchema.TryGetObjectClass(objectClass);
                        if (schemaClass?.Kind == ObjectClassKind.Auxiliary)
                        {
                            extendingObjectClasses ??= new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                            extendingObjectClasses.Add(objectClass);
                        }
                    }
                }

                foreach (var property in searchResult.Properties)
                {
                    if (processedProperties.Contains(property.Name) ||
                        !DoesAttributeHaveToBeMerged(property.Name))
                    {
                        continue;
                    }

                    // Not all attributes could be copied.
                    // 'actionLog'and 'attrModLog' could have been corrupted.

                    var adsType = AdsType.GetAdsType(property.AdsType);
                    // Put replaces the attribute with this one part's values. Values from
                    // different parts are never combined.
                    var values = new object?[property.Values.Count];
                    for (var i = 0; i < property.Values.Count; i++)
                    {
                        var val = property.Values[i];
                        values[i] = adsType.PrepareForPropertyCache(val);
                    }
                    extendingObject.Put(property.Name, values);

                    processedProperties.Add(property.Name);

                    hasModifications = true;
                }
            }

            if (extendingObjectClasses != null)
            {
                extendingObject.PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND,
                    "objectClass",
                    AdsiConvert.ToObject<string>(extendingObjectClasses.ToArray()));
                hasModifications = true;
            }


            // Every part other than the main one is handed back for deletion.
            return new ExtendingObjectMergeResult(extendingObject, hasModifications, additionalResults);
        }

        /// <summary>
        /// Checks if the attribute can be used for merging.
        /// </summary>
        /// <param name="attributeName">Name of the attribute, that is used for checking.</param>
        /// <returns><see langword="true"/> if the attribute can be used for merging;
        /// otherwise, <see langword="false"/>.</returns>
        private bool DoesAttributeHaveToBeMerged(string attributeName)
        {
            // An attribute is merged only when the schema knows it, its OID starts with the
            // product prefix, and it is writable.
            var attributeType = backendSchema.TryGetAttributeType(attributeName);

            if (attributeType == null)
            {
                return false;
            }

            // It's Microsoft attribute, not our one.
            if (!attributeType.Oid.StartsWith("1.3.6.1.4.1.15741.2", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // Attribute can be read-only backlink to msExchADUser
            if (!attributeType.CanWrite)
            {
                return false;
            }

            return true;
        }
    }

    private class ExtendingObjectUsnChangedComparer : Comparer<AdmSearchResult>
    {
        public override int Compare(AdmSearchResult? x, AdmSearchResult? y)
        {
            var usnChangedVal1 = GetUsnChanged(x);
            var usnChangedVal2 = GetUsnChanged(y);

            return usnChangedVal1.CompareTo(usnChangedVal2);
        }

        /// <summary>
        /// A missing result or missing uSNChanged counts as 0, so it sorts as the oldest part.
        /// </summary>
        private static long GetUsnChanged(AdmSearchResult? searchResult)
        {
            if (searchResult == null)
            {
                return 0;
            }

            if (!searchResult.Properties.Contains("uSNChanged"))
            {
                return 0;
            }

            return (long)searchResult.Properties["uSNChanged"].Value!;
        }
    }

    private class ExtendingObjectMergeResult
    {
        private readonly IAdmObject mergedObject;
        private readonly bool hasModifications;
        private readonly List<AdmSearchResult> objectsToDelete;

        public ExtendingObjectMergeResult(IAdmObject mergedObject,
            bool hasModifications,
            List<AdmSearchResult> objectsToDelete)
        {
            this.mergedObject = mergedObject;
            this.hasModifications = hasModifications;
            this.objectsToDelete = objectsToDelete;
        }

        public IAdmObject MergedObject
        {
            get { return mergedObject; }
        }

        public List<AdmSearchResult> ObjectsToDelete
        {
            get { return objectsToDelete; }
        }

        public bool HasModifications
        {
            get { return hasModifications; }
        }
    }
}
