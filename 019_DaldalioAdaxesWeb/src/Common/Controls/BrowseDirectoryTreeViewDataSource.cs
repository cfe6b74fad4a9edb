/*
 * Builds the nodes of a directory browsing tree. The roots can be the managed domains, listed
 * directly or grouped under one Active Directory node, plus an optional business units node.
 * FetchDefaultRootNodes gathers domain nodes through FetchDomainNodes, which asks CanAddDomain
 * about each domain using the display settings, and then opens the path down to the previously
 * selected object. When a node is expanded, CreateFetcher uses a business unit member search for
 * adm-BusinessUnit objects and the ordinary child search for everything else. The display options
 * are carried between requests by SaveState and RestoreState, which write and read the same keys.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

using Adxs = Daldalio.Adaxes.Adsi;
using Ldap = Daldalio.Adaxes.Ldap;
using AdmAdsi = Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	public class BrowseDirectoryTreeViewDataSource : DirectoryTreeViewDataSource
	{
		/// <summary>
		/// These are the keys for the display options in the state dictionary. SaveState writes
		/// some of them as equal string literals, so a renamed key has to be changed in both
		/// places.
		/// </summary>
		private const string displayDomainsKey = "DisplayDomains";
		private const string displayNonOperationalDomainsKey = "DisplayNonOperationalDomains";
		private const string displayUnderActiveDirectoryNodeKey = "DisplayUnderActiveDirectoryNode";
		private const string domainsToDisplayKey = "DomainsToDisplay";
		private const string dispayBusinessUnitsNodeKey = "DisplayBusinessUnitsNode";
		private const string displayOnlyBindableDomainsKey = "DisplayOnlyBindableDomains";

		private bool displayDomains;
		private bool displayBusinessUnitsNode;
		/// <summary>
		/// This object is created once and exposed through a getter only, so callers change its
		/// properties rather than replace it.
		/// </summary>
		private BrowseDirectoryDisplayDomainsSettings displayDomainsSettings = new BrowseDirectoryDisplayDomainsSettings();

		public BrowseDirectoryTreeViewDataSource(IHttpContext context)
			: base(context)
		{ }

		public override string CallbackRequestHandlerKey
		{
			get { return "BrowseDirectoryTreeViewHandler"; }
		}

		/// <summary>
		/// Domains come first, then the business units node. If the Active Directory node itself
		/// matches the selection, it is marked selected and the later ExpandSelectedNode calls are
		/// skipped.
		/// </summary>
		protected override IList<TreeViewNodeInfo> FetchDefaultRootNodes(string selectedNodeExtraInfo)
		{
			List<TreeViewNodeInfo> nodes = new List<TreeViewNodeInfo>();
			bool selectedNodeExpanded = false;

			if (displayDomains)
			{
				TreeViewNodeInfo adActiveDirectoryNode = null;
				IList<TreeViewNodeInfo> adRootDomainNodes;
				if (displayDomainsSettings.DisplayUnderActiveDirectoryNode)
				{
					// This node's extra info is the searcher's root ADs path, and the selection
					// string is compared against that path below.
					adActiveDirectoryNode = CreateNode(Resources.Strings.ActiveDirectory, "activedirectory.small.png", null, null, DirectoryObjectSearcher.RootAdsPath.ToString());
					adActiveDirectoryNode.Expanded = true;

					// This is an exact, case-sensitive comparison of the whole path string.
					if (StringComparer.Ordinal.Equals(DirectoryObjectSearcher.RootAdsPath.ToString(), selectedNodeExtraInfo))
					{
						adActiveDirectoryNode.Selected = true;
						selectedNodeExpanded = true;
					}

					// With grouping on, domain nodes become children of the Active Directory node;
					// otherwise they go straight into the root list.
					adRootDomainNodes = adActiveDirectoryNode.Nodes;
				}
				else
				{
					adRootDomainNodes = nodes;
				}

				foreach (TreeViewNodeInfo domainNode in FetchDomainNodes())
					adRootDomainNodes.Add(domainNode);

				// If CanAddDomain accepted no domain, the Active Directory node is dropped, so an
				// empty group is never returned.
				if (adActiveDirectoryNode != null && adRootDomainNodes.Count > 0)
				{
					nodes.Add(adActiveDirectoryNode);
				}

				// Only the domain nodes are searched here, not the business units node added
				// later.
				if (!selectedNodeExpanded)
					ExpandSelectedNode(adRootDomainNodes, selectedNodeExtraInfo);
			}

			if (displayBusinessUnitsNode)
			{
				TreeViewNodeInfo businessUnitsNode = CreateBusinessUnitsRootNode();
				nodes.Add(businessUnitsNode);

				if (!selectedNodeExpanded)
					ExpandSelectedNode(new TreeViewNodeInfo[] { businessUnitsNode }, selectedNodeExtraInfo);
			}

			return nodes;
		}

		/// <summary>
		/// An operating domain always reaches the further checks. Other statuses reach them only
		/// when DisplayNonOperationalDomains is set. Then the bindable check and the name list
		/// apply. A null list means no name filter. Example: with DomainsToDisplay set to
		/// {"corp.local"}, an operating domain named "CORP.LOCAL" passes, because the comparison
		/// ignores case.
		/// </summary>
		protected override bool CanAddDomain(ManagedDomain domainInfo)
		{
			if (domainInfo == null)
				throw new ArgumentNullException("domainInfo");

			if (domainInfo.Status == ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_OPERATING || displayDomainsSettings.DisplayNonOperationalDomains)
			{
				if (displayDomainsSettings.DisplayOnlyBindableDomains && !domainInfo.IsDefaultContextBindable)
				{
					return false;
				}

				string[] domainsToShow = displayDomainsSettings.DomainsToDisplay;
				if (domainsToShow == null)
					return true;

				return domainsToShow.Contains(domainInfo.Name, StringComparer.OrdinalIgnoreCase);
			}

			return false;
		}

		internal override TreeViewNodeFetcher CreateFetcher(AdmAdsi.IAdmTop parentObject)
		{
			// The class name is compared without regard to case, so any casing of adm-BusinessUnit
			// picks the member fetcher.
			if (StringComparer.OrdinalIgnoreCase.Equals(((AdmAdsi.IADs)parentObject).Class, "adm-BusinessUnit"))
				return new BusinessUnitMembersFetcher(parentObject, this);

			return base.CreateFetcher(parentObject);
		}

		/// <summary>
		/// Lists the members of one business unit with a subtree search, using a filter that the
		/// helper derives from the unit.
		/// </summary>
		private class BusinessUnitMembersFetcher : TreeViewNodeFetcher
		{
			public BusinessUnitMembersFetcher(AdmAdsi.IAdmTop parentObject, BrowseDirectoryTreeViewDataSource dataSource)
				: base(parentObject, dataSource)
			{ }

			public override IList<TreeViewNodeInfo> FetchNodes()
			{
				List<TreeViewNodeInfo> nodes = new List<TreeViewNodeInfo>();
				bool sizeLimitExceeded;
				// The helper also sets sizeLimitExceeded. That flag is checked after the search
				// together with the searcher's own flag.
				string filter = Utils.AdsiHelper.GetSearchFilterForBusinessUnitMembers(ParentObject, DataSource.SizeLimit, out sizeLimitExceeded);

				// A null or empty filter ends the method with an empty list, without a size-limit
				// node.
				if (String.IsNullOrEmpty(filter))
					return nodes;

				DirectoryObjectSearcher searcher = new DirectoryObjectSearcher(ParentObject);
				searcher.SearchFilter = filter;
				searcher.SearchScope = AdmAdsi.ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
				searcher.SetPropertiesToLoad(PropertiesToFetch);
				searcher.Sort = new AdmSortOption("name", AdmSortDirection.Ascending);
				searcher.VirtualRoot = true;
				searcher.ReferralChasing = AdmAdsi.ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;
				searcher.SizeLimit = DataSource.SizeLimit;

				IList<DirectoryObjectInfo> result = searcher.ExecuteSearch();
				ConvertToTreeViewNodes(nodes, result);

				// Either flag adds one error node after the members that were found.
				if (sizeLimitExceeded || searcher.IsSizeLimitExceeded)
				{
					var pastTheLimitNode = TreeViewDataSource.CreateErrorNode(Resources.Strings.SizeLimitExceeded, Resources.Strings.BusinessUnitSizeLimitDescription);
					nodes.Add(pastTheLimitNode);
				}

				return nodes;
			}
		}

		/// <summary>
		/// The base state is written first. After that, only non-default values are stored: false
		/// flags and a null domain list are left out. RestoreState then leaves the matching fields
		/// at their defaults.
		/// </summary>
		protected override void SaveState(IDictionary<string, object> state)
		{
			if (state == null)
				throw new ArgumentNullException("state");

			base.SaveState(state);

			if (displayDomains)
				state.Add("DisplayDomains", displayDomains);

			if (displayDomainsSettings.DisplayNonOperationalDomains)
				state.Add("DisplayNonOperationalDomains", displayDomainsSettings.DisplayNonOperationalDomains);

			if (displayDomainsSettings.DisplayUnderActiveDirectoryNode)
				state.Add(displayUnderActiveDirectoryNodeKey, displayDomainsSettings.DisplayUnderActiveDirectoryNode);

			string[] domains = displayDomainsSettings.DomainsToDisplay;
			if (domains != null)
				state.Add("DomainsToDisplay", domains);

			if (displayDomainsSettings.DisplayOnlyBindableDomains)
				state.Add(displayOnlyBindableDomainsKey, displayDomainsSettings.DisplayOnlyBindableDomains);

			if (displayBusinessUnitsNode)
				state.Add(dispayBusinessUnitsNodeKey, displayBusinessUnitsNode);
		}

		/// <summary>
		/// Each value is read only if its key is present, so a missing key leaves the field
		/// unchanged.
		/// </summary>
		protected override void RestoreState(Dictionary<string, object> state)
		{
			if (state == null)
				throw new ArgumentNullException("state");

			base.RestoreState(state);

			if (state.ContainsKey(displayDomainsKey))
				this.displayDomains = (bool)state[displayDomainsKey];

			if (state.ContainsKey(displayNonOperationalDomainsKey))
				this.displayDomainsSettings.DisplayNonOperationalDomains = (bool)state[displayNonOperationalDomainsKey];

			if (state.ContainsKey(displayUnderActiveDirectoryNodeKey))
				this.displayDomainsSettings.DisplayUnderActiveDirectoryNode = (bool)state[displayUnderActiveDirectoryNodeKey];

			if (state.ContainsKey(displayOnlyBindableDomainsKey))
				this.displayDomainsSettings.DisplayOnlyBindableDomains = (bool)state[displayOnlyBindableDomainsKey];

			if (state.ContainsKey(domainsToDisplayKey))
			{
				// The domain list is read back as an ArrayList, and each element is cast to string
				// into a new array.
				ArrayList domainsToShowList = (ArrayList)state[domainsToDisplayKey];
				this.displayDomainsSettings.DomainsToDisplay = new string[domainsToShowList.Count];
				for (int i = 0; i < domainsToShowList.Count; i++)
					displayDomainsSettings.DomainsToDisplay[i] = (string)domainsToShowList[i];
			}

			if (state.ContainsKey(dispayBusinessUnitsNodeKey))
				this.displayBusinessUnitsNode = (bool)state[dispayBusinessUnitsNodeKey];
		}

		public bool DisplayDomains
		{
			get { return displayDomains; }
			set { displayDomains = value; }
		}

		public BrowseDirectoryDisplayDomainsSettings DisplayDomainsSettings
		{
			get { return this.displayDomainsSettings;}
		}

		public bool DisplayBusinessUnitsNode
		{
			get { return displayBusinessUnitsNode; }
			set { displayBusinessUnitsNode = value; }
		}
	}
}
