/*
 * Base data source for directory tree views. Root nodes come from a configured list of object
 * paths or, when none is set, from the subclass's default roots. Child nodes come from binding to
 * the parent object and running a fetcher against it. ExpandSelectedNode walks down from the roots
 * along the distinguished name of the previously selected object, loading children at each level,
 * so the tree opens with that object already showing. For an ordinary parent, children come from a
 * one-level search sorted by name; nodes of leaf types get no placeholder child. The filter, size
 * limit and custom root paths are carried between requests by SaveState and RestoreState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Collections;

using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Adsi;
using Adxs = Daldalio.Adaxes.Adsi;
using Ldap = Daldalio.Adaxes.Ldap;
using Resources = Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	public abstract class DirectoryTreeViewDataSource : TreeViewDataSource
	{
		private const string fetchChildNodesFilterKey = "FetchChildNodesFilter";
		private const string customRootNodesExtraInfoKey = "CustomRootNodesExtraInfo";
		private const string sizeLimitKey = "SizeLimit";

		/// <summary>
		/// Nodes of these types, matched without regard to case, are created without a fake child
		/// node; nodes of every other type get one.
		/// </summary>
		private static readonly HashSet<string> leafObjectTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "group", "user", "contact", "inetOrgPerson", "computer" };

		/// <summary>
		/// When not null, these paths replace the subclass's default roots.
		/// </summary>
		private string[] customRootNodesExtraInfo;
		private string fetchChildNodesFilter;
		/// <summary>
		/// Zero is not saved by SaveState. The value is passed unchanged to every searcher as its
		/// size limit.
		/// </summary>
		private int sizeLimit;

		protected DirectoryTreeViewDataSource(IHttpContext context)
			: base(context)
		{
		}

		protected abstract bool CanAddDomain(ManagedDomain domainInfo);
		protected abstract IList<TreeViewNodeInfo> FetchDefaultRootNodes(string selectedNodeExtraInfo);

		/// <summary>
		/// An empty but non-null array still takes the custom branch and yields no roots.
		/// </summary>
		public override IList<TreeViewNodeInfo> FetchRootNodes(string selectedNodeExtraInfo)
		{
			if (this.customRootNodesExtraInfo == null)
			{
				return FetchDefaultRootNodes(selectedNodeExtraInfo);
			}

			List<TreeViewNodeInfo> nodes = CreateCustomRootNodes();

			ExpandSelectedNode(nodes, selectedNodeExtraInfo);

			return nodes;
		}

		/// <summary>
		/// A bind failure becomes a list holding one error node instead of an exception.
		/// CreateFetcher decides how the children are listed.
		/// </summary>
		public override IList<TreeViewNodeInfo> FetchChildNodes(string parentNodeExtraInfo)
		{
			if (parentNodeExtraInfo == null)
				throw new ArgumentNullException("parentNodeExtraInfo");

			string parentNodeExtraInfoCopy = parentNodeExtraInfo;

			// This list is used to store the error nodes generated.
			List<TreeViewNodeInfo> errorNodes = new List<TreeViewNodeInfo>();

			// Get the adm object.
			IAdmTop parentObject;
			try
			{
				parentObject = BindToDirectoryObject(parentNodeExtraInfoCopy);
			}
			catch (COMException ex)
			{
				// 8240 - There is no such object on the server, and
				// 8202 - The specified attribute or value does not exist
				if (ex.ErrorCode == ComHresult.FromWin32(8240) || ex.ErrorCode == ComHresult.FromWin32(8202))
				{
					// The two not-found codes get a general message; any other COM error shows its
					// own message.
					errorNodes.Add(CreateErrorNode(Resources.Strings.ErrorBrowseObject, null));
				}
				else
				{
					errorNodes.Add(CreateErrorNode(ex.Message, null));
				}
				return errorNodes;
			}

			// CreateFetcher is virtual, so subclasses can supply their own fetcher for certain
			// object classes.
			TreeViewNodeFetcher fetcher = CreateFetcher(parentObject);

			return fetcher.FetchNodes();
		}

		/// <summary>
		/// Lists the children of one bound object. It keeps the owning data source so that it can
		/// read settings such as SizeLimit and FetchChildNodesFilter.
		/// </summary>
		abstract internal class TreeViewNodeFetcher
		{
			private IAdmTop parentObject;
			private DirectoryTreeViewDataSource dataSource;

			protected TreeViewNodeFetcher(IAdmTop parentObject, DirectoryTreeViewDataSource dataSource)
			{
				this.parentObject = parentObject;
				this.dataSource = dataSource;
			}

			protected IAdmTop ParentObject { get { return this.parentObject; } }
			protected DirectoryTreeViewDataSource DataSource { get { return this.dataSource; } }

			public abstract IList<TreeViewNodeInfo> FetchNodes();

			/// <summary>
			/// Appends to the caller's list in the order of the search results. Only leaf types go
			/// without the fake node.
			/// </summary>
			protected void ConvertToTreeViewNodes(IList<TreeViewNodeInfo> nodes, IList<DirectoryObjectInfo> directoryObjects)
			{
				foreach (DirectoryObjectInfo directoryObject in directoryObjects)
				{
					TreeViewNodeInfo node = DataSource.CreateNode(directoryObject);
					node.AddFakeNode = !IsLeafObjectType(directoryObject.ObjectType);
					nodes.Add(node);
				}
			}
		}

		private class ChildObjectsFetcher : TreeViewNodeFetcher
		{
			public ChildObjectsFetcher(IAdmTop parentObject, DirectoryTreeViewDataSource dataSource)
				: base(parentObject, dataSource)
			{ }

			public override IList<TreeViewNodeInfo> FetchNodes()
			{
				DirectoryObjectSearcher searcher = new DirectoryObjectSearcher(base.ParentObject);
				// When no filter is configured, every direct child matches.
				searcher.SearchFilter = DataSource.FetchChildNodesFilter ?? "(objectClass=*)";
				searcher.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL;
				searcher.SetPropertiesToLoad(TreeViewDataSource.PropertiesToFetch);
				searcher.Sort = new AdmSortOption("name", AdmSortDirection.Ascending);
				searcher.ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;
				searcher.SizeLimit = DataSource.SizeLimit;

				IList<DirectoryObjectInfo> result = searcher.ExecuteSearch();

				Adxs.AdsPath parentObjectPath = new Adxs.AdsPath(((IADs)ParentObject).ADsPath);
				IAdmService service = AdaxesServiceFactory.Instance.GetNearestService(DataSource.Context);
				// The server part of the parent's path is compared by prefix, ignoring case,
				// against the nearest service's backend host. When it matches, the results are
				// re-sorted with containers first. Otherwise they keep the name order from the
				// search.
				if (parentObjectPath.Server.StartsWith(service.Backend.DnsHostName, StringComparison.OrdinalIgnoreCase))
				{
					List<DirectoryObjectInfo> sortedResults = new List<DirectoryObjectInfo>(result);
					sortedResults.Sort(ContainerOnTopComparer.Instance);

					result = sortedResults;
				}

				// Convert DataSet to TreeViewNodes.
				List<TreeViewNodeInfo> nodes = new List<TreeViewNodeInfo>();
				ConvertToTreeViewNodes(nodes, result);

				// The size and time limits each add their own error node at the end, so both can
				// appear.
				if (searcher.IsSizeLimitExceeded)
				{
					var pastTheLimitNode = TreeViewDataSource.CreateErrorNode(Resources.Strings.SizeLimitExceeded, Resources.Strings.SizeLimitConfig);
					nodes.Add(pastTheLimitNode);
				}

				if (searcher.IsTimeLimitExceeded)
				{
					var pastTheLimitNode = TreeViewDataSource.CreateErrorNode(Resources.Strings.TimeLimitExceeded, null);
					nodes.Add(pastTheLimitNode);
				}

				return nodes;
			}
		}

		internal virtual TreeViewNodeFetcher CreateFetcher(IAdmTop parentObject)
		{
			return new ChildObjectsFetcher(parentObject, this);
		}

		/// <summary>
		/// The node points at the business units configuration container of the nearest service. It
		/// always gets a fake node, because its contents load only on expansion.
		/// </summary>
		protected TreeViewNodeInfo CreateBusinessUnitsRootNode()
		{
			IAdmService service = AdaxesServiceFactory.Instance.GetNearestService(Context);

			string path = service.Backend.GetConfigurationContainerPath("BusinessUnits");
			TreeViewNodeInfo node = CreateNode(Resources.Strings.BusinessUnits, "businessunits.small.png", "businessunits.small.busy.png", null, path);

			node.AddFakeNode = true;

			return node;
		}

		/// <summary>
		/// Keeps the order in which the cache returns domains and drops every domain that
		/// CanAddDomain rejects.
		/// </summary>
		protected IList<TreeViewNodeInfo> FetchDomainNodes()
		{
			ManagedDomainCache domainCache = new ManagedDomainCache(Context);

			List<TreeViewNodeInfo> nodes = new List<TreeViewNodeInfo>();
			foreach (ManagedDomain domainInfo in domainCache.GetDomains(false))
			{
				if (CanAddDomain(domainInfo))
				{
					TreeViewNodeInfo node = CreateDomainNode(domainInfo);
					nodes.Add(node);
				}
			}

			return nodes;
		}

		private List<TreeViewNodeInfo> CreateCustomRootNodes()
		{
			// Only objectClass is loaded. Every custom root gets a fake node whatever its type.
			IList<DirectoryObjectInfo> objects = DirectoryObjectSearcher.SearchObjects(customRootNodesExtraInfo, new string[] { "objectClass" }, null, Context);

			List<TreeViewNodeInfo> nodes = new List<TreeViewNodeInfo>(objects.Count);
			foreach (DirectoryObjectInfo obj in objects)
			{
				TreeViewNodeInfo node = CreateNode(obj);
				node.AddFakeNode = true;
				nodes.Add(node);
			}

			return nodes;
		}

		protected static bool IsLeafObjectType(string objectType)
		{
			return leafObjectTypes.Contains(objectType);
		}

		/// <summary>
		/// An operating domain gets an ADs path built from its name and default naming context, so
		/// it can be expanded and matched during selection. Other domains get an icon and message
		/// and no extra info, so ExpandSelectedNode skips them.
		/// </summary>
		private TreeViewNodeInfo CreateDomainNode(ManagedDomain domainInfo)
		{
			string smallIcon = DirectoryObjectTypeIconManager.Instance.GetSmallIcon("domainDns", false, false);
			string smallBusyIcon = DirectoryObjectTypeIconManager.Instance.GetSmallBusyIcon("domainDns");

			if (domainInfo.Status == ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_OPERATING)
			{
				var adsPath = new Adxs.AdsPath(domainInfo.Name, domainInfo.DefaultNamingContext);
				TreeViewNodeInfo node = CreateNode(domainInfo.Name, smallIcon, smallBusyIcon, null, adsPath.ToString());
				node.AddFakeNode = true;

				return node;
			}

			TreeViewNodeInfo nonOperatingNode;
			if (domainInfo.Status == ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_INACTIVE)
			{
				nonOperatingNode = CreateNode(domainInfo.Name, "domain.small.unavailable.png", null, Resources.Strings.DomainIsUnavailable, null);
			}
			else
			{
				nonOperatingNode = CreateNode(domainInfo.Name, "domain.small.unregistered.png", null, Resources.Strings.DomainIsUnregistered, null);
			}

			return nonOperatingNode;
		}

		/// <summary>
		/// Only DN-type paths are handled. A null, empty or other kind of path leaves the nodes
		/// unchanged.
		/// </summary>
		protected void ExpandSelectedNode(IList<TreeViewNodeInfo> nodes, string selectedNodePath)
		{
			if (String.IsNullOrEmpty(selectedNodePath))
				return;

			Adxs.AdsPath selectedNodeAdsPath = new Adxs.AdsPath(selectedNodePath);
			if (selectedNodeAdsPath.PathType != Adxs.AdsPathType.DN)
				return;

			Ldap.DN selectedNodeDN = new Ldap.DN(selectedNodeAdsPath.DN);
			ExpandSelectedNode(nodes, selectedNodeDN);
		}

		/// <summary>
		/// The first node whose DN equals the selection is selected, and its children are loaded.
		/// Otherwise the first node whose DN is an ancestor is expanded, loaded and searched
		/// recursively. Example: with the selection OU=Sales,DC=corp,DC=local and the root
		/// DC=corp,DC=local, the root is expanded, then the OU child is selected. If nothing
		/// matches, nothing changes.
		/// </summary>
		private void ExpandSelectedNode(IList<TreeViewNodeInfo> nodes, Ldap.DN selectedNodeDN)
		{
			foreach (var node in nodes)
			{
				string nodePath = node.ExtraInfo;
				if (String.IsNullOrEmpty(nodePath))
					continue;

				Adxs.AdsPath nodeAdsPath = new Adxs.AdsPath(nodePath);
				if (nodeAdsPath.PathType != Adxs.AdsPathType.DN)
					continue;

				Ldap.DN nodeDN = new Ldap.DN(nodeAdsPath.DN);

				if (selectedNodeDN.Equals(nodeDN))
				{
					node.Selected = true;
					node.Expanded = true;
					FetchChildNodes(node);

					return;
				}

				if (selectedNodeDN.IsDescendantOf(nodeDN))
				{
					node.Expanded = true;
					FetchChildNodes(node);
					ExpandSelectedNode(node.Nodes, selectedNodeDN);

					return;
				}
			}
		}

		private void FetchChildNodes(TreeViewNodeInfo node)
		{
			if (node == null)
				throw new ArgumentNullException("node");

			// The placeholder is cleared before the real children are added, so the node never
			// holds both. Each call is a fresh directory query.
			node.AddFakeNode = false;

			IList<TreeViewNodeInfo> childNodes = FetchChildNodes(node.ExtraInfo);
			foreach (TreeViewNodeInfo childNode in childNodes)
			{
				node.Nodes.Add(childNode);
			}
		}

		/// <summary>
		/// Only non-default values are written, matching what RestoreState checks for.
		/// </summary>
		protected override void SaveState(IDictionary<string, object> state)
		{
			if (state == null)
				throw new ArgumentNullException("state");

			if (!String.IsNullOrEmpty(fetchChildNodesFilter))
				state.Add(fetchChildNodesFilterKey, fetchChildNodesFilter);

			if (sizeLimit != 0)
				state.Add(sizeLimitKey, sizeLimit);

			if (customRootNodesExtraInfo != null)
				state.Add(customRootNodesExtraInfoKey, customRootNodesExtraInfo);
		}

		protected override void RestoreState(Dictionary<string, object> state)
		{
			if (state == null)
				throw new ArgumentNullException("state");

			if (state.ContainsKey(fetchChildNodesFilterKey))
				this.fetchChildNodesFilter = (string)state[fetchChildNodesFilterKey];

			if (state.ContainsKey(sizeLimitKey))
				this.sizeLimit = (int)state[sizeLimitKey];

			if (state.ContainsKey(customRootNodesExtraInfoKey))
			{
				// The stored array comes back as an ArrayList and is copied into a new string
				// array.
				ArrayList nodeExtraInfo = (ArrayList)state[customRootNodesExtraInfoKey];
				this.customRootNodesExtraInfo = new string[nodeExtraInfo.Count];
				nodeExtraInfo.CopyTo(customRootNodesExtraInfo, 0);
			}
		}

		/// <summary>
		/// Nulls sort first. Between two different types, "container" sorts before the other. In
		/// every other case items sort by name, ignoring case. Example: a container named "Z" sorts
		/// before an organizationalUnit named "A", but two different non-container types sort by
		/// name only.
		/// </summary>
		private class ContainerOnTopComparer : Comparer<DirectoryObjectInfo>
		{
			private static ContainerOnTopComparer instance = new ContainerOnTopComparer();
			public static ContainerOnTopComparer Instance { get { return instance; } }

			public override int Compare(DirectoryObjectInfo x, DirectoryObjectInfo y)
			{
				if (x == null && y == null)
					return 0;

				if (x == null)
					return -1;

				if (y == null)
					return 1;

				if (!StringComparer.OrdinalIgnoreCase.Equals(x.ObjectType, y.ObjectType))
				{
					if (StringComparer.OrdinalIgnoreCase.Equals("container", x.ObjectType))
						return -1;

					if (StringComparer.OrdinalIgnoreCase.Equals("container", y.ObjectType))
						return 1;
				}

				return StringComparer.OrdinalIgnoreCase.Compare(x.Name, y.Name);
			}
		}

		public string[] CustomRootNodesExtraInfo
		{
			// Both the getter and the setter copy the array, so changes made by callers never
			// affect the stored roots.
			get { return (customRootNodesExtraInfo == null) ? null : (string[])this.customRootNodesExtraInfo.Clone(); }
			set { customRootNodesExtraInfo = (value == null) ? null : (string[])value.Clone(); }
		}

		public string FetchChildNodesFilter
		{
			get { return this.fetchChildNodesFilter; }
			set { this.fetchChildNodesFilter = value; }
		}

		public int SizeLimit
		{
			get { return this.sizeLimit; }
			set { this.sizeLimit = value; }
		}
	}
}
