/*
 * Loads the rows of a favorites grid view asynchronously. BeginFetchDataItems finds the current
 * user's favorites container at the view's target path and starts the favorites FetchProperties
 * call through a delegate's BeginInvoke. FetchFavoritePropertiesComplete runs when that call ends:
 * it builds container rows and then object rows, filtering them to the selected rows when asked.
 * It then completes the shared AsyncResult with either the list or the exception.
 * EndFetchDataItems hands back whatever that callback stored.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Web.Apm;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls.GridView;

namespace Daldalio.Adaxes.Web.Favorites.Controls
{
	/// <summary>
	/// Loads grid view data of favorites.
	/// </summary>
	public class LoadFavoritesGridViewDataOperation : LoadGridViewDataOperation
	{
		/// <summary>
		/// Initializes new instance of the <see cref="LoadFavoritesGridViewDataOperation"/> class.
		/// </summary>
		/// <param name="status">Object status.</param>
		public LoadFavoritesGridViewDataOperation(PendingOperationStatus status)
			: base(status)
		{}

		/// <summary>
		/// Creates collect grid view.
		/// </summary>
		protected override CollectGridView CreateCollectView(IGridView prototypeView)
		{
			// The cast requires the prototype view to implement IFavoritesGridView; any other view
			// throws InvalidCastException here.
			return new FavoritesCollectGridView((IFavoritesGridView) prototypeView);
		}

		/// <summary>
		/// Begins fetching of GridView data: the properties of the objects in the target favorites
		/// container are fetched asynchronously.
		/// </summary>
		protected override IAsyncResult BeginFetchDataItems(FetchGridDataItemsParams parameters,
			AsyncCallback callback, object state)
		{
			if (parameters == null)
			{
				throw new ArgumentNullException("parameters");
			}

			AuthenticatedUserInfo user = AuthenticatedUserInfo.GetCurrentUserInfo(View.Context);
			// A user without an AdmObject is reported as not allowed to read properties, before
			// any favorites are touched.
			if (user.AdmObject == null)
			{
				throw new InvalidOperationException(Resources.Strings.NotAllowedToReadProperties);
			}

			Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IAdmFavorites favorites = user.AdmObject.Favorites;
			Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IAdmFavoriteObjectContainer container =
				FavoritesUtils.FindContainer(favorites.RootContainer, View.TargetFavoriteContainerPath);
			if (container == null)
			{
				throw new InvalidOperationException(Resources.Strings.FavoritesFolderNotExist);
			}

			// The required field names are copied into an array because FetchProperties takes the
			// property list as a single object argument.
			string[] propertiesToFetch = new string[parameters.RequiredFieldNames.Count];
			parameters.RequiredFieldNames.CopyTo(propertiesToFetch, 0);

			AsyncResult<IList<GridViewRowDataItem>> result = new AsyncResult<IList<GridViewRowDataItem>>(callback, state);
			FetchFavoritePropertiesDelegate fetchDelegate = favorites.FetchProperties;
			// The container is passed by ref, and its updated value is only obtained from
			// EndInvoke in the callback. The state array order (result, delegate, parameters) must
			// match the indexes read in FetchFavoritePropertiesComplete.
			fetchDelegate.BeginInvoke(ref container, propertiesToFetch, FetchFavoritePropertiesComplete,
				new object[] { result, fetchDelegate, parameters });
			return result;
		}

		/// <summary>
		/// Ends fetching of GridView data.
		/// </summary>
		/// <param name="asyncResult">
		/// The <see cref="IAsyncResult"/> object obtained from the <see cref="LoadGridViewDataOperation.BeginFetchDataItems"/> method.
		/// </param>
		/// <returns>
		/// A collection of the <see cref="GridViewRowDataItem"/> objects that were fetched.
		/// </returns>
		protected override IList<GridViewRowDataItem> EndFetchDataItems(IAsyncResult asyncResult)
		{
			if (asyncResult == null)
			{
				throw new ArgumentNullException("asyncResult");
			}

			// The cast only succeeds for the IAsyncResult returned by BeginFetchDataItems.
			AsyncResult<IList<GridViewRowDataItem>> result = (AsyncResult<IList<GridViewRowDataItem>>) asyncResult;
			return result.EndInvoke();
		}

		/// <summary>
		/// Gets the grid view.
		/// </summary>
		protected new IFavoritesGridView View
		{
			get { return (IFavoritesGridView) base.View; }
		}

		/// <summary>
		/// Mirrors the signature of FetchProperties so the call can be started with BeginInvoke and
		/// finished with EndInvoke.
		/// </summary>
		private delegate Daldalio.Adaxes.Interop.Adsi.PersistentObjects.ADM_FETCHPROPERTIESSTATUS_ENUM FetchFavoritePropertiesDelegate(
            ref Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IAdmFavoriteObjectContainer container, 
			object propertiesToFetch);

		private void FetchFavoritePropertiesComplete(IAsyncResult asyncResult)
		{
			object[] state = (object[]) asyncResult.AsyncState;

			AsyncResult<IList<GridViewRowDataItem>> result = (AsyncResult<IList<GridViewRowDataItem>>) state[0];
			FetchFavoritePropertiesDelegate concreteDelegate = (FetchFavoritePropertiesDelegate) state[1];
			FetchGridDataItemsParams fetchParams = (FetchGridDataItemsParams) state[2];

			try
			{
				string[] selectedRowKeys = null;
				// Keys are filtered only when just the selected items are wanted and not every row
				// is selected. They are sorted with the same comparer BinarySearch uses below. For
				// example, {"b","A"} sorts to {"A","b"}, and a search for "a" finds index 0.
				if (fetchParams.FetchOnlySelectedItems && !GridViewSelectRowColumn.AllRowsSelected)
				{
					selectedRowKeys = new string[GridViewSelectRowColumn.SelectedRowKeys.Count];
					GridViewSelectRowColumn.SelectedRowKeys.CopyTo(selectedRowKeys, 0);
					Array.Sort(selectedRowKeys, StringComparer.OrdinalIgnoreCase);
				}

                Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IAdmFavoriteObjectContainer rootContainer = null;
				// The local must be initialized because the ref parameter requires it. EndInvoke
				// overwrites it with the container value left by FetchProperties.
				concreteDelegate.EndInvoke(ref rootContainer, asyncResult);

				List<GridViewRowDataItem> fetchedValues = new List<GridViewRowDataItem>();
				// Child containers are added before objects. Each container row gets the target
				// path plus its own name, so it can be located again later.
				for (int i = 0; i < rootContainer.ChildContainers.Count; i++)
				{
                    Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IAdmFavoriteObjectContainer childContainer = rootContainer.ChildContainers.GetItem(i);
					List<string> childContainerPath = new List<string>(View.TargetFavoriteContainerPath);
					childContainerPath.Add(childContainer.Name);
					FavoriteContainerGridViewRowDataItem itemInfo = new FavoriteContainerGridViewRowDataItem(childContainer.Name, childContainerPath);

					if (selectedRowKeys == null || Array.BinarySearch<string>(selectedRowKeys, itemInfo.Key, StringComparer.OrdinalIgnoreCase) >= 0)
					{
						fetchedValues.Add(itemInfo);
					}
				}

				for (int i = 0; i < rootContainer.Objects.Count; i++)
				{
                    Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IAdmFavoriteObject childObject = rootContainer.Objects.GetItem(i);
					GridViewRowDataItem itemInfo;
					// Objects that have a search result become directory rows. Any others become
					// unavailable rows, whose Guid is built from the Id bytes and so needs exactly
					// 16 of them.
					if (childObject.SearchResult != null)
					{
						AdmSearchResult searchResult = new Daldalio.Adaxes.Adsi.Search.AdmSearchResult(childObject.SearchResult);
						DirectoryObjectInfo objectInfo = new DirectoryObjectInfo(searchResult);
						itemInfo = new DirectoryGridViewRowDataItem(objectInfo);
					}
					else
					{
						itemInfo = new UnavailableObjectGridViewRowDataItem(childObject.Name, new Guid((byte[])childObject.Id));
					}

					if (selectedRowKeys == null || Array.BinarySearch<string>(selectedRowKeys, itemInfo.Key, StringComparer.OrdinalIgnoreCase) >= 0)
					{
						fetchedValues.Add(itemInfo);
					}
				}

				// The fetched list is stored as the result; false marks it as completed
				// asynchronously.
				result.SetAsCompleted(fetchedValues, false);
			}
			catch (Exception e)
			{
				// Any failure is stored in the result rather than thrown on the callback thread,
				// so EndFetchDataItems is where the caller receives it.
				result.SetAsCompleted(e, false);
			}
		}
	}
}
