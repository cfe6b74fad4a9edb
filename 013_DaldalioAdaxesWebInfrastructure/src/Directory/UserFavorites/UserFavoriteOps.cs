/*
 * Reads and edits a user's Favorites tree: nested, named folder containers that hold directory
 * object entries identified by GUID bytes. Folder paths arrive as comma-separated folder names,
 * are split into lists and are walked from the root container by FindContainer. The edit methods
 * change the container tree taken from the lazily cached AdmFavorites object, assign the root back
 * and call SetInfo to store it, and they turn COM failures into failed OperationResults. The two
 * read methods resolve a folder, fetch properties through FetchProperties (which may itself store
 * pending changes) and then drop objects whose type the host application restrictions do not allow
 * reading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory.UserFavorites;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Metadata;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory.UserFavorites
{
    /// <summary>
    /// Provides read-write access to the user-owned Favorites. 
    /// </summary>
    [ServiceRegistration(typeof(IUserFavoriteOps))]
    public class UserFavoriteOps : BaseAdmTopAdapter<Interop.Adsi.PersistentObjects.IAdmUser>, IUserFavoriteOps
    {
        /// <summary>
        /// Filled on the first read of AdmFavorites and reused afterwards, so every method on this
        /// instance works on the same favorites object and its RootContainer.
        /// </summary>
        private Interop.Adsi.PersistentObjects.IAdmFavorites admFavorites;
        private readonly CreateDirectoryObjectDtoParametersFactory createDirectoryObjectParamsFactory;
        /// <summary>
        /// Consulted by both read methods, which leave out an object whose type is not readable.
        /// </summary>
        private readonly IHostApplicationRestrictions hostAppRestrictions;

        /// <summary>
        /// Identifies the index of the Favorite_Folder icon. Use it with
        /// the <see cref="Interop.Adsi.ListItems.IAdmListItem.IconIndex"/>
        /// property.
        /// </summary>
        public const int FavoriteFolderIconIndex = 3;

        /// <summary>
        /// Identifies the path attribute for the Favorite_Folder.
        /// </summary>
        public const string FavoriteFolderPathAttributeName = "folderPath";

        /// <summary>
        /// Initializes a new instance of the <see cref="UserFavoriteOps"/> class.
        /// </summary>
        /// <param name="adaptee">A raw (low-level) adaptee instance reference.</param>
        /// <param name="context">The context.</param>
        /// <param name="createDirectoryObjectParamsFactory">Configuration for directory object DTOs.</param>
        /// <param name="hostAppRestrictions">Restrictions for directory objects that should be shown.</param>
        /// <exception cref="ArgumentNullException">
        /// <para><b>adaptee</b> is <b>null</b></para>
        /// <para>-or-</para>
        /// <para><b>context</b> is <b>null</b></para>
        /// <para>-or-</para>
        /// <para><b>createDirectoryObjectParamsFactory</b> is <b>null</b></para>
        /// <para>-or-</para>
        /// <para><b>hostAppRestrictions</b> is <b>null</b></para>
        /// </exception>
        public UserFavoriteOps(
            Interop.Adsi.IAdmTop adaptee,
            AdmTopAdapterContext context,
            CreateDirectoryObjectDtoParametersFactory createDirectoryObjectParamsFactory,
            IHostApplicationRestrictions hostAppRestrictions) : base(adaptee, context)
        {
            // The adaptee and context have already gone to the base constructor before these two
            // checks run.
            if (createDirectoryObjectParamsFactory == null)
            {
                throw new ArgumentNullException("createDirectoryObjectParamsFactory");
            }
            if (hostAppRestrictions == null)
            {
                throw new ArgumentNullException("hostAppRestrictions");
            }

            this.createDirectoryObjectParamsFactory = createDirectoryObjectParamsFactory;
            this.hostAppRestrictions = hostAppRestrictions;
        }

        #region IUserFavoritesOps implementation

        /// <summary>
        /// Retrieves the content of the specified Favorites folder.
        /// </summary>
        /// <param name="path">
        /// The path to the Favorites folder. Must be an 
        /// already URL-decoded path; can be <see langword="null"/> or an empty string
        /// to get the content of the Favorites root folder.
        /// </param>
        /// <returns>
        /// The Favorites folder content, containing directory
        /// objects and nested Favorites folders.
        /// </returns>
        /// <exception cref="ItemNotFoundException">
        /// The specified Favorites folder was not found.
        /// </exception>
        /// <exception cref="UnauthorizedAccessException">
        /// An attempt to access Active Directory failed due to insufficient
        /// access rights.
        /// </exception>
        /// <exception cref="COMException">
        /// The administrative Web Service method took too long to retrieve
        /// the Favorites data from Active Directory (COM-compatible
        /// time-out errors are normalized to <see cref="COMException"/>).
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// An Adaxes metadata handler is not configured properly.
        /// </exception>
        /// <remarks>
        /// This method returns a list of objects that contains everything
        /// extracted from a current user's Favorites container and all
        /// nested Favorites folders. This method provides the user Favorites
        /// functionality similar to the Windows Explorer's Favorites root
        /// folder, which allows to browse all favorite objects and available
        /// Favorites folders from their root container.
        /// </remarks>
        public FavoritesFolderContent GetFolderContent(string path)
        {
            // Folder names and object DTOs are collected separately and returned as two arrays in
            // the result.
            IList<string> folderNames = new List<string>();
            IList<DirectoryObjectDto> objects = new List<DirectoryObjectDto>();

            Interop.Adsi.PersistentObjects.IAdmFavoriteObjectContainer rootContainer = AdmFavorites.RootContainer;
            // A null or empty path selects the root, so the split is skipped; otherwise
            // "Projects,Active" becomes ["Projects", "Active"], and those names are walked level
            // by level from the root.
            IList<string> pathList = string.IsNullOrEmpty(path) ? null : path.Split(',').ToList();
            // FindContainer returns null as soon as any name along the path is missing, which is
            // reported below as a missing folder.
            Interop.Adsi.PersistentObjects.IAdmFavoriteObjectContainer targetContainer = (pathList == null) ? rootContainer : FindContainer(rootContainer, pathList);
            if (targetContainer == null)
            {
                throw new ItemNotFoundException(Resources.Strings.FavoritesFolderNotExist);
            }

            // The same dtoParams both lists the properties to fetch and later shapes each DTO, so
            // the fetched properties match what CreateObject is given.
            var dtoParams = this.createDirectoryObjectParamsFactory(null, FetchDirectoryObjectThumbnailMode.Default);
            var propertiesToFetch = dtoParams.BuildAllPropertiesToFetch();
            // Both containers are passed by ref because the fetch can hand back a different target
            // container; the child and object reads below use whatever instance it leaves.
            FetchProperties(ref rootContainer, ref targetContainer, propertiesToFetch.ToArray());

            // Only the names of nested folders are returned here, not their contents.
            foreach (Interop.Adsi.PersistentObjects.IAdmFavoriteObjectContainer folder in targetContainer.ChildContainers)
            {
                folderNames.Add(folder.Name);
            }

            // Objects are read by index through GetItem rather than by enumeration.
            for (int i = 0; i < targetContainer.Objects.Count; i++)
            {
                Interop.Adsi.PersistentObjects.IAdmFavoriteObject adsiObject = targetContainer.Objects.GetItem(i);
                // An entry with no SearchResult, a type the host restrictions do not allow
                // reading, or a null DTO from the factory is left out of the result without any
                // error.
                if (adsiObject.SearchResult != null)
                {
                    string objectType = adsiObject.SearchResult.ObjectType;
                    if (hostAppRestrictions.IsObjectTypeReadable(objectType))
                    {
                        // The factory takes the concrete AdmSearchResult, so the interface value
                        // is cast before the call.
                        DirectoryObjectDto dto = Context.DtoFactory.CreateObject((AdmSearchResult)adsiObject.SearchResult, dtoParams);
                        if (dto != null)
                        {
                            objects.Add(dto);
                        }
                    }
                }
            }

            return new FavoritesFolderContent(folderNames.ToArray(), objects.ToArray());
        }

        /// <summary>
        /// Initializes list items of the Favorite folder.
        /// </summary>
        /// <param name="folderPath">The path to the Favorites folder.</param>
        /// <param name="propertiesToFetch">The names of object properties that
        /// need to be fetched.</param>
        /// <param name="listItemsBuilder">The list items builder.</param>
        /// <exception cref="ItemNotFoundException">
        /// The specified Favorites folder was not found.
        /// </exception>
        /// <exception cref="ArgumentNullException"><b>listItemsBuilder</b> is <b>null</b></exception>
        public void InitListItems(string folderPath, string[] propertiesToFetch, IListItemsBuilder listItemsBuilder)
        {
            // Checked before the favorites are touched, so a null builder never causes a fetch or
            // a save.
            if (listItemsBuilder == null)
            {
                throw new ArgumentNullException("listItemsBuilder");
            }

            Interop.Adsi.PersistentObjects.IAdmFavoriteObjectContainer rootContainer = AdmFavorites.RootContainer;
            // Same path rule as GetFolderContent: null or empty means the root, otherwise
            // comma-separated names from the root down.
            IList<string> pathList = string.IsNullOrEmpty(folderPath) ? null : folderPath.Split(',').ToList();
            Interop.Adsi.PersistentObjects.IAdmFavoriteObjectContainer targetContainer = (pathList == null) ? rootContainer : FindContainer(rootContainer, pathList);
            if (targetContainer == null)
            {
                throw new ItemNotFoundException(Resources.Strings.FavoritesFolderNotExist);
            }

            // The caller's property list goes straight to the fetch, unlike GetFolderContent,
            // which builds its own list from DTO parameters.
            FetchProperties(ref rootContainer, ref targetContainer, propertiesToFetch);

            // The builder must also implement IRawAdapteeProvider for the raw list items builder;
            // any other implementation fails this cast with InvalidCastException.
            var adapteeBuilder = ((IRawAdapteeProvider<Interop.Adsi.ListItems.IAdmListItemsBuilder>)listItemsBuilder).Adaptee;
            foreach (Interop.Adsi.PersistentObjects.IAdmFavoriteObjectContainer folder in targetContainer.ChildContainers)
            {
                // Each folder item carries its own full path, so it can be passed back later as
                // folderPath; under folderPath "A", child "B" gets "A,B", while at the root it
                // gets just "B".
                Interop.Adsi.IAdmKeyValuePair[] folderAttributes =
                {
                    new AdmKeyValuePair()
                    {
                        Key = FavoriteFolderPathAttributeName,
                        Value = string.IsNullOrEmpty(folderPath) ? folder.Name: folderPath + "," + folder.Name
                    }
                };
                // Folder items are added before any object item, so folders come first in the
                // builder's order.
                adapteeBuilder.AddCustomItem(FavoriteFolderIconIndex, folder.Name, "", folderAttributes);
            }

            for (int i = 0; i < targetContainer.Objects.Count; i++)
            {
                Interop.Adsi.PersistentObjects.IAdmFavoriteObject adsiObject = targetContainer.Objects.GetItem(i);
                if (adsiObject.SearchResult != null)
                {
                    string objectType = adsiObject.SearchResult.ObjectType;
                    if (hostAppRestrictions.IsObjectTypeReadable(objectType))
                    {
                        // The raw search result goes to the builder directly, with no DTO step as
                        // in GetFolderContent.
                        adapteeBuilder.AddDirectoryObjectItem(adsiObject.SearchResult);
                    }
                }
            }
        }

        /// <summary>
        /// Creates the specified Favorite folder.
        /// </summary>
        /// <param name="parentPath">The path to the parent folder. Empty if root folder.</param>
        /// <param name="name">The Favorite folder name.</param>
        /// <returns>
        /// The operation result.
        /// </returns>
        public OperationResult CreateFolder(string parentPath, string name)
        {
            // An empty name is rejected by throwing, not by a failed OperationResult, and it
            // raises ArgumentNullException as a null name does.
            if(string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }
            // A comma separates folder names in a path, so a name cannot contain one.
            if (name.Contains(','))
            {
                throw new ArgumentException("A Favorites folder name cannot contain a comma.", "name");
            }

            // A null or empty parentPath places the new folder in the root.
            IList<string> parentPathList = string.IsNullOrEmpty(parentPath) ? null : parentPath.Split(',').ToList();
            Interop.Adsi.PersistentObjects.IAdmFavoriteObjectContainer rootContainer = AdmFavorites.RootContainer;
            Interop.Adsi.PersistentObjects.IAdmFavoriteObjectContainer parentContainer = (parentPathList == null) ? rootContainer : FindContainer(rootContainer, parentPathList);
            if (parentContainer == null)
            {
                return new OperationResult(new ItemNotFoundException(Resources.Strings.FavoritesFolderNotExist));
            }

            // A sibling already carrying this name makes the request invalid, so names stay
            // distinct within one parent as far as the collection lookup sees them.
            if (FindChildContainer(parentContainer, name) != null)
            {
                return new OperationResult(new InvalidRequestException(Resources.Strings.FavoritesFolderExist));
            }

            // The new container only joins the in-memory tree here; nothing is stored until
            // SetInfo below.
            Interop.Adsi.PersistentObjects.IAdmFavoriteObjectContainer newContainer = new AdmFavoriteObjectContainer();
            newContainer.Name = name;
            parentContainer.ChildContainers.Add(newContainer);

            // The changed root is assigned back before SetInfo so the stored data includes the new
            // folder.
            AdmFavorites.RootContainer = rootContainer;
            try
            {
                AdmFavorites.SetInfo();
            }
            catch (COMException ex)
            {
                // The COM error is normalized and returned inside the result instead of being
                // thrown.
                return new OperationResult(Context.AdsiConvert.NormalizeException(ex));
            }

            return new OperationResult(OperationResultType.Success);
        }

        /// <summary>
        /// Removes the specified Favorite folder.
        /// </summary>
        /// <param name="path">The full path to the Favorite folder.</param>
        /// <returns>
        /// The operation result.
        /// </returns>
        public OperationResult RemoveFolder(string path)
        {
            // The root has no path and so cannot be removed; an empty path throws.
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path");
            }

            var pathList = path.Split(',').ToList();
            Interop.Adsi.PersistentObjects.IAdmFavoriteObjectContainer rootContainer = AdmFavorites.RootContainer;
            Interop.Adsi.PersistentObjects.IAdmFavoriteObjectContainer targetContainer = FindContainer(rootContainer, pathList);
            if (targetContainer == null)
            {
                return new OperationResult(new ItemNotFoundException(Resources.Strings.FavoritesFolderNotExist));
            }

            // Dropping the last name gives the parent path: ["A", "B"] becomes ["A"], and ["A"]
            // becomes an empty list, which FindContainer resolves to the root. Because the target
            // was just found, its parent lookup cannot miss.
            IList<string> parentPath = GetParentContainerPath(pathList);
            Interop.Adsi.PersistentObjects.IAdmFavoriteObjectContainer parentContainer = FindContainer(rootContainer, parentPath);
            // Removal is by name from the parent's child collection, which also drops the folder's
            // nested content from the tree.
            parentContainer.ChildContainers.Remove(targetContainer.Name);

            try
            {
                // Assigning the root and saving both happen inside the try, so a COM error from
                // either is returned as a failed result.
                AdmFavorites.RootContainer = rootContainer;
                AdmFavorites.SetInfo();
            }
            catch (COMException ex)
            {
                return new OperationResult(Context.AdsiConvert.NormalizeException(ex));
            }

            return new OperationResult(OperationResultType.Success);
        }

        /// <summary>
        /// Moves the specified Favorite folder.
        /// </summary>
        /// <param name="destinationPath">The full path to the parent folder. Empty if root folder.</param>
        /// <param name="targetPath">The full path to the Favorite folder.</param>
        /// <returns>
        /// The operation result.
        /// </returns>
        public OperationResult MoveFolder(string destinationPath, string targetPath)
        {
            // Only the folder being moved is required; an empty destinationPath means the root.
            if (string.IsNullOrEmpty(targetPath))
            {
                throw new ArgumentNullException("targetPath");
            }

            var rootContainer = AdmFavorites.RootContainer;
            IList<string> parentPathList = string.IsNullOrEmpty(destinationPath) ? null : destinationPath.Split(',').ToList();
            // The destination is checked first, so a missing destination is reported even when the
            // target path is also wrong.
            var parentContainer = (parentPathList == null) ? rootContainer : FindContainer(rootContainer, parentPathList);
            if (parentContainer == null)
            {
                return new OperationResult(new ItemNotFoundException(Resources.Strings.FavoritesFolderNotExist));
            }
                
            var pathList = targetPath.Split(',').ToList();
            var targetContainer = FindContainer(rootContainer, pathList);
            if (targetContainer == null)
            {
                return new OperationResult(new ItemNotFoundException(Resources.Strings.FavoritesFolderNotExist));
            }

            // A folder of the same name at the destination blocks the move; this also rejects
            // moving a folder into the parent it already sits in, since it finds itself there.
            if (FindChildContainer(parentContainer, targetContainer.Name) != null)
            {
                return new OperationResult(new InvalidRequestException(Resources.Strings.FolderCanNotBeMovedTemplate));
            }

            // The destination can only be the target or lie inside it when its path is at least as
            // long as the target's, so shorter destinations skip this check.
            if (parentPathList != null && parentPathList.Count >= pathList.Count)
            {
                // Destination is a child folder - check if it's not the target.
                bool isDestinationFolderEqualToTarget = true;
                // Compares the first pathList.Count names ignoring case: target "A,B" with
                // destination "A,B,C" matches on both names and is rejected, while destination
                // "A,X,C" differs at the second name and is allowed.
                for (int i = 0; i < pathList.Count; i++)
                {
                    if (!StringComparer.OrdinalIgnoreCase.Equals(parentPathList[i], pathList[i]))
                    {
                        isDestinationFolderEqualToTarget = false;
                        break;
                    }
                }

                if (isDestinationFolderEqualToTarget)
                {
                    return new OperationResult(new InvalidRequestException(Resources.Strings.FolderCanNotMoveFolderToItselfTemplate));
                }
            }

            // The folder is removed from its current parent by name before being added under the
            // destination; the same container instance is reused, so its content moves with it.
            IList<string> currentParentPath = GetParentContainerPath(pathList);
            var currentParentContainer = FindContainer(rootContainer, currentParentPath);
            currentParentContainer.ChildContainers.Remove(targetContainer.Name);
            parentContainer.ChildContainers.Add(targetContainer);

            try
            {
                AdmFavorites.RootContainer = rootContainer;
                AdmFavorites.SetInfo();
            }
            catch (COMException ex)
            {
                return new OperationResult(Context.AdsiConvert.NormalizeException(ex));
            }

            return new OperationResult(OperationResultType.Success);
        }

        /// <summary>
        /// Moves the specified object from Favorite.
        /// </summary>
        /// <param name="destinationPath">The full path to the parent folder. Empty if root folder..</param>
        /// <param name="id">The object identifier.</param>
        /// <returns>
        /// The operation result.
        /// </returns>
        public OperationResult MoveObject(string destinationPath, Guid id)
        {
            // An empty GUID is treated as a missing id and throws.
            if (id == Guid.Empty)
            {
                throw new ArgumentNullException("id");
            }

            var rootContainer = AdmFavorites.RootContainer;
            IList<string> destinationPathList = string.IsNullOrEmpty(destinationPath) ? null : destinationPath.Split(',').ToList();
            var destinationContainer = (destinationPathList == null) ? rootContainer : FindContainer(rootContainer, destinationPathList);
            if (destinationContainer == null)
            {
                return new OperationResult(new ItemNotFoundException(Resources.Strings.FavoritesFolderNotExist));
            }

            Interop.Adsi.PersistentObjects.IAdmFavoriteObjectContainer sourceContanier;

            // The id is converted with Guid.ToByteArray, the same layout AddToFavorites stores,
            // and the tree is searched depth first; the first container holding a matching entry
            // is used.
            sourceContanier = FindObjectParentContainer(rootContainer, id.ToByteArray());
            if (sourceContanier == null)
            {
                return new OperationResult(new ItemNotFoundException(Resources.Strings.FavoritesObjectNotExist));
            }


            int index;
            // The object is known to be in sourceContanier, so the index is valid. Removing before
            // adding means a move into the same folder puts the entry at the end.
            var obj = FindChildObject(sourceContanier, id.ToByteArray(), out index);
            sourceContanier.Objects.RemoveAt(index);
            destinationContainer.Objects.Add(obj);

            try
            {
                AdmFavorites.RootContainer = rootContainer;
                AdmFavorites.SetInfo();
            }
            catch (COMException ex)
            {
                return new OperationResult(Context.AdsiConvert.NormalizeException(ex));
            }

            return new OperationResult(OperationResultType.Success);
        }

        /// <summary>
        /// Renames the specified Favorite folder.
        /// </summary>
        /// <param name="path">The full path to the Favorite folder.</param>
        /// <param name="newName">The new folder name.</param>
        /// <returns>
        /// The operation result.
        /// </returns>
        public OperationResult RenameFolder(string path, string newName)
        {
            // Both checks throw rather than return a failed result, so an empty path or empty new
            // name never reaches the favorites data.
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path");
            }

            if (string.IsNullOrEmpty(newName))
            {
                throw new ArgumentNullException("newName");
            }

            var pathList = path.Split(',').ToList();
            Interop.Adsi.PersistentObjects.IAdmFavoriteObjectContainer rootContainer = AdmFavorites.RootContainer;
            var folder = FindContainer(rootContainer, pathList);
            if (folder == null)
            {
                return new OperationResult(new ItemNotFoundException(Resources.Strings.FavoritesFolderNotExist));
            }

            // The old and new names are compared ignoring case; if they match, for example "docs"
            // renamed to "Docs", nothing is changed or saved and Success is returned.
            if (!StringComparer.OrdinalIgnoreCase.Equals(pathList[pathList.Count - 1], newName))
            {
                // The name clash check runs in the parent folder, where the renamed folder will
                // sit beside its siblings.
                var parentFolderPath = GetParentContainerPath(pathList);
                var parentFolder = FindContainer(rootContainer, parentFolderPath);
                // Another sibling already using newName blocks the rename.
                if (FindChildContainer(parentFolder, newName) != null)
                {
                    return new OperationResult(new InvalidRequestException(Resources.Strings.FavoritesFolderExist));
                }

                try
                {
                    // The name is set inside the try, together with the save, so a COM error from
                    // the save is returned as a failed result.
                    folder.Name = newName;
                    AdmFavorites.RootContainer = rootContainer;
                    AdmFavorites.SetInfo();
                }
                catch (COMException ex)
                {
                    return new OperationResult(Context.AdsiConvert.NormalizeException(ex));
                }
            }

            return new OperationResult(OperationResultType.Success);
        }

        /// <summary>
        /// Gets the favorites.
        /// </summary>
        /// <returns>A set of favorites IDs.</returns>
        public HashSet<Guid> GetFavorites()
        {
            // A set is used, so an id stored in several folders is reported only once.
            var favorites = new HashSet<Guid>();
            AddObjectsFromContainer(favorites, AdmFavorites.RootContainer);
            return favorites;
        }

        /// <summary>
        /// Adds the specified object to Favorites.
        /// </summary>
        /// <param name="id">The object identifier.</param>
        /// <param name="name">The object name.</param>
        /// <param name="destinationPath">The full path to the destination folder. Empty if root folder.</param>
        /// <returns>The operation result.</returns>
        public OperationResult AddToFavorites(Guid id, string name, string destinationPath)
        {
            // The whole body sits in the try, so a COM error while building the entry, walking the
            // tree or saving becomes a failed result.
            try
            {
                var favoriteObject = new AdmFavoriteObject();
                // Ids are stored as Guid.ToByteArray bytes; the lookup helpers compare against
                // this layout and AddObjectsFromContainer turns it back into a Guid.
                favoriteObject.Id = id.ToByteArray();
                favoriteObject.Name = name;

                var rootContainer = AdmFavorites.RootContainer;
                IList<string> destinationPathList = string.IsNullOrEmpty(destinationPath) ? null : destinationPath.Split(',').ToList();
                // A null or empty destinationPath adds the entry to the root folder.
                var destinationContainer = (destinationPathList == null) ? rootContainer : FindContainer(rootContainer, destinationPathList);
                if (destinationContainer == null)
                {
                    return new OperationResult(new ItemNotFoundException(Resources.Strings.FavoritesFolderNotExist));
                }

                // The entry is appended at the end of the destination folder's objects before the
                // root is assigned back and saved.
                destinationContainer.Objects.Add(favoriteObject);
                AdmFavorites.RootContainer = rootContainer;
                AdmFavorites.SetInfo();
            }
            catch (COMException ex)
            {
                return new OperationResult(Context.AdsiConvert.NormalizeException(ex));
            }

            return new OperationResult(OperationResultType.Success);
        }

        /// <summary>
        /// Removes the specified object from Favorites.
        /// </summary>
        /// <param name="id">The object identifier.</param>
        /// <returns>The operation result.</returns>
        public OperationResult RemoveFromFavorites(Guid id)
        {
            try
            {
                var rootContainer = AdmFavorites.RootContainer;
                // Only the first match in depth-first order is removed, and the data is saved only
                // when something was removed; otherwise a not-found result is returned without
                // saving.
                if (RemoveObjectFromContainer(rootContainer, id))
                {
                    AdmFavorites.RootContainer = rootContainer;
                    AdmFavorites.SetInfo();
                }
                else
                {
                    return new OperationResult(new ItemNotFoundException(Resources.Strings.FavoritesObjectNotExist));
                }
            }
            catch (COMException ex)
            {
                return new OperationResult(Context.AdsiConvert.NormalizeException(ex));
            }

            return new OperationResult(OperationResultType.Success);
        }
        #endregion

        /// <summary>
        /// Gets the wrapped IAdmFavorites object.
        /// </summary>
        public Interop.Adsi.PersistentObjects.IAdmFavorites AdmFavorites
        {
            get
            {
                // The favorites object is read from the adaptee once and cached; later calls get
                // the same object, including any RootContainer assigned earlier.
                if(admFavorites == null)
                {
                    admFavorites = Adaptee.Favorites;
                }
                return admFavorites;
            }
        }

        #region private helpers

        private void AddObjectsFromContainer(HashSet<Guid> items, Interop.Adsi.PersistentObjects.IAdmFavoriteObjectContainer container)
        {
            // Depth first: a container's own objects are added before its child folders are
            // visited recursively.
            foreach (Interop.Adsi.PersistentObjects.IAdmFavoriteObject adsiObject in container.Objects)
            {
                // The stored Id is cast to a byte array and turned back into a Guid; the Guid
                // constructor throws ArgumentException unless the array holds exactly 16 bytes.
                items.Add(new Guid((byte[])adsiObject.Id));
            }

            foreach (Interop.Adsi.PersistentObjects.IAdmFavoriteObjectContainer childContainer in container.ChildContainers)
            {
                AddObjectsFromContainer(items, childContainer);
            }
        }

        private bool RemoveObjectFromContainer(Interop.Adsi.PersistentObjects.IAdmFavoriteObjectContainer container, Guid id)
        {
            // The container's own objects are checked before its children, and the method returns
            // after the first removal, so only one entry is removed even if the id appears more
            // than once.
            for (int i = 0; i < container.Objects.Count; i++)
            {
                Interop.Adsi.PersistentObjects.IAdmFavoriteObject adsiObject = container.Objects.GetItem(i);

                // A comparer result of 0 means the stored bytes equal the id's bytes.
                if (ByteArrayComparer.Default.Compare(id.ToByteArray(), (byte[])adsiObject.Id) == 0)
                {
                    container.Objects.RemoveAt(i);
                    return true;
                }
            }

            foreach (Interop.Adsi.PersistentObjects.IAdmFavoriteObjectContainer childContainer in container.ChildContainers)
            {
                if (RemoveObjectFromContainer(childContainer, id))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// An empty path leaves the loop unused and returns the root itself, which is how
        /// GetParentContainerPath results for top-level folders resolve.
        /// </summary>
        private static Interop.Adsi.PersistentObjects.IAdmFavoriteObjectContainer FindContainer(Interop.Adsi.PersistentObjects.IAdmFavoriteObjectContainer rootContainer, IList<string> path)
        {
            if(rootContainer == null)
            {
                throw new ArgumentNullException("rootContainer");
            }
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            Interop.Adsi.PersistentObjects.IAdmFavoriteObjectContainer targetContainer = rootContainer;
            foreach (var item in path)
            {
                try
                {
                    // A missing name surfaces from GetItem as KeyNotFoundException, which is
                    // turned into a null result so callers can report a missing folder.
                    targetContainer = targetContainer.ChildContainers.GetItem(item);
                }
                catch (KeyNotFoundException)
                {
                    return null;
                }
            }
            
            return targetContainer;
        }

        /// <summary>
        /// Looks only one level deep and follows the same null-on-missing rule as FindContainer.
        /// </summary>
        private static Interop.Adsi.PersistentObjects.IAdmFavoriteObjectContainer FindChildContainer(Interop.Adsi.PersistentObjects.IAdmFavoriteObjectContainer parentContainer, string childContainerName)
        {
            try
            {
                return parentContainer.ChildContainers.GetItem(childContainerName);
            }
            catch (KeyNotFoundException)
            {
                return null;
            }
        }

        /// <summary>
        /// Searches in the same order as RemoveObjectFromContainer: own objects first, then each
        /// child folder recursively.
        /// </summary>
        private Interop.Adsi.PersistentObjects.IAdmFavoriteObjectContainer FindObjectParentContainer(Interop.Adsi.PersistentObjects.IAdmFavoriteObjectContainer container, byte[] id)
        {
            for (int i = 0; i < container.Objects.Count; i++)
            {
                Interop.Adsi.PersistentObjects.IAdmFavoriteObject adsiObject = container.Objects.GetItem(i);

                if (ByteArrayComparer.Default.Compare(id, (byte[])adsiObject.Id) == 0)
                {
                    return container;
                }
            }

            foreach (Interop.Adsi.PersistentObjects.IAdmFavoriteObjectContainer childContainer in container.ChildContainers)
            {
                var result = FindObjectParentContainer(childContainer, id);
                if (result != null)
                    return result;
            }

            return null;
        }

        /// <summary>
        /// Looks only at the container's direct objects; when nothing matches it returns null and
        /// sets index to -1.
        /// </summary>
        private static Interop.Adsi.PersistentObjects.IAdmFavoriteObject FindChildObject(Interop.Adsi.PersistentObjects.IAdmFavoriteObjectContainer container, byte[] id, out int index)
        {
            for (int i = 0; i < container.Objects.Count; i++)
            {
                Interop.Adsi.PersistentObjects.IAdmFavoriteObject adsiObject = container.Objects.GetItem(i);

                if (ByteArrayComparer.Default.Compare((byte[])adsiObject.Id, id) == 0)
                {
                    index = i;
                    return adsiObject;
                }
            }

            index = -1;
            return null;
        }

        /// <summary>
        /// Works on a copy, so the caller's list is left unchanged. The input must hold at least
        /// one name, or RemoveAt(-1) throws ArgumentOutOfRangeException; callers only pass lists
        /// split from non-empty paths.
        /// </summary>
        private static IList<string> GetParentContainerPath(IList<string> childContainerPath)
        {
            var parentContainerPath = new List<string>(childContainerPath);
            parentContainerPath.RemoveAt(parentContainerPath.Count - 1);
            return parentContainerPath;
        }

        /// <summary>
        /// targetContainer is passed by ref so the favorites object can replace it; rootContainer
        /// is used only to store pending changes.
        /// </summary>
        private void FetchProperties(
            ref Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IAdmFavoriteObjectContainer rootContainer, 
            ref Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IAdmFavoriteObjectContainer targetContainer,
            string[] propertiesToFetch)
        {
            // Properties are fetched only for the target container that the caller is about to
            // read.
            var fetchPropertiesStatus = AdmFavorites.FetchProperties(ref targetContainer, propertiesToFetch);

            // When the fetch reports pending changes, the root is stored at once; a COM failure
            // there is logged as a warning and not thrown, so the read still goes ahead.
            if (fetchPropertiesStatus == Interop.Adsi.PersistentObjects.ADM_FETCHPROPERTIESSTATUS_ENUM.ADM_FETCHPROPERTIESSTATUS_CHANGES_ARE_PENDING)
            {
                try
                {
                    AdmFavorites.RootContainer = rootContainer;
                    AdmFavorites.SetInfo();
                }
                catch(COMException ex)
                {
                    // The warning names the owning object by its display-formatted DN.
                    string message = Daldalio.Adaxes.Utils.ExceptionHelper.FormatMessage("Failed to update favorites for '{0}'.", Context.FormatUtils.ToDisplayString(new Ldap.DN(this.GetObjectDN()), true));
                    Context.Logger.Warning(message, ex);
                }
            }
        }

        #endregion
    }
}
