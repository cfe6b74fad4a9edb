/*
 * Builds a directory tree whose top nodes are managed domains and whose child nodes are loaded on
 * demand. AddDomainNodes asks the subclass, through CanAddDomain, which domains to show, and may
 * expand one selected domain at once. LoadChildNodes and FetchChildNodes bind to the path stored
 * in a node's ExtraInfo and hand the object to a fetcher chosen by CreateFetcher. Fetchers add
 * found objects as children and give every object that is not a leaf type a placeholder child,
 * which makes the node expandable. The object types searched for come from configuration and are
 * cached for each presenter instance.
 */
using Daldalio.Adaxes.Adsi.Utils;
namespace Daldalio.Adaxes.Web.Common.Controls
{
	using Daldalio.Adaxes.Adsi;
	using Daldalio.Adaxes.Interop.Adsi;
	using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
	using Daldalio.Adaxes.Ldap;
	using System;
	using System.Collections.Generic;
	using Daldalio.Adaxes.Web.Configuration;
	using Daldalio.Adaxes.Web.Resources;
	using Daldalio.Adaxes.Web.Utils;
	using System.Runtime.InteropServices;

	public abstract class DirectoryTreeViewPresenter : TreeViewPresenter
	{
		protected const string ActiveDirectoryNodeIcon = "activedirectory.small.png";
		protected const string BusinessUnitContainerIcon = "businessunits.small.png";
		protected const string BusinessUnitContainerIconBusy = "businessunits.small.busy.png";

		/// <summary>
		/// Shared, lazily sorted list of types that never get an expand placeholder.
		/// </summary>
		private static string[] leafObjectTypes;
		
		/// <summary>
		/// Per-instance cache of the configured tree types; it is filled on first use by
		/// CreateFetchingObjectTypes.
		/// </summary>
		private IList<string> fetchingObjectTypes;

		protected abstract bool CanAddDomain(IAdmManagedDomainInfo managedDomainInfo);

		protected DirectoryTreeViewPresenter(IView view)
			: base(view)
		{
		}

		public override void LoadChildNodes(TreeViewNodeInfo parentNode)
		{
			if (parentNode == null)
			{
				throw new ArgumentNullException("parentNode");
			}

			FetchChildNodes(parentNode);
		}

		private static string[] LeafObjectTypes
		{
			get
			{
				if (leafObjectTypes == null)
				{
					string[] objectTypes = { "group", "user", "contact", "inetOrgPerson", "computer" };
					// Sorted with OrdinalIgnoreCase because AddObjectsAsChildren binary-searches
					// this array with the same comparer; the order becomes computer, contact,
					// group, inetOrgPerson, user.
					Array.Sort(objectTypes, StringComparer.OrdinalIgnoreCase);
					leafObjectTypes = objectTypes;
				}

				return leafObjectTypes;
			}
		}

		private IList<string> FetchingObjectTypes
		{
			get
			{
				if (this.fetchingObjectTypes == null)
				{
					this.fetchingObjectTypes = CreateFetchingObjectTypes();
				}

				return this.fetchingObjectTypes;
			}
		}

		protected void AddDomainNodes(ICollection<TreeViewNodeInfo> targetCollection, string selectedDomain)
		{
			if (targetCollection == null)
			{
				throw new ArgumentNullException("targetCollection");
			}

			// Domains are added in the order the service returns them; the subclass filter decides
			// which ones appear.
			IADsCollection domains = this.NearestService.GetManagedDomains();

			foreach (IAdmManagedDomainInfo domainInfo in domains)
			{
				if (this.CanAddDomain(domainInfo))
				{
					// A null or empty selectedDomain expands no domain; a name that matches
					// without regard to case expands that domain and loads its children now.
					bool expandNode = !String.IsNullOrEmpty(selectedDomain) &&
					 StringComparer.OrdinalIgnoreCase.Equals(selectedDomain, domainInfo.Name);

					TreeViewNodeInfo nodeInfo = this.CreateDomainNode(domainInfo, expandNode);
					targetCollection.Add(nodeInfo);
				}
			}
		}

		protected virtual IList<string> CreateFetchingObjectTypes()
		{
			List<string> objectTypes = new List<string>();

			// Only object types marked for display in the tree are searched for; an empty result
			// makes the child search add nothing.
			foreach (ObjectTypeElement objectTypeElement in WebInterfaceSection.ReadOnlyInstance.ObjectTypes)
			{
				if (objectTypeElement.DisplayInTreeView)
				{
					objectTypes.Add(objectTypeElement.Name);
				}
			}

			return objectTypes;
		}

		internal virtual TreeViewNodeFetcher CreateFetcher(IAdmTop parentObject, DirectoryTreeViewPresenter presenter)
		{
			return new ChildObjectsFetcher(parentObject, presenter);
		}

