using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Favorites.Dto;


namespace Daldalio.Adaxes.Web.Core.Favorites
{
    /// <summary>
    /// Per-user favorites held as a tree of folders and shortcuts, with a null parent meaning the
    /// root.
    /// </summary>
    public interface IFavoritesAccessor
    {
        /// <remarks>
        /// Must be called before FavoritesHolder's other APIs to initialize holder's state.
        /// </remarks>
        void LoadData(bool fetchObjectProps, FavoritesStorageId storageId);

        /// <remarks>
        /// LoadData must be called first to initialize holder's state.
        /// </remarks>
        FavoritesDto GetFavorites();
        /// <remarks>
        /// LoadData must be called first to initialize holder's state.
        /// </remarks>
        void UpdateFavorites(string lastFolderId, SetFolderContentDto rootContent);


        /// <remarks>
        /// LoadData must be called first to initialize holder's state.
        /// 'parentId' = null indicates the root folder.
        /// </remarks>
        void AddObjects(DirectoryObjectKey[] objectIds, string parentId);

        /// <remarks>
        /// LoadData must be called first to initialize holder's state.
        /// If 'ids' is empty all folders/shortcuts are removed.
        /// </remarks>
        void Remove(string[] ids);


        /// <summary>
        /// Creates new folder.
        /// </summary>
        /// <param name="id">New folder Id.</param>
        /// <param name="parentId">Id of folder where new one to added. Root folder is when null.</param>
        void AddFolder(string id, string name, string parentId);

        /// <summary>
        /// Applies only the changes described in the changes object.
        /// </summary>
        void UpdateFolder(string id, UpdateFolderChangesDto changes);

        /// <summary>
        /// A null newParentId moves the items to the root, as with the other parent ids here.
        /// </summary>
        void MoveToFolder(string[] ids, string newParentId);
    }
}
