/*
 * Handles the favorites page for the signed-in user, whose favorite folders form a tree reached
 * through CurrentUserInfo.AdmObject.Favorites.RootContainer. Load fills View.CurrentContainerPath
 * from the "path" query value, and every later action works on that list of folder names. Each
 * mutating action checks the same things in the same order: the user object exists, the path is
 * valid, and the name does not clash. It then edits the tree in place, assigns the root back to
 * Favorites.RootContainer, calls SetInfo and shows the result. After that it redirects to the page
 * for the affected folder, using FavoritesUtils to locate folders and to build URLs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web
{
	namespace Favorites.UserControls
	{
		/// <summary>
		/// Presenter for class <see cref="FavoritesControl"/>.
		/// </summary>
		public class FavoritesControlPresenter : AuthenticatedUserPresenter<IFavoritesControl>
		{
			/// <summary>
			/// The name of favorite container path attribute.
			/// </summary>
			public const string FavoriteContainerPathAttributeName = "adm-FavoriteContainerPath";

			/// <summary>
			/// The attribute value indicating additional information is favorite object container.
			/// This attribute exists only for Web client, because of a design feature:
			/// Default object class for favorite containers is 'container'. In this case if user have to select
			/// 'Entire' directories he can select the favorite container instead. And that is quite a breach
			/// we couldn't find other solution.
			/// </summary>
			public const string FavoriteContainerType = "adm-FavoriteContainer";

			/// <summary>
			/// Initializes a new instance of <see cref="FavoritesControlPresenter"/> class.
			/// </summary>
			public FavoritesControlPresenter(IFavoritesControl view)
				: base(view)
			{
			}

			/// <summary>
			/// Must run before the other actions, because they all read View.CurrentContainerPath.
			/// A missing "path" value leaves the path empty, which means the root folder.
			/// </summary>
			public void Load()
			{
				if (View.Context.Request.QueryString["path"] != null)
				{
					string containerPathString = View.Context.Request.QueryString["path"];
					// The string is split by StringArrayConverter. Each element is one folder name
					// on the path from the root, so an element is a name, not a full path.
					IList<string> containerPath = FavoritesUtils.ConvertStringToContainerPath(containerPathString);

					foreach (string part in containerPath)
					{
						View.CurrentContainerPath.Add(part);
					}
				}

				// Without a directory object for the user, nothing can be read. The page shows an
				// error and hides the action links and the create panel.
				if (CurrentUserInfo.AdmObject == null)
				{
					View.CurrentContainerName = Strings.MyFavorites;
					View.DisplayActionLinks = false;
					View.DisplayCreateNewPanel = false;
					View.Page.DisplayResult(new OperationResult(Daldalio.Adaxes.Web.Resources.Strings.NotAllowedToReadProperties, OperationResultType.Error));
					return;
				}

				IAdmFavoriteObjectContainer container = FavoritesUtils.FindContainer(CurrentUserInfo.AdmObject.Favorites.RootContainer, View.CurrentContainerPath);
				// A stale or mistyped path shows an error and sends the user back to the root
				// page.
				if (container == null)
				{
					OperationResult result = new OperationResult(Strings.FavoritesFolderNotExist, OperationResultType.Error);
					View.Page.DisplayResult(result);
					RedirectToFavoritesContainer(null);
					return;
				}


				if (View.CurrentContainerPath.Count == 0)
				{
					View.CurrentContainerName = Strings.MyFavorites;
				}
				else
				{
					View.CurrentContainerName = container.Name;
				}
				// Rename, move and delete links are offered only below the root, matching the root
				// checks in those actions.
				View.DisplayActionLinks = (View.CurrentContainerPath.Count > 0);
			}


			/// <summary>
			/// Adds the container.
			/// </summary>
			/// <param name="containerName">Name of the container.</param>
			public void AddContainer(string containerName)
			{
				ExceptionHelper.ThrowIfNullOrEmpty(containerName, "containerName");

                // Trimming runs after the null-or-empty check. For example, " Reports " is stored
                // and compared for duplicates as "Reports".
                containerName = containerName.Trim();

				if (CurrentUserInfo.AdmObject == null)
				{
					OperationResult opResult = new OperationResult(Strings.NotAllowedToReadProperties, OperationResultType.Error);
					View.Page.DisplayResult(opResult);
					return;
				}

				IAdmFavoriteObjectContainer rootContainer = CurrentUserInfo.AdmObject.Favorites.RootContainer;

				IAdmFavoriteObjectContainer currentContainer = FavoritesUtils.FindContainer(rootContainer, View.CurrentContainerPath);
				if (currentContainer == null)
				{
					OperationResult result = new OperationResult(Strings.FavoritesFolderNotExist, OperationResultType.Error);
					View.Page.DisplayResult(result);
					RedirectToFavoritesContainer(null);
					return;
				}

				// FindChildContainer turns the lookup's KeyNotFoundException into null. A non-null
				// result therefore means a sibling with this name already exists.
				if (FavoritesUtils.FindChildContainer(currentContainer, containerName) != null)
				{
					OperationResult result = new OperationResult(Strings.FavoritesFolderExist, OperationResultType.Error);
					View.Page.DisplayResult(result);
					return;
				}

				IAdmFavoriteObjectContainer newContainer = new AdmFavoriteObjectContainer();
				newContainer.Name = containerName;
				currentContainer.ChildContainers.Add(newContainer);

				// The edited tree is assigned back to Favorites before SetInfo persists it. The
				// other mutating methods follow the same order.
				CurrentUserInfo.AdmObject.Favorites.RootContainer = rootContainer;
				try
				{
					CurrentUserInfo.AdmObject.Favorites.SetInfo();
					OperationResult operationResult = OperationResult.CreateSuccessOperationResult(null);
					View.Page.DisplayResult(operationResult);
				}
				catch (COMException e)
				{
					OperationResult operationResult = OperationResult.CreateErrorOperationResult(e, null);
					View.Page.DisplayResult(operationResult);
				}

				// Runs whether the save succeeded or failed, returning the user to the current
				// folder.
				RedirectToFavoritesContainer(View.CurrentContainerPath);
			}

			/// <summary>
			/// Deletes the current container.
			/// </summary>
			public void DeleteCurrentContainer()
			{
				if (CurrentUserInfo.AdmObject == null)
				{
					OperationResult opResult = new OperationResult(Strings.NotAllowedToReadProperties, OperationResultType.Error);
					View.Page.DisplayResult(opResult);
					return;
				}

				IAdmFavoriteObjectContainer rootContainer = CurrentUserInfo.AdmObject.Favorites.RootContainer;

				// The empty path is the root. The check also has to come before
				// GetParentContainerPath, which would call RemoveAt(-1) on an empty list.
				if (View.CurrentContainerPath.Count == 0)
				{
					OperationResult result = new OperationResult(Strings.RootFolderCanNotBeDeleted, OperationResultType.Error);
					View.Page.DisplayResult(result);
					return;
				}

				IAdmFavoriteObjectContainer currentContainer = FavoritesUtils.FindContainer(rootContainer, View.CurrentContainerPath);
				if (currentContainer == null)
				{
					OperationResult result = new OperationResult(Strings.FavoritesFolderNotExist, OperationResultType.Error);
					View.Page.DisplayResult(result);
					RedirectToFavoritesContainer(null);
					return;
				}

				// The parent path is the current path without its last name. For example,
				// ["A","B"] gives ["A"].
				IList<string> parentContainerPath = FavoritesUtils.GetParentContainerPath(View.CurrentContainerPath);
				IAdmFavoriteObjectContainer parentContainer = FavoritesUtils.FindContainer(rootContainer, parentContainerPath);
				// The folder is detached from its parent by name, and its subtree goes with it.
				parentContainer.ChildContainers.Remove(currentContainer.Name);

				try
				{
					CurrentUserInfo.AdmObject.Favorites.RootContainer = rootContainer;
					CurrentUserInfo.AdmObject.Favorites.SetInfo();
					OperationResult operationResult = OperationResult.CreateSuccessOperationResult(null);
					View.Page.DisplayResult(operationResult);
				}
				catch (COMException ex)
				{
					OperationResult operationResult = OperationResult.CreateErrorOperationResult(ex, null);
					View.Page.DisplayResult(operationResult);
					// A failed save ends here without a redirect, so the user stays on the folder
					// that was not deleted.
					return;
				}

				RedirectToFavoritesContainer(parentContainerPath);
			}

			/// <summary>
			/// Moves the current container to other destination.
			/// </summary>
			/// <param name="targetContainerPath">The external target container path.</param>
			public void MoveCurrentContainer(IList<string> targetContainerPath)
			{
				if (targetContainerPath == null)
				{
					throw new ArgumentNullException("targetContainerPath");
				}

				if (CurrentUserInfo.AdmObject == null)
				{
					OperationResult opResult = new OperationResult(Strings.NotAllowedToReadProperties, OperationResultType.Error);
					View.Page.DisplayResult(opResult);
					return;
				}

				IAdmFavoriteObjectContainer rootContainer = CurrentUserInfo.AdmObject.Favorites.RootContainer;

				string errorMessage;
				// MoveContainer rejects moving the root, missing folders, and a name clash in the
				// target. It also rejects a target whose leading path names match the source,
				// ignoring case. For example, moving ["A"] into ["A","B"] is refused. On success
				// it has already changed the tree, so only saving remains.
				if (!FavoritesUtils.MoveContainer(rootContainer, View.CurrentContainerPath, targetContainerPath, out errorMessage))
				{
					OperationResult result = new OperationResult(errorMessage, OperationResultType.Error);
					View.Page.DisplayResult(result);
					return;
				}

				try
				{
					CurrentUserInfo.AdmObject.Favorites.RootContainer = rootContainer;
					CurrentUserInfo.AdmObject.Favorites.SetInfo();
					OperationResult operationResult = OperationResult.CreateSuccessOperationResult(null);
					View.Page.DisplayResult(operationResult);
				}
				catch (COMException ex)
				{
					OperationResult operationResult = OperationResult.CreateErrorOperationResult(ex, null);
					View.Page.DisplayResult(operationResult);
					return;
				}

				// The target is looked up again after the save. If it can no longer be found, the
				// user goes to the root.
				IAdmFavoriteObjectContainer targetContainer = FavoritesUtils.FindContainer(rootContainer, targetContainerPath);
				if (targetContainer == null)
				{
					RedirectToFavoritesContainer(null);
					return;
				}

				// Redirecting to new moved container
				List<string> containerPath = new List<string>(targetContainerPath);
				// The moved folder keeps its name, so its new path is the target path plus the
				// last name of the old path. For example, moving ["A","B"] into ["C"] gives
				// ["C","B"].
				containerPath.Add(View.CurrentContainerPath[View.CurrentContainerPath.Count - 1]);
				RedirectToFavoritesContainer(containerPath);
			}


			/// <summary>
			/// Renames the current container to new name.
			/// </summary>
			/// <param name="newName">The new name of current container.</param>
			public void RenameContainer(string newName)
			{
				ExceptionHelper.ThrowIfNullOrEmpty(newName, "newName");

				if (CurrentUserInfo.AdmObject == null)
				{
					OperationResult opResult = new OperationResult(Strings.NotAllowedToReadProperties, OperationResultType.Error);
					View.Page.DisplayResult(opResult);
					return;
				}

				if (View.CurrentContainerPath.Count == 0)
				{
					OperationResult result = new OperationResult(Strings.RootFolderCanNotBeRenamed, OperationResultType.Error);
					View.Page.DisplayResult(result);
					return;
				}

				IAdmFavoriteObjectContainer rootContainer = CurrentUserInfo.AdmObject.Favorites.RootContainer;

				IAdmFavoriteObjectContainer currentContainer = FavoritesUtils.FindContainer(rootContainer, View.CurrentContainerPath);
				if (currentContainer == null)
				{
					OperationResult result = new OperationResult(Strings.FavoritesFolderNotExist, OperationResultType.Error);
					View.Page.DisplayResult(result);
					RedirectToFavoritesContainer(null);
					return;
				}

				// Names that differ only in case count as unchanged. Renaming "docs" to "Docs"
				// returns with no save, message or redirect.
				if (StringComparer.OrdinalIgnoreCase.Equals(currentContainer.Name, newName))
				{
					return;
				}

				IList<string> parentContainerPath = FavoritesUtils.GetParentContainerPath(View.CurrentContainerPath);
				IAdmFavoriteObjectContainer parentContainer = FavoritesUtils.FindContainer(rootContainer, parentContainerPath);

				// The new name must not match another child of the same parent. The folder's own
				// name was already excluded above.
				if (FavoritesUtils.FindChildContainer(parentContainer, newName) != null)
				{
					OperationResult result = new OperationResult(Strings.FavoritesFolderExist, OperationResultType.Error);
					View.Page.DisplayResult(result);
					return;
				}

				currentContainer.Name = newName;
				try
				{
					CurrentUserInfo.AdmObject.Favorites.RootContainer = rootContainer;
					CurrentUserInfo.AdmObject.Favorites.SetInfo();
					OperationResult operationResult = OperationResult.CreateSuccessOperationResult(null);
					View.Page.DisplayResult(operationResult);
				}
				catch (COMException ex)
				{
					OperationResult operationResult = OperationResult.CreateErrorOperationResult(ex, null);
					View.Page.DisplayResult(operationResult);
					return;
				}

				// Redirecting to changed container!
				List<string> dn = new List<string>(parentContainerPath);
				// The redirect path is the parent path plus the new name. For example, ["A","Old"]
				// renamed to "New" leads to ["A","New"].
				dn.Add(currentContainer.Name);
				RedirectToFavoritesContainer(dn);
			}


			/// <summary>
			/// A null or empty path leads to the bare favorites page. Any other path is encoded
			/// into its "path" query value, which Load decodes.
			/// </summary>
			private void RedirectToFavoritesContainer(IList<string> containerPath)
			{
				string url = FavoritesUtils.CreateUrlForContainerPath(containerPath);
				View.Context.Response.Redirect(url);
			}
		}
	}
}