		protected void FetchChildNodes(TreeViewNodeInfo parentNode)
		{
			if (parentNode == null)
			{
				throw new ArgumentNullException("parentNode");
			}

			// Nodes without a path, such as non-operating domain nodes, get no children.
			string sPath = (string)parentNode.ExtraInfo;

			if (sPath == null)
			{
				return;
			}

			IAdmTop parentObject;

			try
			{
				parentObject = this.BindToDirectoryObject(sPath);
			}
			catch (COMException comEx)
			{
				const int ERROR_DS_NO_SUCH_OBJECT = 8240;
				const int ERROR_DS_NO_ATTRIBUTE_OR_VALUE = 8202;

				// A missing object or attribute is shown as the generic browse error; any other
				// COM failure shows its own message. In both cases the error becomes a child node
				// of the node being expanded.
				if (comEx.ErrorCode == Interop.ComHresult.FromWin32(ERROR_DS_NO_SUCH_OBJECT) || 
					comEx.ErrorCode == Interop.ComHresult.FromWin32(ERROR_DS_NO_ATTRIBUTE_OR_VALUE))
				{
					parentNode.Nodes.Add(CreateErrorNode(CommonStrings.ErrorBrowseObject, null));
				}
				else
				{
					// display COM error description
					parentNode.Nodes.Add(CreateErrorNode(comEx.Message, null));
				}

				return;
			}

			// The subclass may choose a different fetcher for special object classes.
			TreeViewNodeFetcher fetcher = CreateFetcher(parentObject, this);
			fetcher.FetchNodes(parentNode);
		}

		private TreeViewNodeInfo CreateDomainNode(IAdmManagedDomainInfo domainInfo, bool expandNode)
		{
			// If the configuration has no domainDns entry, the domain node is created without
			// icons.
			ObjectTypeElement domainTypeElement = WebInterfaceSection.ReadOnlyInstance.ObjectTypes["domainDns"];

			string domainIcon = null;
			string domainIconBusy = null;

			if (domainTypeElement != null)
			{
				domainIcon = domainTypeElement.Icons[ObjectTypeIconType.Small];
				domainIconBusy = domainTypeElement.Icons[ObjectTypeIconType.SmallBusy];
			}

			if (domainInfo.Status == ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_OPERATING)
			{
				TreeViewNodeInfo domainNode = new TreeViewNodeInfo(domainInfo.Name, domainIcon);
				domainNode.IconBusy = domainIconBusy;
				// The path is built from the domain name and its default naming context; expanding
				// the node binds to this path.
				domainNode.ExtraInfo = new AdsPath(domainInfo.Name, domainInfo.DefaultNamingContext).ToString();

				if (expandNode)
				{
					domainNode.Expanded = true;
					// The selected domain gets its children now rather than through a placeholder,
					// so it appears already open.
					FetchChildNodes(domainNode);
				}
				else
				{
					domainNode.AddFakeNode = true;
				}

				return domainNode;
			}

			// Non-operating domains get no path and no placeholder, so they cannot be expanded.
			// Their icon and tooltip show whether the domain is inactive or, for any other status,
			// unregistered.
			TreeViewNodeInfo inactiveDomainNode;

			if (domainInfo.Status == ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_INACTIVE)
			{
				inactiveDomainNode = new TreeViewNodeInfo(domainInfo.Name, "domain.small.unavailable.png");
				inactiveDomainNode.ToolTip = CommonStrings.DomainIsUnavailable;
			}
			else
			{
				inactiveDomainNode = new TreeViewNodeInfo(domainInfo.Name, "domain.small.unregistered.png");
				inactiveDomainNode.ToolTip = CommonStrings.DomainIsUnregistered;
			}

			return inactiveDomainNode;
		}

		/// <summary>
		/// Holds the bound parent object and the owning presenter for one expansion; subclasses run
		/// the search and fill the node.
		/// </summary>
		internal abstract class TreeViewNodeFetcher
		{
			private IAdmTop parentObject;
			private DirectoryTreeViewPresenter presenter;

			public abstract void FetchNodes(TreeViewNodeInfo nodeInfo);

			protected TreeViewNodeFetcher(IAdmTop parentObject, DirectoryTreeViewPresenter presenter)
			{
				this.parentObject = parentObject;
				this.presenter = presenter;
			}

			protected IAdmTop ParentObject
			{
				get
				{
					return this.parentObject;
				}
			}

			protected DirectoryTreeViewPresenter Presenter
			{
				get
				{
					return this.presenter;
				}
			}

