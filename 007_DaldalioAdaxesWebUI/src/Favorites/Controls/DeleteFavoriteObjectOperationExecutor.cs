/*
 * Runs as a grid operation in three steps: Prepare, then ProcessRow for each selected row, then
 * Finish. Prepare finds the user's root favorites container and the target container before any
 * row is handled. ProcessRow removes matching objects or child containers from that container in
 * memory and raises saveFavorites. Finish writes the tree back once, and only if something was
 * removed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.Resources;
using ComInterop = Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Web.Favorites.Controls
{
	/// <summary>
	/// Removes objects and folders from a favorites container (the favorites grid's delete
	/// operation); the directory objects themselves are not touched.
	/// </summary>
	public class DeleteFavoriteObjectOperationExecutor : GridViewSelectedRowOperationExecutor
	{
		/// <summary>
		/// Rows are matched to favorites by GUID, so objectGuid is the only column requested.
		/// </summary>
		private static readonly string[] requiredFieldNames = new string[] { "objectGuid" };

		private IList<string> currentContainerPath;
		private ComInterop.Adsi.PersistentObjects.IAdmFavoriteObjectContainer rootContainer;
		private ComInterop.Adsi.PersistentObjects.IAdmFavoriteObjectContainer currentContainer;
		private bool saveFavorites;

		/// <param name="currentContainerPath">The name path, from the root favorites container, of
		/// the container the rows are removed from.</param>
		public DeleteFavoriteObjectOperationExecutor(IList<string> currentContainerPath)
		{
			if (currentContainerPath == null)
			{
				throw new ArgumentNullException("currentContainerPath");
			}

			this.currentContainerPath = currentContainerPath;
		}

		public override bool ContinueIfOperationLeft
		{
			get { return true; }
		}

		public override string StatusMessage
		{
			get { return Strings.DeletingObjects; }
		}

		public override ICollection<string> GetRequiredFieldNames()
		{
			return requiredFieldNames;
		}

		public override void Prepare(IGridView gridView)
		{
			base.Prepare(gridView);

			AuthenticatedUserInfo user = AuthenticatedUserInfo.GetCurrentUserInfo(View.Context);
			if (user.AdmObject == null)
			{
				throw new InvalidOperationException(Strings.NotAllowedToReadProperties);
			}

			// The flag is cleared here so a previous run of the executor cannot cause a save.
			saveFavorites = false;
			rootContainer = user.AdmObject.Favorites.RootContainer;
			// A path that no longer resolves gives null, and the operation fails before any row is
			// touched.
			currentContainer = FavoritesUtils.FindContainer(rootContainer, currentContainerPath);
			if (currentContainer == null)
			{
				throw new InvalidOperationException(Strings.FavoritesFolderNotExist);
			}
		}

		public override void ProcessRow(GridViewRowDataItem rowDataItem)
		{
			if (rowDataItem == null)
			{
				throw new ArgumentNullException("rowDataItem");
			}

			DirectoryGridViewRowDataItem directoryObject = rowDataItem as DirectoryGridViewRowDataItem;
			if (directoryObject != null)
			{
				// A directory row without an objectGuid value is skipped without error.
				if (directoryObject.Values.ContainsKey("objectGuid"))
				{
					RemoveFavoriteObject((byte[])directoryObject.Values["objectGuid"]);
				}
				return;
			}

			UnavailableObjectGridViewRowDataItem unavailableObject = rowDataItem as UnavailableObjectGridViewRowDataItem;
			if (unavailableObject != null)
			{
				// Unavailable-object rows hold the GUID as a Guid; ToByteArray gives the byte form
				// FindChildObject compares.
				RemoveFavoriteObject(unavailableObject.ObjectGuid.ToByteArray());
				return;
			}

			FavoriteContainerGridViewRowDataItem container = rowDataItem as FavoriteContainerGridViewRowDataItem;
			if (container != null)
			{
				// A container name that is not found is ignored, so removing the same folder twice
				// does nothing the second time.
				if (FavoritesUtils.FindChildContainer(currentContainer, container.Name) != null)
				{
					currentContainer.ChildContainers.Remove(container.Name);
					saveFavorites = true;
				}
			}
		}

		public override object Finish()
		{
			if (saveFavorites)
			{
				try
				{
					AuthenticatedUserInfo user = AuthenticatedUserInfo.GetCurrentUserInfo(View.Context);

					// Must be assigned before calling to IAdmFavorites.SetInfo method.
					user.AdmObject.Favorites.RootContainer = rootContainer;
					user.AdmObject.Favorites.SetInfo();
					// A success result is added only when no other result was recorded.
					if (OperationResults.Count == 0)
					{
						OperationResults.Add(OperationResult.CreateSuccessOperationResult(null));
					}
				}
				catch (COMException e)
				{
					// A failed save is recorded as an error result instead of being thrown.
					OperationResults.Add(OperationResult.CreateErrorOperationResult(e, null));
				}
			}

			return base.Finish();
		}

		private void RemoveFavoriteObject(byte[] objectGuid)
		{
			int childObjectIndex;
			// FindChildObject reports the position through childObjectIndex, and RemoveAt uses
			// that position.
			if (FavoritesUtils.FindChildObject(currentContainer, objectGuid, out childObjectIndex) != null)
			{
				currentContainer.Objects.RemoveAt(childObjectIndex);
				saveFavorites = true;
			}
		}
	}
}
