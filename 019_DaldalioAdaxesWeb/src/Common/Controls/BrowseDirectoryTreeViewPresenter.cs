/*
 * Builds the browse tree's top level and decides which domains and business-unit nodes appear in
 * it. GetRootNodes either nests the domain nodes under an expanded Active Directory node or places
 * them at the top level, then may add a Business Units node that loads its children lazily.
 * CanAddDomain filters each managed domain by its status and by an optional name list from the
 * view, which is copied and sorted once. CreateFetcher sends business-unit objects to a member
 * search and every other object to the base child search.
 */
namespace Daldalio.Adaxes.Web.Common.Controls
{
	using Daldalio.Adaxes.Adsi;
	using Daldalio.Adaxes.Interop.Adsi;
	using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
	using System;
	using System.Collections.Generic;
	using Daldalio.Adaxes.Web.Configuration;
	using Daldalio.Adaxes.Web.Resources;
	using Daldalio.Adaxes.Web.Utils;

	public class BrowseDirectoryTreeViewPresenter : DirectoryTreeViewPresenter
	{
		/// <summary>
		/// Sorted copy of the view's domain filter, built on first use; null while the view
		/// supplies no list.
		/// </summary>
		private string[] onlyVisibleDomains;

		public BrowseDirectoryTreeViewPresenter(IBrowseDirectoryTreeView view)
			: base(view)
		{
		}

		public override IList<TreeViewNodeInfo> GetRootNodes()
		{
			List<TreeViewNodeInfo> rootNodes = new List<TreeViewNodeInfo>();

			ICollection<TreeViewNodeInfo> domainContainer;

			// With the Active Directory node, domains become its children and it is expanded so
			// they show at once; otherwise domains are added at the top level.
			if (View.InsertActiveDirectoryNode)
			{
				TreeViewNodeInfo rootNode = new TreeViewNodeInfo(CommonStrings.ActiveDirectory, ActiveDirectoryNodeIcon);
				rootNode.Expanded = true;
				// The root search path is stored so expanding this node can bind to the directory
				// root through FetchChildNodes.
				rootNode.ExtraInfo = DirectoryObjectSearcher.RootAdsPath.ToString();

				rootNodes.Add(rootNode);
				domainContainer = rootNode.Nodes;
			}
			else
			{
				domainContainer = rootNodes;
			}

			AddDomainNodes(domainContainer, View.SelectedDomain);

			if (View.DisplayBusinessUnitsNode)
			{
				// The Business Units node is always added at the top level, after the Active
				// Directory node or the domains.
				TreeViewNodeInfo businessUnitNode = this.CreateBusinessUnitsRootNode();
				rootNodes.Add(businessUnitNode);
			}

			return rootNodes;
		}

		protected override bool CanAddDomain(IAdmManagedDomainInfo managedDomainInfo)
		{
			if (managedDomainInfo == null)
			{
				throw new ArgumentNullException("managedDomainInfo");
			}

			// Domains that are not operating pass only when the view asks for non-operational
			// domains; the name filter then applies in both cases.
			if ((managedDomainInfo.Status == ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_OPERATING) ||
				View.DisplayNonOperationalDomains)
			{
				// No filter list means every domain that passed the status check is shown.
				if (OnlyVisibleDomains == null)
				{
					return true;
				}

				// BinarySearch needs the array sorted with the same comparer, which
				// OnlyVisibleDomains guarantees. For example, the list {"b.com", "A.com"} is
				// sorted to {"A.com", "b.com"}, so "a.COM" is found at index 0.
				if (Array.BinarySearch(OnlyVisibleDomains, managedDomainInfo.Name, StringComparer.OrdinalIgnoreCase) >= 0)
				{
					return true;
				}
			}

			return false;
		}

		protected IBrowseDirectoryTreeView View
		{
			get
			{
				return (IBrowseDirectoryTreeView)base.View;
			}
		}