			protected static void AddObjectsAsChildren(TreeViewNodeInfo parentNode, IList<DirectoryObjectInfo> childObject)
			{
				foreach (DirectoryObjectInfo dirObjInfo in childObject)
				{
					TreeViewNodeInfo childNodeInfo = new TreeViewNodeInfo(dirObjInfo);

					// A type not found in the leaf list gets a placeholder. For example, "User" is
					// found, so its node is not expandable, while "organizationalUnit" is not
					// found and its node gets a placeholder.
					childNodeInfo.AddFakeNode = (Array.BinarySearch(DirectoryTreeViewPresenter.LeafObjectTypes, 
												dirObjInfo.ObjectType, StringComparer.OrdinalIgnoreCase) < 0);
					parentNode.Nodes.Add(childNodeInfo);
				}
			}
		}

		private class ChildObjectsFetcher : TreeViewNodeFetcher
		{
			public ChildObjectsFetcher(IAdmTop parentObject, DirectoryTreeViewPresenter presenter)
				: base(parentObject, presenter)
			{
			}

			public override void FetchNodes(TreeViewNodeInfo nodeInfo)
			{
				// With no types configured for the tree, no search is run and the node stays
				// empty.
				if (this.Presenter.FetchingObjectTypes.Count == 0)
				{
					return;
				}

				DirectoryObjectSearcher searcher = new DirectoryObjectSearcher(this.ParentObject);
				searcher.SearchFilter = 
					FilterBuilder.CombineWithOr("objectCategory", this.Presenter.FetchingObjectTypes);

				// Only direct children are searched, combined with OR over objectCategory for each
				// configured type, sorted by name, capped at the configured limit and without
				// chasing referrals.
				searcher.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL;
				searcher.SetPropertiesToLoad("objectClass", "description");
				searcher.SizeLimit = WebInterfaceSection.ReadOnlyInstance.TreeViewSettings.SubnodesSizeLimit;
				searcher.Sort = new AdmSortOption("name", AdmSortDirection.Ascending);
				searcher.ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;

				IList<DirectoryObjectInfo> foundObjects = searcher.ExecuteSearch();

				AdsPath parentObjectPath = new AdsPath(((IADs)this.ParentObject).ADsPath);

				// When the parent's server name starts with the backend host name, the results are
				// re-sorted so that containers come first and then names follow.
				if (parentObjectPath.Server.StartsWith(this.Presenter.NearestService.Backend.DnsHostName,
													StringComparison.OrdinalIgnoreCase))
				{
					List<DirectoryObjectInfo> foundObjectsList = new List<DirectoryObjectInfo>(foundObjects);
					foundObjectsList.Sort(DirectoryTreeViewPresenter.ContainerOnTopComparer.Instance);
					foundObjects = foundObjectsList;
				}

				// insert found items
				AddObjectsAsChildren(nodeInfo, foundObjects);

				// if too many then add warning
				if (searcher.IsSizeLimitExceeded)
				{
					// Limit warnings are appended after the results, size first and then time, so
					// both can appear.
					TreeViewNodeInfo limitNode = TreeViewPresenter.CreateErrorNode(Strings.SizeLimitExceeded, 
																					CommonStrings.SizeLimitConfig);
					nodeInfo.Nodes.Add(limitNode);
				}

				if (searcher.IsTimeLimitExceeded)
				{
					TreeViewNodeInfo limitNode = TreeViewPresenter.CreateErrorNode(Strings.TimeLimitExceeded, null);
					nodeInfo.Nodes.Add(limitNode);
				}
			}
		}

		/// <summary>
		/// Orders nulls first, then objects of type container ahead of other types, then everything
		/// else by name, all without regard to case. For example, user "Alice" and container "Zeta"
		/// sort as Zeta, Alice, while two users, or a user and a group, sort by name.
		/// </summary>
		private class ContainerOnTopComparer : Comparer<DirectoryObjectInfo>
		{
			private static ContainerOnTopComparer instance = new ContainerOnTopComparer();

			public static ContainerOnTopComparer Instance
			{
				get
				{
					return instance;
				}
			}

			public override int Compare(DirectoryObjectInfo x, DirectoryObjectInfo y)
			{
				// nulls are smaller
				if (x == null && y == null)
				{
					return 0;
				}

				if (x == null)
				{
					// x == null, y != null
					return -1;
				}

				if (y == null)
				{
					// x != null, y == null
					return 1;
				}

				if (!StringComparer.OrdinalIgnoreCase.Equals(x.ObjectType, y.ObjectType))
				{
					// containers go before objects of other types
					if (StringComparer.OrdinalIgnoreCase.Equals("container", x.ObjectType))
					{
						return -1;
					}
					if (StringComparer.OrdinalIgnoreCase.Equals("container", y.ObjectType))
					{
						return 1;
					}
				}

				return StringComparer.OrdinalIgnoreCase.Compare(x.Name, y.Name);
			}

		}
	}
}
