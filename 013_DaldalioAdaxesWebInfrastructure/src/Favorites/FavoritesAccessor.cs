/*
 * Loads a favorites tree of folders holding directory objects from a chosen storage, applies edits
 * to it and writes the whole tree back. LoadData must run first: it sets admFavorites and root and
 * fills two lookup maps, one from folder id to container and one from object GUID to favorite,
 * each entry carrying its parent folder id. Every public edit changes both the tree nodes and
 * these maps, then calls SaveFavorites if anything changed. Folder ids are the containers' own Id
 * values when the root has a non-empty Id, and otherwise comma-joined name paths. GetFavorites
 * only works after a LoadData call that fetched object properties.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.Favorites;
using Daldalio.Adaxes.Web.Core.Favorites.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using Daldalio.Adaxes.Web.Infrastructure.Resources;
using DirectoryObjectDto = Daldalio.Adaxes.Models.Directory.DirectoryObjectDto;


namespace Daldalio.Adaxes.Web.Infrastructure.Favorites
{
    [ServiceRegistration(typeof(IFavoritesAccessor))]
    public class FavoritesAccessor : BaseAdmTopAdapter<IAdmUser>, IFavoritesAccessor
    {
        /// <summary>
        /// Pairs a tree node with the id of its parent folder, so a map lookup can reach the parent
        /// when removing or moving the node; ParentId is null only for the root entry.
        /// </summary>
        private readonly struct DataItem<T>
        {
            public string ParentId { get; }

            public T Data { get; }

            public DataItem(T data, string parentId)
            {
                Data = data;
                ParentId = parentId;
            }
        }

        /// <summary>
        /// Per-key cache of the resolved GUID and fetched directory object, so GetObjectId,
        /// GetDirectoryObject and CreateFavoriteObject resolve one requested key at most once.
        /// </summary>
        private class DirectoryObjectInfo
        {
            public DirectoryObjectKey Key { get; }

            public Guid? ObjectId { get; set; }

            public IDirectoryObject? Object { get; set; }

            public DirectoryObjectInfo(DirectoryObjectKey key)
            {
                Key = key;
            }
        }

        /// <summary>
        /// GetFolderId returns this empty id for any container with a null parent, and treats an
        /// empty parent id as "directly under root" when building name paths.
        /// </summary>
        private const string rootFolderId = "";

        private readonly IHostAppOperationsSettings hostAppSettings;
        private readonly CreateDirectoryObjectDtoParameters createObjectParams;
        /// <summary>
        /// The same property list is used by FetchProperties during loading and by
        /// CreateFavoriteObject, so newly added favorites carry the same data as loaded ones.
        /// </summary>
        private readonly string[] propertiesToLoad;

        /// <summary>
        /// True only after a LoadData call that fetched properties; it gates GetFavorites and
        /// decides whether CreateFavoriteObject attaches a search result. UpdateFavorites does not
        /// reset it.
        /// </summary>
        private bool objPropertiesFetched;

        private IAdmFavorites admFavorites = null!;
        private IAdmFavoriteObjectContainer2 root = null!;
        /// <summary>
        /// Keys use ordinal comparison, so "Docs" and "docs" are different folder ids in name-path
        /// mode.
        /// </summary>
        private Dictionary<string, DataItem<IAdmFavoriteObjectContainer2>> folders
            = new Dictionary<string, DataItem<IAdmFavoriteObjectContainer2>>(StringComparer.Ordinal);
        /// <summary>
        /// A GUID appears at most once here even if the stored tree holds it in several folders;
        /// LoadFolderContent keeps the first occurrence.
        /// </summary>
        private Dictionary<Guid, DataItem<IAdmFavoriteObject>> objects = new Dictionary<Guid, DataItem<IAdmFavoriteObject>>();

        public FavoritesAccessor(IAdmTop adaptee, AdmTopAdapterContext context, CreateDirectoryObjectDtoParametersFactory createObjectParamsFactory,
            IHostAppOperationsSettings hostAppSettings)
            : base(adaptee, context)
        {
            ExceptionHelper.ThrowIfNull(createObjectParamsFactory, nameof(createObjectParamsFactory));
            ExceptionHelper.ThrowIfNull(hostAppSettings, nameof(hostAppSettings));

            createObjectParams = createObjectParamsFactory(null, true);
            propertiesToLoad = createObjectParams.BuildAllPropertiesToFetch();
            this.hostAppSettings = hostAppSettings;
        }


        /// <summary>
        /// Clears both maps and the flag, opens the requested storage, registers the root under the
        /// empty id with a null parent, then indexes the tree depth-first. The flag is set only
        /// after the walk finishes, so if loading throws, GetFavorites keeps refusing.
        /// </summary>
        public void LoadData(bool fetchObjectProps, FavoritesStorageId storageId)
        {
            folders.Clear();
            objects.Clear();
            objPropertiesFetched = false;

            admFavorites = GetAdmFavorites(storageId);
            root = (IAdmFavoriteObjectContainer2)admFavorites.RootContainer;
            folders.Add(rootFolderId, new DataItem<IAdmFavoriteObjectContainer2>(root, null));
            LoadFolderContent(root, rootFolderId, fetchObjectProps);
            if (fetchObjectProps)
            {
                objPropertiesFetched = true;
            }
        }

        /// <summary>
        /// ConvertToDto builds object entries from each favorite's SearchResult, which is filled in
        /// by FetchProperties; without that fetch the call throws InvalidOperationException instead
        /// of returning an empty tree.
        /// </summary>
        public FavoritesDto GetFavorites()
        {
            if (!objPropertiesFetched)
            {
                throw new InvalidOperationException();
            }

            return new FavoritesDto()
            {
                Root = ConvertToDto(root, null),
                LastFolderId = root.LastContainerId
            };
        }

        /// <summary>
        /// A non-null rootContent discards the whole tree and both maps and rebuilds them from the
        /// DTO; a non-null lastFolderId is then stored on the (possibly new) root. Both null does
        /// nothing and saves nothing.
        /// </summary>
        public void UpdateFavorites(string? lastFolderId, SetFolderContentDto? rootContent)
        {
            bool save = false;

            if (rootContent != null)
            {
                // Root is replaced before SetFolderContent runs because DoesServiceSupportIds
                // reads root.Id, so folder ids for the rebuilt tree follow the new root's Id.
                root = AdmFavoriteObjectContainer.CreateRoot();
                folders.Clear();
                objects.Clear();

                var favRootData = new DataItem<IAdmFavoriteObjectContainer2>(root, null);
                folders.Add(rootFolderId, favRootData);
                SetFolderContent(favRootData, rootContent);

                save = true;
            }

            if (lastFolderId != null)
            {
                root.LastContainerId = lastFolderId;
                save = true;
            }

            if (save)
            {
                SaveFavorites();
            }
        }

        /// <summary>
        /// Recursively builds containers from the DTO: each folder DTO becomes a child container
        /// with its Id and Name, is registered under its computed id with this folder as parent,
        /// and is itself treated as content for the recursion. Objects are added last through
        /// AddObjectsToFolder, which skips GUIDs already present anywhere in the tree.
        /// </summary>
        private void SetFolderContent(DataItem<IAdmFavoriteObjectContainer2> folderItem, SetFolderContentDto content)
        {
            string folderId = GetFolderId(folderItem.Data, folderItem.ParentId);

            if (content.Folders != null)
            {
                foreach (SetFolderDto item in content.Folders)
                {
                    var childContainer = new AdmFavoriteObjectContainer(item.Id) { Name = item.Name };
                    folderItem.Data.ChildContainers.Add(childContainer);

                    string childFolderId = GetFolderId(childContainer, folderId);
                    var childFolderItem = new DataItem<IAdmFavoriteObjectContainer2>(childContainer, folderId);
                    // Dictionary.Add throws ArgumentException on a duplicate id, e.g. two sibling
                    // folders named "A" under the root both map to "A" in name-path mode.
                    folders.Add(childFolderId, childFolderItem);

                    SetFolderContent(childFolderItem, item);
                }
            }

            if (content.Objects != null)
            {
                AddObjectsToFolder(folderItem, content.Objects);
            }
        }

        /// <summary>
        /// A null or unknown parentId falls back to the root. Objects already favorited in any
        /// folder are skipped, not moved; only when at least one object was added does the target
        /// folder become LastContainerId and the tree get saved.
        /// </summary>
        public void AddObjects(DirectoryObjectKey[] objectIds, string? parentId)
        {
            ExceptionHelper.ThrowIfNull(objectIds, nameof(objectIds));

            var folderItem = GetFolderItem(parentId);
            bool added = AddObjectsToFolder(folderItem, objectIds);
            if (added)
            {
                root.LastContainerId = GetFolderId(folderItem.Data, folderItem.ParentId);
                SaveFavorites();
            }
        }

        /// <summary>
        /// Each id is tried first as a folder id and otherwise parsed as a directory object key;
        /// unparsable ids are skipped. Null and empty ids are skipped too, which also keeps the
        /// root (id "") from being removed.
        /// </summary>
        public void Remove(string?[] ids)
        {
            ExceptionHelper.ThrowIfNull(ids, nameof(ids));

            bool save = false;
            foreach (string? id in ids)
            {
                if (string.IsNullOrEmpty(id))
                {
                    continue;
                }
                if (folders.TryGetValue(id, out DataItem<IAdmFavoriteObjectContainer2> item))
                {
                    Remove(item);
                    save = true;
                }
                else
                {
                    DirectoryObjectKey key;
                    try
                    {
                        key = DirectoryObjectKey.Parse(id);
                    }
                    catch (FormatException)
                    {
                        continue;
                    }
                    var objInfo = new DirectoryObjectInfo(key);
                    // An unresolvable key yields Guid.Empty rather than throwing, and that value
                    // is then looked up like any other GUID.
                    Guid objId = GetObjectId(objInfo);
                    if (objects.TryGetValue(objId, out DataItem<IAdmFavoriteObject> objectItem))
                    {
                        Remove(objectItem);
                        save = true;
                    }
                }
            }
            if (save)
            {
                SaveFavorites();
            }
        }

        /// <summary>
        /// A supplied id already used by another folder is replaced with null before the container
        /// is constructed; an empty id passes through unchanged. A null or unknown parentId falls
        /// back to the root.
        /// </summary>
        public void AddFolder(string id, string name, string? parentId)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(name, nameof(name));
            if (!string.IsNullOrEmpty(id) && folders.ContainsKey(id))
            {
                id = null!;
            }
            var folder = new AdmFavoriteObjectContainer(id) { Name = name };

            var parentFolder = GetFolderItem(parentId);
            // Normalises parentId to the parent's real folder id, since it may have been null or
            // unknown and GetFolderItem returned the root.
            parentId = GetFolderId(parentFolder.Data, parentFolder.ParentId);
            string folderId = GetFolderId(folder, parentId);
            
            // In name-path mode, adding "Reports" under "Team" computes "Team,Reports"; if that id
            // is taken the request is rejected before the tree or map changes.
            if (folders.ContainsKey(folderId))
            {
                throw new InvalidRequestException(Strings.FavoritesFolderExist);
            }
            folders.Add(folderId, new DataItem<IAdmFavoriteObjectContainer2>(folder, parentId));
            parentFolder.Data.ChildContainers.Add(folder);
            
            SaveFavorites();
        }

        /// <summary>
        /// A null id means the root; an unknown id throws ItemNotFoundException. A non-empty Name
        /// renames the folder, and the two id lists reorder its direct child folders and objects.
        /// </summary>
        public void UpdateFolder(string? id, UpdateFolderChangesDto changes)
        {
            ExceptionHelper.ThrowIfNull(changes, nameof(changes));

            if (id == null)
            {
                id = rootFolderId;
            }
            if (!folders.TryGetValue(id, out DataItem<IAdmFavoriteObjectContainer2> folder))
            {
                throw new ItemNotFoundException(Strings.FavoritesFolderNotExist);
            }

            bool save = false;
            if (!string.IsNullOrEmpty(changes.Name))
            {
                folder.Data.Name = changes.Name;
                save = true;
            }

            // Rebuilds the child order: requested ids that match a current child come first in
            // request order, ids that match nothing or repeat are ignored, and children not
            // mentioned follow in the dictionary's enumeration order. Example: children A, B, C
            // and request [C, X, A] give C, A, B. Saving happens even if the order is unchanged.
            if (changes.ChildFolderIds != null && folder.Data.ChildContainers.Count > 0)
            {
                Dictionary<string, IAdmFavoriteObjectContainer2> oldMap
                        = new Dictionary<string, IAdmFavoriteObjectContainer2>(folder.Data.ChildContainers.Count, StringComparer.Ordinal);
                foreach (IAdmFavoriteObjectContainer2 item in folder.Data.ChildContainers)
                {
                    oldMap.Add(GetFolderId(item, id), item);
                }

                folder.Data.ChildContainers.Clear();
                foreach (string? childId in changes.ChildFolderIds)
                {
                    if (oldMap.TryGetValue(childId, out IAdmFavoriteObjectContainer2 child))
                    {
                        folder.Data.ChildContainers.Add(child);
                        oldMap.Remove(childId);
                    }
                }
                foreach (var item in oldMap)
                {
                    folder.Data.ChildContainers.Add(item.Value);
                }

                save = true;
            }

            // Same reordering for objects, keyed by GUID; each requested key is resolved through
            // GetObjectId, so keys that resolve to no current object are ignored.
            if (changes.ObjectIds != null && folder.Data.Objects.Count > 0)
            {
                Dictionary<Guid, IAdmFavoriteObject> oldMap = new Dictionary<Guid, IAdmFavoriteObject>(folder.Data.Objects.Count);
                foreach (IAdmFavoriteObject item in folder.Data.Objects)
                {
                    // A stored Id that is not 16 bytes makes the Guid constructor throw
                    // ArgumentException here.
                    oldMap.Add(new Guid((byte[])item.Id), item);
                }

                folder.Data.Objects.Clear();
                foreach (DirectoryObjectKey? objId in changes.ObjectIds)
                {
                    var objInfo = new DirectoryObjectInfo(objId);
                    Guid guidId = GetObjectId(objInfo);
                    if (oldMap.TryGetValue(guidId, out IAdmFavoriteObject? obj))
                    {
                        folder.Data.Objects.Add(obj);
                        oldMap.Remove(guidId);
                    }
                }
                foreach (var item in oldMap)
                {
                    folder.Data.Objects.Add(item.Value);
                }

                save = true;
            }

            if (save)
            {
                SaveFavorites();
            }
        }

        /// <summary>
        /// A null destination means the root; an unknown destination throws ItemNotFoundException
        /// before anything moves. Each id is handled as a folder if it is a folder id, otherwise as
        /// a directory object key; null, empty and unparsable ids are skipped. Moves done before a
        /// later id throws stay in memory but are not saved by this call.
        /// </summary>
        public void MoveToFolder(string?[] ids, string? newParentId)
        {
            ExceptionHelper.ThrowIfNull(ids, nameof(ids));

            bool save = false;
            if (newParentId == null)
            {
                newParentId = rootFolderId;
            }
            if (!folders.TryGetValue(newParentId, out DataItem<IAdmFavoriteObjectContainer2> parentFolder))
            {
                throw new ItemNotFoundException(Strings.FavoritesFolderNotExist);
            }
            foreach (string? id in ids)
            {
                if (string.IsNullOrEmpty(id))
                {
                    continue;
                }

                if (folders.TryGetValue(id, out DataItem<IAdmFavoriteObjectContainer2> childContainer))
                {
                    // A folder already in the destination is left alone and does not trigger a
                    // save.
                    if (childContainer.ParentId == newParentId)
                    {
                        continue;
                    }
                    // Example: moving "A" into "A,B" walks "A,B" upward, finds parent "A" and
                    // rejects the move, which would otherwise detach the subtree into itself.
                    if (newParentId == id || IsDescendantOf(newParentId, id))
                    {
                        throw new InvalidRequestException(Strings.FolderCanNotMoveFolderToItselfTemplate);
                    }

                    // Favorites service (not directory service) does not support ids and compares paths like XML.
                    // So it is possible that command (MoveFavorites or MoveFavoritesBeforeFolder) can not move a folder
                    // if the folder with the same path is already at its destination.
                    if (!DoesServiceSupportIds())
                    {
                        // Example: moving "A,X" into "B" computes "B,X"; if a folder with that id
                        // exists, the move is rejected.
                        string destFolderId = GetFolderId(childContainer.Data, newParentId);
                        if (folders.ContainsKey(destFolderId))
                        {
                            throw new InvalidRequestException(Strings.FolderCanNotBeMovedTemplate);
                        }
                    }

                    // The root never reaches here because its empty id is skipped above, so
                    // ParentId is non-null.
                    if (folders.TryGetValue(childContainer.ParentId, out DataItem<IAdmFavoriteObjectContainer2> parentContainer))
                    {
                        // DataItem is a readonly struct, so the map entry is replaced to record
                        // the new parent; the key stays the same.
                        folders[id] = new DataItem<IAdmFavoriteObjectContainer2>(childContainer.Data, newParentId);
                        RemoveChildContainer(childContainer.Data, parentContainer.Data);
                        parentFolder.Data.ChildContainers.Add(childContainer.Data);
                        save = true;
                    }
                }
                else
                {
                    DirectoryObjectKey key;
                    try
                    {
                        key = DirectoryObjectKey.Parse(id);
                    }
                    catch (FormatException)
                    {
                        continue;
                    }
                    var objInfo = new DirectoryObjectInfo(key);
                    Guid oid = GetObjectId(objInfo);
                    if (objects.TryGetValue(oid, out DataItem<IAdmFavoriteObject> obj)
                        && folders.TryGetValue(obj.ParentId, out DataItem<IAdmFavoriteObjectContainer2> parentContainer))
                    {
                        objects[oid] = new DataItem<IAdmFavoriteObject>(obj.Data, newParentId);
                        RemoveObject(obj.Data, parentContainer.Data);
                        parentFolder.Data.Objects.Add(obj.Data);
                        save = true;
                    }
                }
            }

            if (save)
            {
                SaveFavorites();
            }
        }

        /// <summary>
        /// Walks the ParentId chain upward from folder1Id and returns true if folder2Id is an
        /// ancestor; false when the chain reaches the root or an id is not in the map. A folder is
        /// not its own descendant, which is why MoveToFolder also checks equality.
        /// </summary>
        private bool IsDescendantOf(string folder1Id, string folder2Id)
        {
            if (!folders.TryGetValue(folder1Id, out DataItem<IAdmFavoriteObjectContainer2> item))
            {
                return false;
            }

            if (item.ParentId == null)
            {
                return false;
            }
            else if (item.ParentId == folder2Id)
            {
                return true;
            }

            return IsDescendantOf(item.ParentId, folder2Id);
        }

        /// <summary>
        /// Optionally refreshes the folder's objects first, then indexes objects whose Id is a
        /// 16-byte array, skipping null ids, ids of another length and GUIDs seen earlier in
        /// depth-first order. A child folder whose computed id is already registered is neither
        /// registered nor recursed into, so its subtree is not indexed.
        /// </summary>
        private void LoadFolderContent(IAdmFavoriteObjectContainer2 folder, string folderId, bool fetchObjectProps)
        {
            if (fetchObjectProps)
            {
                FetchProperties(folder);
            }

            foreach (IAdmFavoriteObject obj in folder.Objects)
            {
                if (obj.Id != null)
                {
                    Guid objId;
                    try
                    {
                        objId = new Guid((byte[])obj.Id);
                    }
                    catch (ArgumentException)
                    {
                        continue;
                    }
                    if (!objects.ContainsKey(objId))
                    {
                        objects.Add(objId, new DataItem<IAdmFavoriteObject>(obj, folderId));
                    }
                }
            }

            for (int i = 0; i < folder.ChildContainers.Count; i++)
            {
                var childContainer = (IAdmFavoriteObjectContainer2)folder.ChildContainers.GetItem(i);
                string childFolderId = GetFolderId(childContainer, folderId);
                if (!folders.ContainsKey(childFolderId))
                {
                    folders.Add(childFolderId, new DataItem<IAdmFavoriteObjectContainer2>(childContainer, folderId));
                    LoadFolderContent(childContainer, childFolderId, fetchObjectProps);
                }
            }
        }

        /// <summary>
        /// Null or unknown ids silently fall back to the root, unlike UpdateFolder and
        /// MoveToFolder, which throw for unknown ids.
        /// </summary>
        private DataItem<IAdmFavoriteObjectContainer2> GetFolderItem(string? id)
        {
            if (id == null || !folders.TryGetValue(id, out DataItem<IAdmFavoriteObjectContainer2> item))
            {
                return folders[rootFolderId];
            }
            else
            {
                return item;
            }
        }

        /// <summary>
        /// Drops the folder's own map entry under its recomputed id, then detaches the node from
        /// its parent by reference; if the parent is not in the map the node stays attached in the
        /// tree.
        /// </summary>
        private void Remove(DataItem<IAdmFavoriteObjectContainer2> item)
        {
            string containerId = GetFolderId(item.Data, item.ParentId);
            folders.Remove(containerId);

            if (!folders.TryGetValue(item.ParentId, out DataItem<IAdmFavoriteObjectContainer2> parentItem))
            {
                return;
            }
            RemoveChildContainer(item.Data, parentItem.Data);
        }

        /// <summary>
        /// Drops the map entry by the GUID built from the stored bytes, then detaches the favorite
        /// from its parent folder.
        /// </summary>
        private void Remove(DataItem<IAdmFavoriteObject> item)
        {
            objects.Remove(new Guid((byte[])item.Data.Id));
            
            if (!folders.TryGetValue(item.ParentId, out DataItem<IAdmFavoriteObjectContainer2> parentItem))
            {
                return;
            }
            RemoveObject(item.Data, parentItem.Data);
        }

        /// <summary>
        /// Matches by reference through the object cast and removes only the first match.
        /// </summary>
        private static void RemoveChildContainer(IAdmFavoriteObjectContainer2 containerToRemove, IAdmFavoriteObjectContainer2 container)
        {
            for (int i = 0; i < container.ChildContainers.Count; i++)
            {
                if ((object)container.ChildContainers.GetItem(i) == containerToRemove)
                {
                    container.ChildContainers.Remove(i);
                    break;
                }
            }
        }

        /// <summary>
        /// The interface == is a reference comparison; only the first matching entry is removed.
        /// </summary>
        private static void RemoveObject(IAdmFavoriteObject objectToRemove, IAdmFavoriteObjectContainer2 container)
        {
            for (int i = 0; i < container.Objects.Count; i++)
            {
                if ((IAdmFavoriteObject)container.Objects.GetItem(i) == objectToRemove)
                {
                    container.Objects.RemoveAt(i);
                    break;
                }
            }
        }



        /// <summary>
        /// Recursively converts a container, computing ids the same way as the maps. Favorites with
        /// no SearchResult or with an object type the host settings do not report as readable are
        /// left out of the result but stay in the stored tree.
        /// </summary>
        private FavoritesFolderDto ConvertToDto(IAdmFavoriteObjectContainer2 admContainer, string? parentId)
        {
            var result = new FavoritesFolderDto()
            {
                Id = GetFolderId(admContainer, parentId),
                Name = admContainer.Name
            };

            foreach (IAdmFavoriteObject favObject in admContainer.Objects)
            {
                if (favObject.SearchResult != null && hostAppSettings.IsObjectTypeReadable(favObject.SearchResult.ObjectType))
                {
                    DirectoryObjectDto objDto = Context.DtoFactory.CreateObject(AdmSearchResult.ToAdmSearchResult(favObject.SearchResult), 
                        createObjectParams);
                    result.Objects.Add(objDto);
                }
            }

            foreach (IAdmFavoriteObjectContainer2 childFolder in admContainer.ChildContainers)
            {
                result.Folders.Add(ConvertToDto(childFolder, result.Id));
            }

            return result;
        }

        /// <summary>
        /// Null parent gives the root id. With ids supported, the container's own Id is returned;
        /// otherwise a child of the root gets its Name and deeper folders get the parent id plus
        /// "," plus Name, e.g. "Projects" then "Projects,Active".
        /// </summary>
        private string GetFolderId(IAdmFavoriteObjectContainer2 container, string? parentId)
        {
            if (parentId == null)
            {
                return rootFolderId;
            }
            if (DoesServiceSupportIds())
            {
                return container.Id;
            }
            else if (parentId.Length == 0)
            {
                return container.Name;
            }
            return parentId + "," + container.Name;
        }

        /// <summary>
        /// Read from the current root on every call, so the id scheme always follows whichever root
        /// is loaded or rebuilt.
        /// </summary>
        private bool DoesServiceSupportIds()
        {
            return !string.IsNullOrEmpty(root.Id);
        }

        /// <summary>
        /// The service takes the container by ref and may hand back a different one, so its objects
        /// are copied into targetContainer in place, keeping the node that the tree and maps
        /// already reference.
        /// </summary>
        private void FetchProperties(IAdmFavoriteObjectContainer2 targetContainer)
        {
            IAdmFavoriteObjectContainer tempContainer = targetContainer;
            ADM_FETCHPROPERTIESSTATUS_ENUM status = admFavorites.FetchProperties(ref tempContainer, propertiesToLoad);
            targetContainer.Objects.Clear();
            foreach (IAdmFavoriteObject newObj in tempContainer.Objects)
            {
                targetContainer.Objects.Add(newObj);
            }

            // EXPIRED means stored favorites differ from what the directory returned, so a
            // save is attempted. A failed save is only logged so that loading still succeeds.
            if (status == ADM_FETCHPROPERTIESSTATUS_ENUM.ADM_FETCHPROPERTIESSTATUS_EXPIRED)
            {
                try
                {
                    SaveFavorites();
                }
                catch (COMException ex)
                {
                    // The warning names the adaptee by the display form of its DN.
                    string objName = Context.FormatUtils.ToDisplayString(new DN(GetObjectDN()), true);
                    Context.Logger.Warning(10013, objName, ex);
                }
            }
        }

        /// <summary>
        /// Returns the cached GUID if present; a GUID key yields its GUID directly; any other key
        /// is resolved by fetching the object with not-found suppressed, returning Guid.Empty
        /// without caching when it does not exist.
        /// </summary>
        private Guid GetObjectId(DirectoryObjectInfo info)
        {
            if (info.ObjectId != null)
            {
                return info.ObjectId.Value;
            }

            if (info.Key is GuidDirectoryObjectKey guid)
            {
                info.ObjectId = guid.ObjectGuid;
                return info.ObjectId.Value;
            }

            IDirectoryObject? searchResult = GetDirectoryObject(info, true);

            if (searchResult == null)
            {
                return Guid.Empty;
            }

            info.ObjectId = searchResult.GetObjectGuid();

            return info.ObjectId.Value;
        }

        /// <summary>
        /// Fetches the object at most once per info and caches it. On not-found it returns null
        /// when suppressError is set and rethrows otherwise; nothing is cached then, so a later
        /// call retries the lookup.
        /// </summary>
        private IDirectoryObject? GetDirectoryObject(DirectoryObjectInfo info, bool suppressError)
        {
            if (info.Object == null)
            {
                try
                {
                    info.Object = Context.DirectoryObjectProvider.GetObject(info.Key);
                }
                catch (DirectoryObjectNotFoundException)
                {
                    if (suppressError)
                    {
                        return null;
                    }
                    throw;
                }
            }
            return info.Object;
        }

        /// <summary>
        /// For each key: resolves its GUID, skips it if already a favorite anywhere, otherwise
        /// fetches the object with errors raised, treats unreadable types as not found, and adds a
        /// new favorite to both tree and map. A missing key resolves to Guid.Empty first, then the
        /// strict fetch throws.
        /// </summary>
        private bool AddObjectsToFolder(DataItem<IAdmFavoriteObjectContainer2> folderItem, DirectoryObjectKey[] objectIds)
        {
            string folderId = GetFolderId(folderItem.Data, folderItem.ParentId);

            bool added = false;
            try
            {
                foreach (DirectoryObjectKey key in objectIds)
                {
                    var objInfo = new DirectoryObjectInfo(key);
                    Guid objId = GetObjectId(objInfo);
                    if (!objects.ContainsKey(objId))
                    {
                        IDirectoryObject? obj = GetDirectoryObject(objInfo, false);
                        if (!hostAppSettings.IsObjectTypeReadable(obj.Class))
                        {
                            throw new DirectoryObjectNotFoundException();
                        }
                        // If the object is not valid (no SID or other mandatory property is missing),
                        // .SetInfo() fails with "Unknown error (0x80072030)", because Directory service does not accept the object.
                        // It is so, even though the object is read via ADsOpenDSObject (or IAdsContainer::GetObject in case of Adaxes).
                        IAdmFavoriteObject favObj = CreateFavoriteObject(objInfo);
                        folderItem.Data.Objects.Add(favObj);
                        objects.Add(objId, new DataItem<IAdmFavoriteObject>(favObj, folderId));

                        added = true;
                    }
                }

                return added;
            }
            catch (DirectoryObjectNotFoundException ex)
            {
                // Any not-found becomes InvalidRequestException; objects added before the failing
                // key remain in memory, but AddObjects does not save because the exception
                // propagates.
                throw new InvalidRequestException(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Reuses the GUID and object already cached in objInfo. When properties were fetched in
        /// this session, attaches the object's own search result; if the search returns nothing, a
        /// minimal result holding the DN path and objectGuid is attached instead, so ConvertToDto
        /// still has a SearchResult to use.
        /// </summary>
        private IAdmFavoriteObject CreateFavoriteObject(DirectoryObjectInfo objInfo)
        {
            Guid objectId = GetObjectId(objInfo);
            IDirectoryObject obj = GetDirectoryObject(objInfo, false);
            IAdmFavoriteObject favObj = new AdmFavoriteObject()
            {
                Id = objectId.ToByteArray(),
                Name = obj.Name.Value
            };
            if (objPropertiesFetched)
            {
                AdmSearchResult[] results = obj.FindSelf().ExecuteAsSearchResults(propertiesToLoad);
                if (results.Length == 0)
                {
                    AdmSearchResult result = new AdmSearchResult(new AdsPath(null, obj.GetObjectDN()));
                    result.Properties.Add(new AdmSearchResultProperty("objectGuid", ADSTYPEENUM.ADSTYPE_OCTET_STRING, new object[] { objectId.ToByteArray() }));
                    favObj.SearchResult = result;
                }
                else
                {
                    favObj.SearchResult = results[0];
                }
            }

            return favObj;
        }

        /// <summary>
        /// Writes the entire tree from the current root on every save, not just the changed part.
        /// </summary>
        private void SaveFavorites()
        {
            admFavorites.RootContainer = root.Dry();
            admFavorites.SetInfo();
        }

        private IAdmFavorites GetAdmFavorites(FavoritesStorageId storageId)
        {
            // An adaptee that supports IUserFavorites can pick the storage. Without it only the
            // default (web interface) favorites are reachable, and a request for the console's storage fails.
            var userFavs = this.GetAdapteeAs<IUserFavorites>(null, true);
            if (userFavs != null)
            {
                return userFavs.GetFavorites(storageId);
            }
            // The error message names the service by its DNS host name.
            if (storageId == FavoritesStorageId.Admc)
            {
                string serviceName = Context.Service.DnsHostName;
                string message = string.Format(CultureInfo.CurrentCulture, Strings.AdaxesServiceNotSupportFeatureTemplate, serviceName);
                throw new ServiceNotSupportFeatureException(message);
            }

            return Adaptee.Favorites;
        }
    }
}
