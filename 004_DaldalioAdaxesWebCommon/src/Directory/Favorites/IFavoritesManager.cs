using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Core.ListItems;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Common.Directory.Favorites
{
    /// <summary>
    /// Provides access to the Adaxes favorites manager.
    /// </summary>
    public interface IFavoritesManager
    {
        /// <summary>
        /// Gets the full content of a specified folder
        /// </summary>
        /// <param name="path">Path separated by a '\' symbol.</param>
        /// <returns>Folder content (object)</returns>
        FavoritesFolderContent GetFolderContent(string path);

        /// <summary>
        /// Initializes all list items in a specified folder and all folders that are placed in it.
        /// </summary>
        /// <param name="folderPath">Path of the folder to be initialized</param>
        /// <param name="listItemsBuilder">List items builder.</param>
        void InitListItems(string folderPath, IAdmListItemsBuilderWrapper listItemsBuilder);

        /// <summary>
        /// Tries to create folder in the specified location
        /// </summary>
        /// <param name="parentPath">Parent folder path. If null or empty, use Root location</param>
        /// <param name="name">Name of the new folder</param>
        /// <returns>Result of request</returns>
        OperationResult CreateFolder(string parentPath, string name);

        /// <summary>
        /// Tries to remove folder in the specified location
        /// </summary>
        /// <param name="path">Path of the folder to remove. If null or empty, use Root location</param>
        /// <returns>Result of request</returns>
        OperationResult RemoveFolder(string path);

        /// <summary>
        /// Tries to move folder from the specified to the new location.
        /// </summary>
        /// <param name="destinationPath">Folder path, that will be moved in specified destination</param>
        /// <param name="targetPath">Path of the folder, where 'destinationPath' should be moved in</param>
        /// <returns>Result of request</returns> 
        OperationResult MoveFolder(string destinationPath, string targetPath);

        /// <summary>
        /// Tries to move directory object to the new favorites folder.
        /// </summary>
        /// <param name="destinationPath">Folder path, that will be moved in specified destination</param>
        /// <param name="id">Id of the favorite object to be moved</param>
        /// <returns>Result of request</returns> 
        OperationResult MoveObject(string destinationPath, Guid id);
       
        /// <summary>
        /// Tries to rename folder in the specified location.
        /// </summary>
        /// <param name="path">Folder path, that will be renamed</param>
        /// <param name="newName">New name of the folder</param>
        /// <returns>Result of request</returns>
        OperationResult RenameFolder(string path, string newName);

        /// <summary>
        /// Returns all objects, that are in favorites
        /// </summary>
        /// <returns>List of objects, that are in favorites</returns>
        HashSet<Guid> GetFavorites();
        
        /// <summary>
        /// Adds directory object in specified location
        /// </summary>
        /// <param name="id">Object, that will be added to the favorites</param>
        /// <param name="name">New object name</param>
        /// <param name="destinationPath">Folder path, that will contain an object after the operation completion</param>
        /// <returns>Result of request</returns>
        OperationResult AddToFavorites(Guid id, string name, string destinationPath);

        /// <summary>
        /// Removes all objects with the specified id from favorites
        /// </summary>
        /// <param name="id">Object, that will be deleted from the favorites</param>
        /// <returns>Result of request</returns>
        OperationResult RemoveFromFavorites(Guid id);
    }
}
