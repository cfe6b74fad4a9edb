using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.OperationExecution;


namespace Daldalio.Adaxes.Web.Core.Directory.UserFavorites
{
    /// <summary>
    /// Provides methods for managing the users' favorites
    /// </summary>
    public interface IUserFavoriteOps
    {
        /// <summary>
        /// Paths name folders in the user's favorites store.
        /// </summary>
        FavoritesFolderContent GetFolderContent(string path);
        /// <summary>
        /// Fills the supplied builder instead of returning a list; only the requested properties
        /// are fetched.
        /// </summary>
        void InitListItems(string folderPath, string[] propertiesToFetch, IListItemsBuilder listItemsBuilder);

        /// <summary>
        /// Creates a new empty folder in the users' favorites storage.
        /// </summary>
        OperationResult CreateFolder(string parentPath, string name);

        /// <summary>
        /// Removes the specified folder from the users' favorites storage.
        /// </summary>
        OperationResult RemoveFolder(string path);

        /// <summary>
        /// Moves the folder containing the item with the specified ID to the new location.
        /// </summary>
        OperationResult MoveFolder(string destinationPath, string targetPath);

        /// <summary>
        /// Moves a single favorite object, given by its GUID, into the destination folder.
        /// </summary>
        OperationResult MoveObject(string destinationPath, Guid id);

        /// <summary>
        /// Changes the name of the specified folder in the users' favorites storage.
        /// </summary>
        OperationResult RenameFolder(string path, string newName);

        /// <summary>
        /// A set so that checking whether an object is a favorite is quick and free of duplicates.
        /// </summary>
        HashSet<Guid> GetFavorites();

        /// <summary>
        /// Adds the directory object with the specified ID to the users' favorites.
        /// </summary>
        OperationResult AddToFavorites(Guid id, string name, string destinationPath);
        
        /// <summary>
        /// Removes the directory object with the specified ID from the users' favorites.
        /// </summary>
        OperationResult RemoveFromFavorites(Guid id);
    }
}
