using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Resources;
using adsi = Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Web.Favorites.Controls
{
	/// <summary>
	/// Allows to fetch favorites tree nodes.
	/// </summary>
	public class FavoritesTreeViewDataSource : TreeViewDataSource
	{
		/// <summary>
		/// Initializes a new instance of the 
		/// <see cref="FavoritesTreeViewDataSource"/> class.
		/// </summary>
		public FavoritesTreeViewDataSource(IHttpContext context)
			: base(context)
		{ }

		#region Public properties

		/// <summary>
		/// Gets a string unique to the given FavoritesTreeViewDataSource type which is used as passed in "key" argument to
		/// CallbackRequestHandlerFactory.GetCallbackRequestHandler method.
		/// </summary>
		/// <value>
		/// Unique key or <b>null</b>.
		/// </value>
		public override string CallbackRequestHandlerKey
		{
			get
			{
				return "FavoritesTreeViewHandler";
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Returns the root nodes of a tree view.
		/// </summary>
		/// <param name="selectedNodeExtraInfo">
		/// The <see cref="TreeViewNodeInfo.ExtraInfo"/> property value of the node already selected in a tree view or <b>null</b>.
		/// </param>
		public override IList<TreeViewNodeInfo> FetchRootNodes(string selectedNodeExtraInfo)
		{
			// An empty path denotes the root favourites container, so the root node's extra info
			// is just the prefix.
			string[] containerPath = new string[0];
			TreeViewNodeInfo rootNode = CreateNode(Strings.MyFavorites,
				"favoritefolder.small.png", "favoritefolder.small.busy.png", null, CreateExtraInfo(containerPath));
			rootNode.Expanded = true;

			// Root children are loaded eagerly and the root is marked expanded, so the first
			// render needs no callback for the top level.
			ICollection<TreeViewNodeInfo> rootChildNodes = GetContainerNodes(containerPath);
			foreach (TreeViewNodeInfo childNode in rootChildNodes)
			{
				rootNode.Nodes.Add(childNode);
			}

			return new List<TreeViewNodeInfo>() { rootNode };
		}

		/// <summary>
		/// Returns the child nodes for the given <paramref name="parentNodeExtraInfo"/>.
		/// </summary>
		/// <param name="parentNodeExtraInfo">
		/// The <see cref="TreeViewNodeInfo.ExtraInfo"/> of a tree view node to return child nodes for.
		/// </param>
		public override IList<TreeViewNodeInfo> FetchChildNodes(string parentNodeExtraInfo)
		{
			IList<string> containerPath;
			// Extra info without the favourites prefix belongs to another kind of node; it yields
			// no children instead of failing.
			if (parentNodeExtraInfo == null || !TryExtractPathFromExtraInfo(parentNodeExtraInfo, out containerPath))
			{
				return new List<TreeViewNodeInfo>(0);
			}

			return GetContainerNodes(containerPath);
		}

		/// <summary>
		/// Persists state of this instance.
		/// </summary>
		/// <param name="state">
		/// The state to save. Do not save reference types.
		/// </param>
		protected override void SaveState(IDictionary<string, object> state)
		{
			if (state == null)
			{
				throw new ArgumentNullException("state");
			}

			// Only non-default values are stored, and RestoreState leaves a field at its default
			// when the key is absent, so the round trip keeps false and true defaults.
			if (displayContainersOnly)
			{
				state.Add(displayContainersOnlyKey, displayContainersOnly);
			}
			if (!canContainerInitiatePostBack)
			{
				state.Add(canContainerInitiatePostBackKey, canContainerInitiatePostBack);
			}
		}

		/// <summary>
		/// Re-initializes state of this data source instance.
		/// </summary>
		/// <param name="state">
		/// The state that was returned by <see cref="SaveState"/> method.
		/// </param>
		protected override void RestoreState(Dictionary<string, object> state)
		{
			if (state == null)
			{
				throw new ArgumentNullException("state");
			}

			if (state.ContainsKey(displayContainersOnlyKey))
			{
				displayContainersOnly = (bool)state[displayContainersOnlyKey];
			}
			if (state.ContainsKey(canContainerInitiatePostBackKey))
			{
				canContainerInitiatePostBack = (bool)state[canContainerInitiatePostBackKey];
			}
		}

		/// <summary>
		/// Determines whether the data source allows a tree view node to initiate a postback.
		/// </summary>
		/// <remarks>
		/// Called by the tree view control extender when a node is clicked.
		/// Must not permit (return <b>true</b>) node initiated postback if the 
		/// <see cref="TreeViewDataSource.CanNodePostBackWithoutNodeClickHandler"/> is <b>false</b> and the node
		/// does not contain a client side click handler.
		/// </remarks>
		/// <param name="nodeInfo">
		/// The tree view node information to check.
		/// </param>
		/// <returns>
		/// <b>True</b> if the given node information can be used to postback, <b>false</b> otherwise.
		/// </returns>
		protected override bool CanNodeInitiatePostBack(TreeViewNodeInfo nodeInfo)
		{
			if (nodeInfo == null)
			{
				throw new ArgumentNullException("nodeInfo");
			}

			if (!base.CanNodeInitiatePostBack(nodeInfo))
			{
				return false;
			}

			// Favourites folder nodes are recognised by the extra info prefix; when containers may
			// not post back, only those nodes are refused and object nodes keep the base rule.
			if (!CanContainerInitiatePostBack && !String.IsNullOrEmpty(nodeInfo.ExtraInfo) &&
				nodeInfo.ExtraInfo.StartsWith(favoritesExtraInfoPrefix, StringComparison.Ordinal))
			{
				return false;
			}

			return true;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets whether the data source allows containers to invoke postback.
		/// </summary>
		public bool CanContainerInitiatePostBack
		{
			get
			{
				return canContainerInitiatePostBack;
			}
			set
			{
				canContainerInitiatePostBack = value;
			}
		}

		/// <summary>
		/// Gets or sets whether objects (that are not containers) should be
		/// included in the tree view data.
		/// </summary>
		public bool DisplayContainersOnly
		{
			get
			{
				return displayContainersOnly;
			}
			set
			{
				displayContainersOnly = value;
			}
		}

		#endregion

		#region Static methods

		/// <summary>
		/// Extracts favorites container path from the given node <paramref name="extraInfo"/> using the following format.
		/// other-container1/container1/.../containerN. If the <paramref name="extraInfo"/> is not in this format, returns
		/// <b>false</b>.
		/// </summary>
		public static bool TryExtractPathFromExtraInfo(string extraInfo, out IList<string> path)
		{
			// A null or unprefixed value returns false with a null path; an exact prefix yields
			// whatever the path converter makes of an empty string.
			if (extraInfo == null || !extraInfo.StartsWith(favoritesExtraInfoPrefix, StringComparison.Ordinal))
			{
				path = null;
				return false;
			}

			path = FavoritesUtils.ConvertStringToContainerPath(extraInfo.Substring(favoritesExtraInfoPrefix.Length));
			return true;
		}

		#endregion

		#region Private methods

		private IList<TreeViewNodeInfo> GetContainerNodes(IList<string> containerPath)
		{
			if (containerPath == null)
			{
				throw new ArgumentNullException("containerPath");
			}

			adsi.IAdmUser admUser = AuthenticatedUserInfo.GetCurrentUserInfo(Context).AdmObject;
			List<TreeViewNodeInfo> nodes = new List<TreeViewNodeInfo>();

			adsi.IAdmFavoriteObjectContainer rootNode = admUser.Favorites.RootContainer;
			// A path that no longer resolves, for example a folder removed in another session,
			// produces an empty child list.
			adsi.IAdmFavoriteObjectContainer currentContainer = FavoritesUtils.FindContainer(rootNode, containerPath);
			if (currentContainer == null)
			{
				return nodes;
			}

		    // FetchProperties may replace the container through the ref argument, so later reads
		    // use the refreshed instance.
		    adsi.ADM_FETCHPROPERTIESSTATUS_ENUM status = admUser.Favorites.FetchProperties(ref currentContainer, PropertiesToFetch);
			if (status == adsi.ADM_FETCHPROPERTIESSTATUS_ENUM.ADM_FETCHPROPERTIESSTATUS_UPTODATE)
			{
				// When the fetch reports updated data, stored object names are refreshed and the
				// whole tree is written back by reassigning the root before SetInfo.
				LoadUpToDateValues(currentContainer);
				try
				{
					admUser.Favorites.RootContainer = rootNode;
					admUser.Favorites.SetInfo();
				}
				catch (System.Runtime.InteropServices.COMException e)
				{
					Adsi.AdsPath userAdsPath = new Adsi.AdsPath(admUser.ADsPath);
					string message = ExceptionHelper.FormatMessage(Strings.FailedUpdateFavoritesTemplate,
						CanonicalNameBuilder.BuildObjectName(userAdsPath.DN, false));
					Adsi.Exceptions.DirectoryComException exception = new Adsi.Exceptions.DirectoryComException(message, e.ErrorCode, e);
					Logger.Log(MessageType.Warning, exception);
				}
			}

			for (int i = 0; i < currentContainer.ChildContainers.Count; i++)
			{
				adsi.IAdmFavoriteObjectContainer childContainer = currentContainer.ChildContainers.GetItem(i);
				// Each child path is a fresh copy so sibling nodes do not share and extend one
				// list.
				List<string> childPath = new List<string>(containerPath);
				childPath.Add(childContainer.Name);

				TreeViewNodeInfo node = CreateNode(childContainer.Name,
					"favoritefolder.small.png", "favoritefolder.small.busy.png", null, CreateExtraInfo(childPath));
				node.Expanded = false;
				// A placeholder child makes the folder expandable without loading its contents
				// until it is opened.
				node.AddFakeNode = true;
				nodes.Add(node);
			}

			if (!DisplayContainersOnly)
			{
				for (int i = 0; i < currentContainer.Objects.Count; i++)
				{
					adsi.IAdmFavoriteObject childObject = currentContainer.Objects.GetItem(i);
					TreeViewNodeInfo node;

					// An object with no search result could not be resolved in the directory and
					// is shown by its stored name with an unavailable icon.
					if (childObject.SearchResult != null)
					{
						Adsi.Search.AdmSearchResult searchResult = new Daldalio.Adaxes.Adsi.Search.AdmSearchResult(childObject.SearchResult);
						DirectoryObjectInfo info = new DirectoryObjectInfo(searchResult);
						node = CreateNode(info);
					}
					else
					{
						node = CreateNode(childObject.Name, "object.unavailable.png", "object.unavailable.png", null, null);
						node.Expanded = false;
					}

					nodes.Add(node);
				}
			}

			return nodes;
		}

		private void LoadUpToDateValues(adsi.IAdmFavoriteObjectContainer container)
		{
			// Byte arrays compare by reference by default, so the comparer is needed for GUID
			// lookups from search results to hit the map.
			Dictionary<byte[], adsi.IAdmFavoriteObject> objects =
				new Dictionary<byte[], Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IAdmFavoriteObject>(ByteArrayComparer.Default);
			// Objects are gathered from the whole subtree, not only the fetched container, and a
			// duplicate ID keeps the last object found.
			AddFavoriteObjectsToMap(container, objects);

			ICollection<string> propertiesToFetch = new string[] { "objectGuid" };
			IList<DirectoryObjectInfo> objectsInfo = DirectoryObjectSearcher.SearchObjects(objects.Keys, propertiesToFetch, null, Context);
			foreach (DirectoryObjectInfo objectInfo in objectsInfo)
			{
				byte[] objectId = objectInfo.GetPropertyValue<byte[]>("objectGuid");
				if (objectId != null)
				{
					// Results are assumed to come only from the keys searched for; an ID outside
					// the map would throw KeyNotFoundException.
					objects[objectId].Name = objectInfo.Name;
				}
			}
		}

		private static void AddFavoriteObjectsToMap(adsi.IAdmFavoriteObjectContainer container,
			Dictionary<byte[], adsi.IAdmFavoriteObject> map)
		{
			for (int i = 0; i < container.Objects.Count; i++)
			{
				adsi.IAdmFavoriteObject favoriteObject = container.Objects.GetItem(i);
				map[(byte[])favoriteObject.Id] = favoriteObject;
			}

			for (int i = 0; i < container.ChildContainers.Count; i++)
			{
				AddFavoriteObjectsToMap(container.ChildContainers.GetItem(i), map);
			}
		}

		private static string CreateExtraInfo(IList<string> containerPath)
		{
			return favoritesExtraInfoPrefix + FavoritesUtils.ConvertContainerPathToString(containerPath);
		}

		#endregion

		#region Private fields

		private const string displayContainersOnlyKey = "DisplayContainersOnly";
		private const string canContainerInitiatePostBackKey = "CanContainerInitiatePostBack";
		private const string favoritesExtraInfoPrefix = "FavoritesContainer:";

		private bool displayContainersOnly;
		/// <summary>
		/// Containers may post back unless a caller disables it.
		/// </summary>
		private bool canContainerInitiatePostBack = true;

		#endregion
	}
}
