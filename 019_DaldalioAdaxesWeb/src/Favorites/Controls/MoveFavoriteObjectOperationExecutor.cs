using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.Resources;
using ComInterop = Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Web.Favorites.Controls
{
	/// <summary>
	/// Moves objects between favorites containers.
	/// </summary>
	public class MoveFavoriteObjectOperationExecutor : GridViewSelectedRowOperationExecutor
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="MoveFavoriteObjectOperationExecutor"/> class.
		/// </summary>
		/// <param name="currentContainerPath">The current favorites container name path. It is the path to
		/// the root favorites container.</param>
		/// <param name="targetContainerPath">The target favorites container name path. It is the path to the
		/// root favorites container.</param>
		public MoveFavoriteObjectOperationExecutor(IList<string> currentContainerPath, IList<string> targetContainerPath)
		{
			if (currentContainerPath == null)
			{
				throw new ArgumentNullException("currentContainerPath");
			}
			if (targetContainerPath == null)
			{
				throw new ArgumentNullException("targetContainerPath");
			}

			this.currentContainerPath = currentContainerPath;
			this.targetContainerPath = targetContainerPath;
		}

		#region Public properties

		/// <summary>
		/// Gets a value indicating whether the operation can continue if
		/// the number of handled rows is less than the number of rows passed to the
		/// <see cref="GridViewRowOperationExecutor.ProcessRow"/>.
		/// </summary>
		/// <value>
		/// <b>True</b> if the operation can continue even if some rows were not handled,
		/// <b>false</b> otherwise.
		/// </value>
		public override bool ContinueIfOperationLeft
		{
			get
			{
				// A row that fails to move only adds an error result; remaining rows are still
				// processed.
				return true;
			}
		}

		/// <summary>
		/// Gets a status message to be displayed to a user while this operation is being executed.
		/// Returns <b>null</b> if the message is unknown or there is no message at all.
		/// </summary>
		public override string StatusMessage
		{
			get
			{
				return Strings.MovingObjects;
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Gets a collection of unique names of columns that are used by this operation.
		/// </summary>
		public override ICollection<string> GetRequiredFieldNames()
		{
			return requiredFieldNames;
		}

		/// <summary>
		/// Called once by the <see cref="GridViewOperationExecuteLogic"/>
		/// class before the data is fetched and processed.
		/// </summary>
		/// <param name="gridView">The grid view instance this operation
		/// is invoked for.</param>
		public override void Prepare(IGridView gridView)
		{
			base.Prepare(gridView);

			AuthenticatedUserInfo user = AuthenticatedUserInfo.GetCurrentUserInfo(View.Context);
			if (user.AdmObject == null)
			{
				throw new InvalidOperationException(Strings.NotAllowedToReadProperties);
			}

			// Changes are made on the in-memory tree and saved once in Finish, and only if at
			// least one move happened.
			saveFavorites = false;
			rootContainer = user.AdmObject.Favorites.RootContainer;

			// Both containers are resolved once per operation; a missing folder aborts before any
			// row is touched.
			currentContainer = FavoritesUtils.FindContainer(rootContainer, currentContainerPath);
			if (currentContainer == null)
			{
				throw new InvalidOperationException(Strings.FavoritesFolderNotExist);
			}

			targetContainer = FavoritesUtils.FindContainer(rootContainer, targetContainerPath);
			if (targetContainer == null)
			{
				throw new InvalidOperationException(Strings.FavoritesFolderNotExist);
			}
		}

		/// <summary>
		/// Called by the <see cref="GridViewOperationExecuteLogic"/>
		/// class for every data item fetched.
		/// </summary>
		/// <param name="rowDataItem">The data item to process.</param>
		public override void ProcessRow(GridViewRowDataItem rowDataItem)
		{
			if (rowDataItem == null)
			{
				throw new ArgumentNullException("rowDataItem");
			}

			DirectoryGridViewRowDataItem directoryObject = rowDataItem as DirectoryGridViewRowDataItem;
			if (directoryObject != null)
			{
				// A directory row without objectGuid cannot be matched to a favourite, so it is
				// reported as an error and skipped.
				if (!directoryObject.Values.ContainsKey("objectGuid"))
				{
					string message = string.Format(CultureInfo.CurrentCulture,
						Strings.ErrorObjectMoveIdUnavailableTemplate, directoryObject.Name);
					OperationResult result = new OperationResult(message, OperationResultType.Error);
					OperationResults.Add(result);
					return;
				}

				byte[] objectGuid = (byte[])directoryObject.Values["objectGuid"];
				MoveFavoriteObject(objectGuid);
				return;
			}

			UnavailableObjectGridViewRowDataItem unavailableObject = rowDataItem as UnavailableObjectGridViewRowDataItem;
			if (unavailableObject != null)
			{
				byte[] objectGuid = unavailableObject.ObjectGuid.ToByteArray();
				MoveFavoriteObject(objectGuid);
				return;
			}

			FavoriteContainerGridViewRowDataItem container = rowDataItem as FavoriteContainerGridViewRowDataItem;
			if (container != null)
			{
				MoveFavoriteContainer(container);
			}
		}

		/// <summary>
		/// Finishes operation.
		/// </summary>
		/// <returns>An object that holds information about the success of the operation.</returns>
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
					// A success result is added only when no row produced an error.
					if (OperationResults.Count == 0)
					{
						OperationResult result = OperationResult.CreateSuccessOperationResult(null);
						OperationResults.Add(result);
					}
				}
				catch (COMException e)
				{
					OperationResult result = OperationResult.CreateErrorOperationResult(e, null);
					OperationResults.Add(result);
				}
			}

			return base.Finish();
		}

		#endregion

		#region Private methods

		private void MoveFavoriteObject(byte[] objectGuid)
		{
			int childObjectIndex;
            Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IAdmFavoriteObject favoriteObject = FavoritesUtils.FindChildObject(currentContainer, objectGuid, out childObjectIndex);
			// An object no longer in the current folder is skipped silently without an error
			// result.
			if (favoriteObject == null)
			{
				// Could not find the specified object.
				return;
			}

			// Remove the object from the current container and add it to target container.
			currentContainer.Objects.RemoveAt(childObjectIndex);
			targetContainer.Objects.Add(favoriteObject);
			saveFavorites = true;
		}

		private void MoveFavoriteContainer(FavoriteContainerGridViewRowDataItem dataItem)
		{
            Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IAdmFavoriteObjectContainer childObject = FavoritesUtils.FindChildContainer(currentContainer, dataItem.Name);
			if (childObject == null)
			{
				return;
			}

			List<string> currentChildContainerPath = new List<string>(currentContainerPath);
			currentChildContainerPath.Add(childObject.Name);

			string error;
			// MoveContainer works on paths from the root and reports why a move was refused
			// through the error text.
			bool moved = FavoritesUtils.MoveContainer(rootContainer, currentChildContainerPath, targetContainerPath, out error);
			if (!moved)
			{
				OperationResult result = new OperationResult(error, OperationResultType.Error);
				OperationResults.Add(result);
				return;
			}

			saveFavorites = true;
		}

		#endregion

		#region Private fields

		private static readonly string[] requiredFieldNames = new string[] { "objectGuid" };

		private ComInterop.Adsi.PersistentObjects.IAdmFavoriteObjectContainer rootContainer;
		private IList<string> currentContainerPath;
		private ComInterop.Adsi.PersistentObjects.IAdmFavoriteObjectContainer currentContainer;
		private IList<string> targetContainerPath;
		private ComInterop.Adsi.PersistentObjects.IAdmFavoriteObjectContainer targetContainer;
		private bool saveFavorites;

		#endregion
	}
}
