/*
 * Drives the favorites view of a directory object grid. Folders form a tree of favorite containers
 * under the current user's root container, and the view's CurrentContainerPath names the folder
 * being shown. Each action reads the root from the user's Favorites and resolves folders by path
 * with FavoritesUtils.FindContainer. It then changes the tree in memory, assigns the root back and
 * calls SetInfo, turning a COMException into a displayed result. The view is refreshed either
 * through DisplayContainer with a new path or through DataBindFavoritesGrid, which turns the
 * current folder's subfolders and saved objects into grid rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.Resources;

using OperationResult = Daldalio.Adaxes.Web.Common.OperationResult;
using OperationResultType = Daldalio.Adaxes.Web.Common.OperationResultType;

namespace Daldalio.Adaxes.Web.Profile
{
    /// <summary>
    /// Presenter for <see cref="IFavoritesControl"/>.
    /// </summary>
    public class FavoritesControlPresenter : DirectoryObjectGridPresenter
    {
        /// <summary>
        /// Name of a specialized attribute that contains a path to a
        /// favorite folder.
        /// </summary>
        /// <remarks>
        /// The attribute value has a type of <see cref="List{String}"/>.
        /// When the attribute is converted to a string, the convertion
        /// is performed by the <see cref="FavoritesUtils.ConvertContainerPathToString"/>
        /// algorithm.
        /// </remarks>
        public const string FavoriteContainerPathAttributeName =
            "adm-FavoriteContainerPath";

        /// <summary>
        /// An <see cref="DirectoryObjectInfo.Type"/> of a grid row
        /// that contains a favorite folder.
        /// </summary>
        public const string FavoriteContainerType = "adm-FavoriteContainer";

        /// <summary>
        /// Creates a new instance of the <see cref="FavoritesControlPresenter"/>
        /// class.
        /// </summary>
        /// <param name="view">A view to interact with.</param>
        public FavoritesControlPresenter(IFavoritesControl view)
            : base(view)
        {
        }

        /// <summary>
        /// Creates a new child favorite container of the current
        /// favorite container. Redisplays the current container.
        /// </summary>
        /// <param name="containerName">A name of a new child container.</param>
        public void AddContainer(string containerName)
        {
            // The favorites tree is read from the current user's directory object, cast to
            // IAdmUser.
            IFavoritesControl control = (IFavoritesControl)View;
            IAdmTop admTop = control.ExecutionContext.CurrentUser.
                AdmObject;
            IAdmUser admUser = (IAdmUser)admTop;

            // The root is read fresh on every action. This presenter keeps no fields, so each
            // action works only on what the user object returns now.
            IAdmFavoriteObjectContainer rootContainer =
                admUser.Favorites.RootContainer;
            IAdmFavoriteObjectContainer currentContainer =
                FavoritesUtils.FindContainer(rootContainer,
                control.CurrentContainerPath);

            // If the current path no longer resolves, an error is shown and the view is sent to
            // the root (an empty path) without adding anything.
            if (currentContainer == null)
            {
                OperationResult result = new OperationResult(
                    ProfileStrings.FavoritesFolderNotExist,
                    OperationResultType.Error);
                control.DisplayResult(result);

                control.DisplayContainer(new string[0]);

                return;
            }

            // A folder that already has a child with this name is rejected before any change is
            // made.
            if (FindChildContainer(currentContainer,
                containerName) != null)
            {
                OperationResult result = new OperationResult(
                    ProfileStrings.FavoritesFolderExist,
                    OperationResultType.Error);
                control.DisplayResult(result);

                return;
            }

            IAdmFavoriteObjectContainer newContainer =
                new AdmFavoriteObjectContainer();
            newContainer.Name = containerName;
            currentContainer.ChildContainers.Add(newContainer);

            // The changed tree is assigned back to Favorites before SetInfo writes it. Every
            // mutating action in this class ends with the same assign-then-SetInfo pair.
            admUser.Favorites.RootContainer = rootContainer;

            // Whether the save succeeds or fails, the result is shown and the current folder is
            // then redisplayed.
            try
            {
                admUser.Favorites.SetInfo();

                OperationResult result = new OperationResult(
                    Strings.OperationSucceed,
                    OperationResultType.Success);
                control.DisplayResult(result);
            }
            catch (COMException e)
            {
                OperationResult result = new OperationResult(
                    e, null);
                control.DisplayResult(result);
            }

            control.DisplayContainer(control.CurrentContainerPath);
        }

        public override void AddObjectsToBasket()
        {
            // The base action runs first, then the grid is rebound from the current favorites
            // folder.
            base.AddObjectsToBasket();

            DataBindFavoritesGrid();
        }

        public override void ChangeVisibleColumns()
        {
            // Rebinding after the column change fetches the rows again with the view's current
            // PropertiesToLoad.
            base.ChangeVisibleColumns();

            DataBindFavoritesGrid();
        }

        /// <summary>
        /// Deletes the current favorite folder with its nested favorites
        /// from the <b>My Favorites</b> container.
        /// Displays the <b>My Favorites</b> container.
        /// </summary>
        public void DeleteCurrentContainer()
        {
            IFavoritesControl control = (IFavoritesControl)View;
            IAdmTop admTop = control.ExecutionContext.CurrentUser.AdmObject;
            IAdmUser admUser = (IAdmUser)admTop;

            IAdmFavoriteObjectContainer rootContainer =
                admUser.Favorites.RootContainer;

            // An empty path is the root folder, which can't be deleted. The grid is rebound so the
            // view still shows its rows.
            if (control.CurrentContainerPath.Count == 0)
            {
                OperationResult result = new OperationResult(
                    ProfileStrings.RootFolderCanNotBeDeleted,
                    OperationResultType.Error);
                control.DisplayResult(result);

                DataBindFavoritesGrid();

                return;
            }

            IAdmFavoriteObjectContainer currentContainer =
                FavoritesUtils.FindContainer(rootContainer,
                control.CurrentContainerPath);

            // If the folder is already gone from the tree, the view returns to the root and is
            // rebound.
            if (currentContainer == null)
            {
                OperationResult result = new OperationResult(
                    ProfileStrings.FavoritesFolderNotExist,
                    OperationResultType.Error);
                control.DisplayResult(result);

                control.DisplayContainer(new string[0]);

                DataBindFavoritesGrid();

                return;
            }

            // The parent path drops the last name. Deleting A, B therefore removes B from A and,
            // on success, moves the view to A.
            IList<string> parentContainerPath =
                GetParentContainerPath(control.CurrentContainerPath);
            IAdmFavoriteObjectContainer parentContainer =
                FavoritesUtils.FindContainer(rootContainer,
                parentContainerPath);

            // Removal is by name from the parent, and it takes the folder's nested folders and
            // favorites with it.
            parentContainer.ChildContainers.Remove(currentContainer.Name);

            try
            {
                admUser.Favorites.RootContainer = rootContainer;
                admUser.Favorites.SetInfo();

                OperationResult result = new OperationResult(
                    Strings.OperationSucceed,
                    OperationResultType.Success);
                control.DisplayResult(result);
            }
            catch (COMException e)
            {
                OperationResult result = new OperationResult(
                    e, null);
                control.DisplayResult(result);

                // After a failed save the view stays on the deleted folder's path and is rebound.
                // Navigation to the parent happens only after a successful save.
                DataBindFavoritesGrid();

                return;
            }

            control.DisplayContainer(parentContainerPath);
        }

        /// <summary>
        /// Handles each selected row by its type. Folder rows and UnavailableObjectType rows are
        /// removed from the favorites tree only. Any other row first goes through DeleteObject and
        /// is dropped from favorites unless that returned an error. The tree is saved once at the
        /// end if anything changed. Example: with folder F, object U whose deletion fails, and
        /// unavailable row X selected, F and X leave the favorites, U stays, and U's error is
        /// shown.
        /// </summary>
        public override void DeleteObjects()
        {
            IFavoritesControl control = (IFavoritesControl)View;
            IAdmTop admTop = control.ExecutionContext.CurrentUser.AdmObject;
            IAdmUser admUser = (IAdmUser)admTop;

            IAdmFavoriteObjectContainer rootContainer =
                admUser.Favorites.RootContainer;
            IAdmFavoriteObjectContainer currentContainer =
                FavoritesUtils.FindContainer(
                rootContainer,
                control.CurrentContainerPath);

            if (currentContainer == null)
            {
                OperationResult result = new OperationResult(
                    ProfileStrings.FavoritesFolderNotExist,
                    OperationResultType.Error);
                control.DisplayResult(result);

                DataBindFavoritesGrid();

                return;
            }

            ICollection<DirectoryObjectInfo> objectsToDelete =
                control.FetchSelectedObjects();

            // With nothing selected there is nothing to change, so only the grid is rebound.
            if (objectsToDelete.Count == 0)
            {
                DataBindFavoritesGrid();

                return;
            }

            List<OperationResult> operationResults =
                new List<OperationResult>(objectsToDelete.Count);
            // Records whether the in-memory tree changed, so SetInfo runs at most once and not at
            // all when nothing was removed.
            bool saveFavorites = false;

            foreach (DirectoryObjectInfo objectToDelete in objectsToDelete)
            {
                // Row types are compared ordinally and case-insensitively with the
                // FavoriteContainerType that DataBindFavoritesGrid gives folder rows.
                if (StringComparer.OrdinalIgnoreCase.Equals(
                    objectToDelete.Type, FavoriteContainerType))
                {
                    RemoveFavoritesChildContainer(currentContainer,
                        objectToDelete);

                    saveFavorites = true;
                }
                else
                {
                    if (StringComparer.OrdinalIgnoreCase.Equals(
                        objectToDelete.Type, UnavailableObjectType) == false)
                    {
                        OperationResult result = DeleteObject(objectToDelete);
                        operationResults.Add(result);

                        if (result.ResultType ==
                            OperationResultType.Error)
                        {
                            // A failed directory deletion skips the favorites removal, so the
                            // entry stays listed alongside its error.
                            continue;
                        }
                    }

                    RemoveFavoriteChildObject(currentContainer,
                        objectToDelete);

                    saveFavorites = true;
                }
            }

            if (saveFavorites)
            {
                try
                {
                    admUser.Favorites.RootContainer = rootContainer;
                    admUser.Favorites.SetInfo();
                }
                catch (COMException e)
                {
                    // A failed save is added to the per-object results, labelled with the
                    // UpdateFavorites text, and shown together with them.
                    operationResults.Add(new OperationResult(
                        Strings.UpdateFavorites,
                        e, null));
                }
            }

            DisplayOperationsResult(operationResults);

            DataBindFavoritesGrid();
        }

        /// <summary>
        /// When called initializes the current favorite object container
        /// to the <b>My Favorites</b> container. Displays the current container.
        /// Implements the <b>Page_Load</b> life-cycle method.
        /// </summary>
        public override void Load()
        {
            base.Load();

            IFavoritesControl control = (IFavoritesControl)View;

            // Without a user directory object there is no favorites tree to read. The header is
            // set to the root name, the action links and create panel are hidden, an error is
            // shown, and no grid is bound.
            if (View.ExecutionContext.CurrentUser.AdmObject == null)
            {
                control.CurrentContainerName = Strings.MyFavorites;
                control.DisplayActionLinks = false;
                control.DisplayCreateNewPanel = false;

                View.DisplayResult(new OperationResult(
                    Strings.NotAllowedToReadProperties,
                    OperationResultType.Error));

                return;
            }

            // The grid is bound here only on the first request. On a postback, the action handlers
            // in this class rebind or redisplay it themselves.
            if (View.IsPostBack == false)
            {
                DataBindFavoritesGrid();
            }

            // Action links appear only inside a subfolder. Rename, delete and move also reject the
            // root path on their own.
            control.DisplayActionLinks = control.CurrentContainerPath.Count > 0;
        }

        /// <summary>
        /// Moves the current folder to a specified target folder and displays
        /// it.
        /// </summary>
        /// <param name="targetContainerPath">
        /// A path to the target favorite folder.
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// <para><paramref name="targetContainerPath"/> is a <c>null</c> reference.</para>
        /// </exception>
        public void MoveCurrentContainer(IList<string> targetContainerPath)
        {
            // A null target throws before the tree is read.
            if (targetContainerPath == null)
            {
                throw new ArgumentNullException("targetContainerPath");
            }

            IFavoritesControl control = (IFavoritesControl)View;
            IAdmTop admTop = control.ExecutionContext.CurrentUser.AdmObject;
            IAdmUser admUser = (IAdmUser)admTop;

            IAdmFavoriteObjectContainer rootContainer =
                admUser.Favorites.RootContainer;

            string errorMessage;

            // MoveContainer validates the move and changes the tree only when the move is allowed,
            // so a refused move leaves nothing to save.
            if (MoveContainer(rootContainer,
                control.CurrentContainerPath, targetContainerPath,
                out errorMessage) == false)
            {
                OperationResult result = new OperationResult(
                    errorMessage, OperationResultType.Error);
                control.DisplayResult(result);

                DataBindFavoritesGrid();

                return;
            }

            try
            {
                admUser.Favorites.RootContainer = rootContainer;
                admUser.Favorites.SetInfo();

                OperationResult result = new OperationResult(
                    Strings.OperationSucceed,
                    OperationResultType.Success);
                control.DisplayResult(result);
            }
            catch (COMException e)
            {
                OperationResult result = new OperationResult(
                    e, null);
                View.DisplayResult(result);

                DataBindFavoritesGrid();

                return;
            }

            // The target is looked up again after the save. If it can't be found, the view falls
            // back to the root.
            IAdmFavoriteObjectContainer targetContainer =
                FavoritesUtils.FindContainer(rootContainer,
                targetContainerPath);

            if (targetContainer == null)
            {
                control.DisplayContainer(new string[0]);
                DataBindFavoritesGrid();

                return;
            }

            // The moved folder keeps its name, so its new path is the target path plus the last
            // name of the old path: moving A, B into C gives C, B.
            List<string> newCurrentContainerPath =
                new List<string>(targetContainerPath);
            newCurrentContainerPath.Add(
                control.CurrentContainerPath[
                control.CurrentContainerPath.Count - 1]);

            control.DisplayContainer(newCurrentContainerPath);
        }

        /// <summary>
        /// Moves the selected objects to a target favorite container;
        /// reloads the grid.
        /// </summary>
        /// <param name="targetContainerPath">
        /// A Favorites container path.
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// <para><paramref name="targetContainerPath"/> is a <c>null</c> reference.</para>
        /// </exception>
        public void MoveObjectsToContainer(IList<string> targetContainerPath)
        {
            if (targetContainerPath == null)
            {
                throw new ArgumentNullException("targetContainerPath");
            }

            IFavoritesControl control = (IFavoritesControl)View;
            IAdmTop admTop = control.ExecutionContext.CurrentUser.AdmObject;
            IAdmUser admUser = (IAdmUser)admTop;

            IAdmFavoriteObjectContainer rootContainer =
                admUser.Favorites.RootContainer;
            IAdmFavoriteObjectContainer currentContainer =
                FavoritesUtils.FindContainer(rootContainer,
                control.CurrentContainerPath);

            if (currentContainer == null)
            {
                OperationResult result = new OperationResult(
                    ProfileStrings.FavoritesFolderNotExist,
                    OperationResultType.Error);
                control.DisplayResult(result);

                DataBindFavoritesGrid();

                return;
            }

            // Both the current folder and the target folder must resolve before any selected row
            // is examined.
            IAdmFavoriteObjectContainer targetContainer =
                FavoritesUtils.FindContainer(rootContainer, targetContainerPath);

            if (targetContainer == null)
            {
                OperationResult result = new OperationResult(
                    ProfileStrings.FavoritesFolderNotExist,
                    OperationResultType.Error);
                control.DisplayResult(result);

                DataBindFavoritesGrid();

                return;
            }

            ICollection<DirectoryObjectInfo> objectsToMove =
                control.FetchSelectedObjects();

            if (objectsToMove.Count == 0)
            {
                DataBindFavoritesGrid();

                return;
            }

            bool saveFavorites = false;
            List<OperationResult> operationResults =
                new List<OperationResult>();

            foreach (DirectoryObjectInfo objectToMove in objectsToMove)
            {
                // Folder rows are moved as whole subtrees through MoveContainer, using the current
                // path plus the folder's name. A refused move is collected as an error and the
                // loop continues. A folder no longer under the current one is skipped without a
                // message.
                if (StringComparer.OrdinalIgnoreCase.Equals(
                    objectToMove.Type, FavoriteContainerType))
                {
                    // The 'objectToMove' is an adm-FavoriteContainer,
                    // the 'objectToMove.Name' is the container name.
                    IAdmFavoriteObjectContainer containerToMove =
                        FindChildContainer(currentContainer,
                        objectToMove.Name);

                    if (containerToMove != null)
                    {
                        List<string> containerToMovePath =
                            new List<string>(control.CurrentContainerPath);
                        containerToMovePath.Add(containerToMove.Name);

                        string errorMessage;

                        if (MoveContainer(rootContainer,
                            containerToMovePath, targetContainerPath,
                            out errorMessage) == false)
                        {
                            OperationResult result = new OperationResult(
                                errorMessage, OperationResultType.Error);
                            operationResults.Add(result);
                        }
                        else
                        {
                            saveFavorites = true;
                        }
                    }

                    continue;
                }

                // The 'objectToMove' is not an adm-FavoriteContainer, i.e.
                // it is an AdmFavoriteObject object.
                byte[] objectToMoveGuid = (byte[])objectToMove.
                    GetSingleValueProperty("objectGuid");

                if (objectToMoveGuid == null)
                {
                    // The 'objectToMove' is not a  persistent object,
                    // an id of a persistent object can not be null.
                    continue;
                }

                // 'objectToMove' is an AdmFavoriteObject object that
                // represents the relative path to an AD object.
                // Note, the 'objectToMove.Name' is the name of this
                // AdmFavoriteObject object.
                int moveObjectIndex;
                // The first favorite in the current folder with that GUID is removed by index, and
                // the same object is appended to the target's Objects, so it ends up last in the
                // target list.
                IAdmFavoriteObject moveObject = FindChildObject(
                    currentContainer, objectToMoveGuid, out moveObjectIndex);

                if (moveObject != null)
                {
                    currentContainer.Objects.RemoveAt(moveObjectIndex);
                    targetContainer.Objects.Add(moveObject);

                    saveFavorites = true;
                }
            }

            if (saveFavorites)
            {
                try
                {
                    admUser.Favorites.RootContainer = rootContainer;
                    admUser.Favorites.SetInfo();

                    // A success message is added only when no folder move was refused, so a
                    // partial failure shows just its errors.
                    if (operationResults.Count == 0)
                    {
                        operationResults.Add(new OperationResult(
                            Strings.OperationSucceed,
                            OperationResultType.Success));
                    }
                }
                catch (COMException e)
                {
                    operationResults.Add(new OperationResult(
                        e, null));
                }
            }

            // The grid is rebound before any results are shown. When nothing changed and nothing
            // failed, no message appears.
            DataBindFavoritesGrid();

            if (operationResults.Count == 0)
            {
                return;
            }

            DisplayOperationsResult(operationResults);
        }

        /// <summary>
        /// Renames the current favorite container and reloads the grid.
        /// </summary>
        /// <param name="newName">A new name of the current container.</param>
        /// <exception cref="System.ArgumentException">
        /// <para><paramref name="newName"/> is a <c>null</c> string.</para>
        /// <para>-or-</para>
        /// <para><paramref name="newName"/> is an empty string.</para>
        /// </exception>
        public void RenameContainer(string newName)
        {
            // A null or empty name throws before the tree is read.
            ExceptionHelper.ThrowIfNullOrEmpty(newName, "newName");

            IFavoritesControl control = (IFavoritesControl)View;
            IAdmTop admTop = control.ExecutionContext.CurrentUser.AdmObject;
            IAdmUser admUser = (IAdmUser)admTop;

            // The root (an empty path) can't be renamed; the grid is rebound and nothing changes.
            if (control.CurrentContainerPath.Count == 0)
            {
                OperationResult result = new OperationResult(
                    ProfileStrings.RootFolderCanNotBeRenamed,
                    OperationResultType.Error);
                control.DisplayResult(result);

                DataBindFavoritesGrid();

                return;
            }

            IAdmFavoriteObjectContainer rootContainer =
                admUser.Favorites.RootContainer;
            IAdmFavoriteObjectContainer currentContainer =
                FavoritesUtils.FindContainer(rootContainer,
                control.CurrentContainerPath);

            if (currentContainer == null)
            {
                OperationResult result = new OperationResult(
                    ProfileStrings.FavoritesFolderNotExist,
                    OperationResultType.Error);
                control.DisplayResult(result);

                control.DisplayContainer(new string[0]);

                return;
            }

            // A name that is equal ignoring case counts as unchanged, and nothing is saved.
            // Renaming Docs to DOCS therefore only rebinds the grid.
            if (StringComparer.OrdinalIgnoreCase.Equals(
                currentContainer.Name, newName))
            {
                DataBindFavoritesGrid();

                return;
            }

            IList<string> parentContainerPath =
                GetParentContainerPath(control.CurrentContainerPath);
            IAdmFavoriteObjectContainer parentContainer =
                FavoritesUtils.FindContainer(
                rootContainer, parentContainerPath);

            // Because a same-name rename has already returned, any child of the parent found under
            // newName is a different folder, and it blocks the rename.
            if (FindChildContainer(parentContainer, newName) != null)
            {
                OperationResult result = new OperationResult(
                    ProfileStrings.FavoritesFolderExist,
                    OperationResultType.Error);
                control.DisplayResult(result);

                DataBindFavoritesGrid();

                return;
            }

            // Only the name changes in memory; the folder's children and favorites stay under it.
            currentContainer.Name = newName;

            try
            {
                admUser.Favorites.RootContainer = rootContainer;
                admUser.Favorites.SetInfo();

                OperationResult result = new OperationResult(
                    Strings.OperationSucceed,
                    OperationResultType.Success);
                control.DisplayResult(result);
            }
            catch (COMException e)
            {
                OperationResult result = new OperationResult(
                    e, null);
                control.DisplayResult(result);

                DataBindFavoritesGrid();

                return;
            }

            // The new path replaces the last name: renaming A, Old to New gives A, New. The view
            // is pointed at that path and the grid is then rebound.
            List<string> newCurrentContainerPath = new List<string>(parentContainerPath);
            newCurrentContainerPath.Add(currentContainer.Name);

            control.DisplayContainer(newCurrentContainerPath);
            DataBindFavoritesGrid();
        }

        /// <summary>
        /// Loads the current favorites container and "data binds" the grid
        /// with its child favorite containers and objects.
        /// </summary>
        private void DataBindFavoritesGrid()
        {
            IFavoritesControl control = (IFavoritesControl)View;
            IAdmUser user = (IAdmUser)control.ExecutionContext.CurrentUser.
                AdmObject;
            IAdmFavoriteObjectContainer rootContainer =
                user.Favorites.RootContainer;
            IAdmFavoriteObjectContainer container =
                FavoritesUtils.FindContainer(rootContainer,
                control.CurrentContainerPath);

            // A stale current path shows an error and sends the view to the root without binding
            // any rows.
            if (container == null)
            {
                OperationResult result = new OperationResult(
                    ProfileStrings.FavoritesFolderNotExist,
                    OperationResultType.Error);
                control.DisplayResult(result);

                control.DisplayContainer(new string[0]);

                return;
            }
            
            // The root is titled with the MyFavorites text; any other folder shows its own name.
            if (control.CurrentContainerPath.Count == 0)
            {
                control.CurrentContainerName = Strings.MyFavorites;
            }
            else
            {
                control.CurrentContainerName = container.Name;
            }

            // The view's property names are copied into an array for FetchProperties. The folder
            // is passed by ref, so the loops below read whatever object the call leaves in the
            // variable.
            ICollection<string> propertiesToLoad = control.PropertiesToLoad;
            string[] propertiesToLoadArray = new string[propertiesToLoad.Count];
            propertiesToLoad.CopyTo(propertiesToLoadArray, 0);
            user.Favorites.FetchProperties(ref container, propertiesToLoadArray);

            List<DirectoryObjectInfo> objectsInfo = new List<DirectoryObjectInfo>();

            // Subfolders come first in the grid. Each is a row of FavoriteContainerType with no
            // AdsPath, the folder's name, and its full path from the root under
            // FavoriteContainerPathAttributeName, for example A, B for child B of folder A.
            for (int i = 0; i < container.ChildContainers.Count; i++)
            {
                IAdmFavoriteObjectContainer childContainer =
                    container.ChildContainers.GetItem(i);

                List<string> childContainerPath = new List<string>(
                    control.CurrentContainerPath);
                childContainerPath.Add(childContainer.Name);

                DirectoryObjectInfo childContainerInfo =
                    new DirectoryObjectInfo((AdsPath)null,
                    FavoriteContainerType, childContainer.Name, (string)null);
                childContainerInfo[FavoriteContainerPathAttributeName] =
                    childContainerPath;
                objectsInfo.Add(childContainerInfo);
            }

            for (int i = 0; i < container.Objects.Count; i++)
            {
                IAdmFavoriteObject childObject = container.Objects.GetItem(i);
                DirectoryObjectInfo childObjectInfo;

                // A favorite with a search result becomes a normal directory row. Without one, it
                // becomes an UnavailableObjectType row that keeps the favorite's name and stores
                // its Id under objectGuid. Delete and move read that objectGuid back through
                // GetSingleValueProperty.
                if (childObject.SearchResult != null)
                {
                    childObjectInfo = DirectoryObjectInfo.CreateFromSearchResult(
                        new AdmSearchResult(childObject.SearchResult));
                }
                else
                {
                    childObjectInfo = new DirectoryObjectInfo((AdsPath)null,
                        UnavailableObjectType, childObject.Name, (string)null);
                    childObjectInfo["objectGuid"] = new ArrayList();
                    childObjectInfo["objectGuid"].Add(childObject.Id);
                }

                objectsInfo.Add(childObjectInfo);
            }

            control.DataBind(objectsInfo);
        }

        /// <summary>
        /// Returns the path of a given container's parent.
        /// </summary>
        /// <param name="childContainerPath">A child container path.</param>
        /// <returns>The path of a given container's parent.</returns>
        /// <exception cref="System.ArgumentException"><para>
        /// <paramref name="childContainerPath"/> is empty.
        /// </para></exception>
        private static IList<string> GetParentContainerPath(
            IList<string> childContainerPath)
        {
            // Works on a copy, so the caller's path is left unchanged. An empty path makes
            // RemoveAt(-1) throw ArgumentOutOfRangeException, which derives from
            // ArgumentException.
            List<string> parentContainerPath = new List<string>(
                childContainerPath);
            parentContainerPath.RemoveAt(parentContainerPath.Count - 1);

            return parentContainerPath;
        }

        /// <summary>
        /// Get a specified child container form the specified parent container.
        /// </summary>
        /// <param name="parentContainer">
        /// The specified parent container.
        /// </param>
        /// <param name="childContainerName">
        /// The name of the specified child container.
        /// </param>
        /// <returns>
        /// The specified child container object. If the specified child container
        /// can not be found, it is returned <c>null</c>.
        /// </returns>
        /// <remarks>
        /// Returns the direct child container named <paramref name="childContainerName"/>.
        /// </remarks>
        private static IAdmFavoriteObjectContainer FindChildContainer(
            IAdmFavoriteObjectContainer parentContainer, string childContainerName)
        {
            // GetItem signals a missing name with KeyNotFoundException, which is turned into null.
            // Callers test that null for existence and for name clashes.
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
        /// Get a specified child object form the specified parent container.
        /// </summary>
        /// <param name="parentContainer">
        /// The specified parent container.
        /// </param>
        /// <param name="objectGuid">
        /// Specifies the GUID of an AD object.
        /// </param>
        /// <param name="index">
        /// The index of the specified child AdmFavoriteObject in the
        /// <see cref="IAdmFavoriteObjectContainer.Objects"/>.
        /// If the return value is <c>null</c>, the value contains -1.
        /// </param>
        /// <returns>
        /// A specified child object object that is a direct child of the
        /// specified parent container and points to an AD object with a given
        /// GUID. If the specified object can not be found, it is returned
        /// <c>null</c>.
        /// </returns>
        /// <remarks>
        /// This method returns a direct child object that represents an
        /// <b>adm-FavoriteObject</b> node that references an AD object
        /// with the <paramref name="objectGuid"/> GUID.
        /// </remarks>
        private static IAdmFavoriteObject FindChildObject(
            IAdmFavoriteObjectContainer parentContainer, byte[] objectGuid,
            out int index)
        {
            // Scans Objects in order and compares each Id with objectGuid byte by byte through
            // ByteArrayComparer. The first match wins and its position goes to index; no match
            // leaves index at -1.
            for (int i = 0; i < parentContainer.Objects.Count; i++)
            {
                IAdmFavoriteObject childObject = parentContainer.Objects.
                    GetItem(i);

                if (ByteArrayComparer.Default.Compare((byte[])childObject.Id,
                    objectGuid) == 0)
                {
                    index = i;

                    return childObject;
                }
            }

            index = -1;

            return null;
        }

        /// <summary>
        /// Checks a folder move and, if it is allowed, performs it on the in-memory tree only; the
        /// caller saves. It refuses, with a message for the view, the root, a moved folder or
        /// target that doesn't resolve, a target that already holds a child of the same name, and a
        /// target inside the moved folder.
        /// </summary>
        private static bool MoveContainer(
            IAdmFavoriteObjectContainer rootContainer,
            IList<string> containerToMovePath, IList<string> targetContainerPath,
            out string errorMessage)
        {
            if (containerToMovePath.Count == 0)
            {
                errorMessage = ProfileStrings.RootFolderCanNotBeMoved;

                return false;
            }

            IAdmFavoriteObjectContainer containerToMove =
                FavoritesUtils.FindContainer(rootContainer, containerToMovePath);

            if (containerToMove == null)
            {
                errorMessage = ProfileStrings.FavoritesFolderNotExist;

                return false;
            }

            IAdmFavoriteObjectContainer targetContainer =
                FavoritesUtils.FindContainer(rootContainer, targetContainerPath);

            if (targetContainer == null)
            {
                errorMessage = ProfileStrings.FavoritesFolderNotExist;

                return false;
            }

            // The name clash is checked before containment, so moving A, B into A fails here
            // because A already holds B.
            if (FindChildContainer(targetContainer,
                containerToMove.Name) != null)
            {
                errorMessage = String.Format(
                    System.Globalization.CultureInfo.CurrentCulture,
                    ProfileStrings.FolderCanNotBeMovedTemplate,
                    containerToMove.Name);

                return false;
            }

            // A target path that starts with the whole moved path, compared case-insensitively, is
            // the folder itself or one of its descendants. Moving A, B to A, B or to A, B, C is
            // refused. A shorter target can't be inside the folder, so the check is skipped for
            // it.
            if (targetContainerPath.Count >= containerToMovePath.Count)
            {
                bool pathToMoveIsInsideTargetPath = true;

                for (int i = 0; i < containerToMovePath.Count; i++)
                {
                    if (StringComparer.OrdinalIgnoreCase.Equals(
                        targetContainerPath[i], containerToMovePath[i]) == false)
                    {
                        pathToMoveIsInsideTargetPath = false;

                        break;
                    }
                }

                if (pathToMoveIsInsideTargetPath)
                {
                    errorMessage = String.Format(
                        System.Globalization.CultureInfo.CurrentCulture,
                        ProfileStrings.FolderCanNotMoveFolderToItselfTemplate,
                        containerToMove.Name);

                    return false;
                }
            }

            // The old parent is found from the moved path minus its last name. The folder is
            // removed there by name, and the same object, with its subtree, is added to the
            // target.
            IList<string> parentContainerPath =
                GetParentContainerPath(containerToMovePath);
            IAdmFavoriteObjectContainer parentContainer =
                FavoritesUtils.FindContainer(rootContainer, parentContainerPath);
            parentContainer.ChildContainers.Remove(containerToMove.Name);

            targetContainer.ChildContainers.Add(containerToMove);

            errorMessage = null;

            return true;
        }

        /// <summary>
        /// Removes the subfolder named by the grid row. A name already missing from the folder is
        /// ignored, so it doesn't stop the remaining deletions.
        /// </summary>
        private static void RemoveFavoritesChildContainer(
            IAdmFavoriteObjectContainer parentContainer,
            DirectoryObjectInfo objectToDelete)
        {
            try
            {
                parentContainer.ChildContainers.Remove(objectToDelete.Name);
            }
            catch (KeyNotFoundException)
            {
            }
        }

        /// <summary>
        /// Finds the favorite by the row's objectGuid and removes it by index. A row without a
        /// GUID, or one with no matching favorite, leaves the folder unchanged.
        /// </summary>
        private static void RemoveFavoriteChildObject(
            IAdmFavoriteObjectContainer parentContainer,
            DirectoryObjectInfo objectToDelete)
        {
            byte[] objectGuid = (byte[])objectToDelete.
                GetSingleValueProperty("objectGuid");

            if (objectGuid == null)
            {
                return;
            }

            int objectIndex;
            IAdmFavoriteObject container = FindChildObject(parentContainer,
                objectGuid, out objectIndex);

            if (container == null)
            {
                return;
            }

            parentContainer.Objects.RemoveAt(objectIndex);
        }
    }
}
