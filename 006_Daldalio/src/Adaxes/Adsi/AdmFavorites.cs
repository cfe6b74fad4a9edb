/*
 * Stores a tree of favorite objects as serialized XML bytes in one attribute of a parent object,
 * and refreshes the favorites against the directory. RootContainer reads and writes that attribute
 * on the pipelined form of the parent, and writes stay pending until SetInfo commits just that
 * attribute. FetchProperties collects every favorite with an Id into a GUID-keyed map and searches
 * for those GUIDs, first in the virtual root and then in the configuration container. It attaches
 * each found search result and renames favorites whose directory name has changed.
 */
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi.Utils;
using System.Security;
using System;
using Daldalio.Adaxes.Adsi.Search;
using Interop = Daldalio.Adaxes.Interop.Adsi;
using System.Collections.Generic;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Backend;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// Container for Favorite Viewer objects
    /// </summary>
    public class AdmFavorites : AdmMarshalByRefObject, Interop.Adsi.PersistentObjects.IAdmFavorites
    {
        /// <summary>
        /// RootContainer and SetInfo reach this object through its pipelined form, obtained on each
        /// call.
        /// </summary>
        private readonly IAdmObject parentObject;
        /// <summary>
        /// Name of the attribute of parentObject that holds the serialized favorites tree.
        /// </summary>
        private readonly string property;

        /// <summary>
        /// Initializes a new instance of the AdmFavorites class for object
        /// </summary>
        /// <param name="parentObject">Parent object</param>
        /// <param name="property">Container property</param>
        public AdmFavorites(IAdmObject parentObject, string property)
        {
            ExceptionHelper.ThrowIfNull(parentObject, nameof(parentObject));
            ExceptionHelper.ThrowIfNullOrEmpty(property, nameof(property));

            this.parentObject = parentObject;
            this.property = property;
        }

        /// <summary>
        /// Gets or sets the container with favorites
        /// </summary>
        public Interop.Adsi.PersistentObjects.IAdmFavoriteObjectContainer RootContainer
        {
            get {
                var loParentObject = AdsiHelper.GetPipelined( parentObject );
                var containerData = AdsiHelper.GetAttributeValue<byte[]>(
                    loParentObject, property, null, false );

                // An unset attribute yields a fresh empty root instead of null.
                if( containerData == null )
                    return AdmFavoriteObjectContainer.CreateRoot();

                var container = (AdmFavoriteObjectContainer)XmlSerializationHelper.DeserializeObject(containerData);
                // A root stored without an Id is given the root Id in memory.
                if (string.IsNullOrEmpty(container.Id))
                    container.SetRootId();

                // If any container in the tree still lacks an Id, the tree is saved straight away:
                // it is serialized, put and committed with SetInfoEx for this one attribute.
                if (HasContainersWithoutId(container))
                {
                    containerData = XmlSerializationHelper.SerializeObject(container);
                    ((Interop.Adsi.IADs) loParentObject).Put( property, containerData );

                    ((Interop.Adsi.IAdmTop) loParentObject).SetInfoEx( new string[] { property } );

                    // Deserialized again so the returned tree is exactly what was just stored.
                    container = (AdmFavoriteObjectContainer)XmlSerializationHelper.DeserializeObject(containerData);
                }

                return container;
            }
            set {
                var loParentObject = AdsiHelper.GetPipelined( parentObject );
                // Null clears the attribute with ADS_PROPERTY_CLEAR rather than storing an empty
                // tree.
                if( value == null )
                {
                    ((Interop.Adsi.IADs) loParentObject).PutEx(
                        Interop.Adsi.Cache.ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR,
                        property,
                        null
                    );
                    return;
                }

                // The new bytes only go to the property cache; SetInfo must be called to commit
                // them.
                byte[] containerData = XmlSerializationHelper.SerializeObject( value );
                ((Interop.Adsi.IADs) loParentObject).Put( property, containerData );
            }
        }

        /// <summary>
        /// Depth-first check that stops at the first container, root included, whose Id is null or
        /// empty.
        /// </summary>
        private bool HasContainersWithoutId(AdmFavoriteObjectContainer container)
        {
            if (string.IsNullOrEmpty(container.Id))
                return true;

            if (container.ChildContainers.Count != 0)
                foreach (AdmFavoriteObjectContainer item in container.ChildContainers)
                    if (HasContainersWithoutId(item))
                        return true;

            return false;
        }

        /// <inheritdoc />
        public Interop.Adsi.PersistentObjects.ADM_FETCHPROPERTIESSTATUS_ENUM FetchProperties(ref Interop.Adsi.PersistentObjects.IAdmFavoriteObjectContainer favoriteContainer, object propertiesToFetch)
        {
            if (favoriteContainer == null)
                throw new ArgumentNullException(nameof(favoriteContainer));
            if (propertiesToFetch == null)
                throw new ArgumentNullException(nameof(propertiesToFetch));

            string[] properties = AdsiConvert.ToArray<string>(propertiesToFetch);
            // objectGuid and name are always requested because the matching and the rename check
            // rely on them.
            properties = AdsiHelper.MergeAttributeNames(properties, "objectGuid", "name");

            // ByteArrayComparer makes keys match by GUID bytes; the default comparer would compare
            // array references, so no search result would find its favorite.
            Dictionary<byte[], Interop.Adsi.PersistentObjects.IAdmFavoriteObject> favoriteObjectMap =
                new Dictionary<byte[], Interop.Adsi.PersistentObjects.IAdmFavoriteObject>(ByteArrayComparer.Default);
            AddFavoriteObjectsToMap(favoriteObjectMap, favoriteContainer);
            // With no favorite to look up, no search is run and the tree is reported as up to
            // date.
            if (favoriteObjectMap.Count == 0)
            {
                // Nothing to fetch.
                return Interop.Adsi.PersistentObjects.ADM_FETCHPROPERTIESSTATUS_ENUM.ADM_FETCHPROPERTIESSTATUS_UPTODATE;
            }

            // Fetch DCT.
            DirectorySearcher directorySearcher = DirectorySearcherBuilder
                .Default(this.parentObject.ObjectInfo.ClientContext, this.parentObject.Pipelined, new AdsPath(BackendInfo.Instance.Server, "RootDSE"))
                .VirtualRoot(true)
                .DoNotCacheResults()
                .AddPropertiesToLoad(properties)
                .Criteria(new Directory.Criteria.Criteria(new Dictionary<string, CompoundCriteriaItem> { { "*", new CompoundCriteriaItem
                {
                    Items = { new SimpleCriteriaItem { Property = "objectGuid", Operator = "eq",
                        ValueLogicalOperator = LogicalOperator.Or}.AddValues(favoriteObjectMap.Keys) }
                } } }))
                .Build();

            // The first search covers the virtual root under the backend server's RootDSE and
            // requests every favorite GUID in one OR filter, with results not cached.
            Interop.Adsi.PersistentObjects.ADM_FETCHPROPERTIESSTATUS_ENUM result;
            using (IEnumerator<AdmSearchResult> enumerator = directorySearcher.GetEnumerator())
                result = FetchProperties(enumerator, favoriteObjectMap);

            // Fetch deleted objects.
            directorySearcher.SearchParameters.BaseObjectPath = BackendInfo.Instance.ConfigurationContainerPath;
            // The second pass reuses the same searcher, filter and properties, with the base moved
            // to the configuration container and the virtual root off.
            directorySearcher.SearchParameters.VirtualRoot = false;

            // EXPIRED from either pass wins; an UPTODATE second pass never overwrites a first-pass
            // EXPIRED.
            try
            {
                using (IEnumerator<AdmSearchResult> enumerator = directorySearcher.GetEnumerator())
                    if (FetchProperties(enumerator, favoriteObjectMap) == Interop.Adsi.PersistentObjects.ADM_FETCHPROPERTIESSTATUS_ENUM.ADM_FETCHPROPERTIESSTATUS_EXPIRED)
                        result = Interop.Adsi.PersistentObjects.ADM_FETCHPROPERTIESSTATUS_ENUM.ADM_FETCHPROPERTIESSTATUS_EXPIRED;
            }
            catch (COMException e)
            {
                // One specific Win32 error from the second search is ignored, and the first pass's
                // result is returned; any other COM error propagates.
                if (e.ErrorCode != Interop.ComHresult.FromWin32 (8240))
                    throw;
            }

            return result;
        }

        /// <summary>
        /// Commits only the favorites attribute of the parent, so changes made through the
        /// RootContainer setter reach the directory.
        /// </summary>
        public void SetInfo()
        {
            Interop.Adsi.IAdmTop parentObject = (Interop.Adsi.IAdmTop) AdsiHelper.GetPipelined(this.parentObject);
            parentObject.SetInfoEx(new object[] { property });
        }

        /// <summary>
        /// Walks every result, sets SearchResult on each matched favorite, and returns EXPIRED if
        /// any name changed. For example, a favorite named Sales whose object is now named Sales
        /// Team gets the new name, and the call returns EXPIRED; if all names match, it returns
        /// UPTODATE.
        /// </summary>
        private static Interop.Adsi.PersistentObjects.ADM_FETCHPROPERTIESSTATUS_ENUM FetchProperties(IEnumerator<AdmSearchResult> enumerator, Dictionary<byte[], Interop.Adsi.PersistentObjects.IAdmFavoriteObject> map)
        {
            Interop.Adsi.PersistentObjects.ADM_FETCHPROPERTIESSTATUS_ENUM result = Interop.Adsi.PersistentObjects.ADM_FETCHPROPERTIESSTATUS_ENUM.ADM_FETCHPROPERTIESSTATUS_UPTODATE;

            while (enumerator.MoveNext())
            {
                AdmSearchResult entry = enumerator.Current;
                if (entry.Properties.Contains("objectGuid"))
                {
                    // Only the first objectGuid value is used as the key.
                    byte[] guid = (byte[])entry.Properties["objectGuid"].Values[0];
                    if (map.ContainsKey(guid))
                    {
                        Interop.Adsi.PersistentObjects.IAdmFavoriteObject favorite = map[guid];
                        favorite.SearchResult = (Interop.Adsi.Search.IAdmSearchResult)entry;

                        string name = GetObjectName(entry);
                        if (!StringComparer.Ordinal.Equals(favorite.Name, name))
                        {
                            favorite.Name = name;
                            result = Interop.Adsi.PersistentObjects.ADM_FETCHPROPERTIESSTATUS_ENUM.ADM_FETCHPROPERTIESSTATUS_EXPIRED;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Prefers the name attribute, then the leaf of a DN path, then the whole path.
        /// </summary>
        private static string GetObjectName(AdmSearchResult result)
        {
            if (result.Properties.Contains("name"))
                return (string)result.Properties["name"].Values[0];
            else if (result.AdsPath.PathType == AdsPathType.DN)
                return new Ldap.DN(result.AdsPath.DN).Leaf.Value;
            else
                return result.AdsPath.Path;
        }

        /// <summary>
        /// Recursively adds favorites from this container and all child containers. Favorites with
        /// a null Id are skipped, and a later favorite with the same GUID replaces an earlier one
        /// in the map, so only the later one is updated.
        /// </summary>
        private static void AddFavoriteObjectsToMap(Dictionary<byte[], Interop.Adsi.PersistentObjects.IAdmFavoriteObject> map, Interop.Adsi.PersistentObjects.IAdmFavoriteObjectContainer container)
        {
            for (int i = 0; i < container.Objects.Count; i++)
            {
                Interop.Adsi.PersistentObjects.IAdmFavoriteObject favorite = container.Objects.GetItem(i);
                byte[] id = (byte[])favorite.Id;
                if (id != null)
                    map[id] = favorite;
            }

            for (int i = 0; i < container.ChildContainers.Count; i++)
            {
                AddFavoriteObjectsToMap(map, container.ChildContainers.GetItem(i));
            }
        }
    }
}