		private string[] OnlyVisibleDomains
		{
			get
			{
				// The copy is made once; later changes to the view's list are not seen by this
				// presenter. While the view's list is null, the check runs again on every call.
				if (this.onlyVisibleDomains == null && View.OnlyVisibleDomains != null)
				{
					this.onlyVisibleDomains = new string[View.OnlyVisibleDomains.Count];
					View.OnlyVisibleDomains.CopyTo(this.onlyVisibleDomains, 0);

					Array.Sort(this.onlyVisibleDomains, StringComparer.OrdinalIgnoreCase);
				}

				return this.onlyVisibleDomains;
			}
		}

		internal override TreeViewNodeFetcher CreateFetcher(IAdmTop parentObject, DirectoryTreeViewPresenter presenter)
		{
			// The class name is read through IADs and compared without regard to case, so
			// "ADM-BUSINESSUNIT" also selects the member fetcher.
			if (StringComparer.OrdinalIgnoreCase.Equals(((IADs)parentObject).Class, "adm-BusinessUnit"))
			{
				return new BusinessUnitMembersFetcher(parentObject, presenter);
			}

			return base.CreateFetcher(parentObject, presenter);
		}

		private TreeViewNodeInfo CreateBusinessUnitsRootNode()
		{
			// The configuration container path becomes the node's ExtraInfo, which FetchChildNodes
			// binds to when the node is expanded.
			string businessUnitsContainerPath = NearestService.Backend.GetConfigurationContainerPath("BusinessUnits");

			TreeViewNodeInfo businessUnitsNode = new TreeViewNodeInfo(
				CommonStrings.BusinessUnits, BusinessUnitContainerIcon);

			businessUnitsNode.IconBusy = BusinessUnitContainerIconBusy;
			businessUnitsNode.ExtraInfo = businessUnitsContainerPath;
			// The placeholder child makes the node expandable, so its members are fetched only
			// when the user opens it.
			businessUnitsNode.AddFakeNode = true;

			return businessUnitsNode;
		}

		/// <summary>
		/// Lists the members of a business unit instead of its direct children, using a filter
		/// built from the unit's membership.
		/// </summary>
		private class BusinessUnitMembersFetcher : TreeViewNodeFetcher
		{
			public BusinessUnitMembersFetcher(IAdmTop parentObject, DirectoryTreeViewPresenter presenter)
				: base(parentObject, presenter)
			{
			}

			public override void FetchNodes(TreeViewNodeInfo nodeInfo)
			{
				bool isAborted;
				string filter = AdsiHelper.GetSearchFilterForBusinessUnitMembers(ParentObject,
					WebInterfaceSection.ReadOnlyInstance.TreeViewSettings.SubnodesSizeLimit, out isAborted);

				// An empty or null filter means there is nothing to search for, so the node is
				// left with no children.
				if (String.IsNullOrEmpty(filter))
				{
					return;
				}

				DirectoryObjectSearcher searcher = new DirectoryObjectSearcher(ParentObject);

				searcher.SearchFilter = filter;

				// The search covers the whole subtree below the parent, and VirtualRoot is set on
				// the searcher; results are capped at the configured sub-node limit and sorted by
				// name.
				searcher.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
				searcher.SetPropertiesToLoad("objectClass", "description");
				searcher.SizeLimit = WebInterfaceSection.ReadOnlyInstance.TreeViewSettings.SubnodesSizeLimit;
				searcher.Sort = new AdmSortOption("name", AdmSortDirection.Ascending);
				searcher.VirtualRoot = true;

				IList<DirectoryObjectInfo> foundObjects = searcher.ExecuteSearch();

				// insert found items
				AddObjectsAsChildren(nodeInfo, foundObjects);

				// if too many then add warning
				if (searcher.IsSizeLimitExceeded)
				{
					// The warning node is appended after the found members, so it shows last under
					// the business unit.
					TreeViewNodeInfo limitNode = TreeViewPresenter.CreateErrorNode(
						Strings.SizeLimitExceeded, CommonStrings.BusinessUnitSizeLimitDescription);

					nodeInfo.Nodes.Add(limitNode);
				}
			}
		}
	}
}
