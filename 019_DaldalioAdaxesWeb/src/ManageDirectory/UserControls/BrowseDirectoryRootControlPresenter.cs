/*
 * Fills the directory browsing root view with two optional panes, managed domains grouped by
 * forest and business units, each chosen by a web interface configuration flag. Load sets each
 * pane's visibility and queries data only for the panes that are shown. The domain pane sums
 * domains across all forests from the managed domain cache to pick a label and to choose between
 * the forest list and an empty panel. The business unit pane runs directory searches under the
 * business units configuration container and falls back to an error panel when a directory call
 * fails.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
	public class BrowseDirectoryRootControlPresenter
		: AuthenticatedUserPresenter<IBrowseDirectoryRootControl>
	{
		public BrowseDirectoryRootControlPresenter(IBrowseDirectoryRootControl view) : base(view)
		{
		}

		public void Load()
		{
			//check active directory
			if (WebInterfaceSection.ReadOnlyInstance.HomeComponent.ActiveDirectoryVisible)
			{
				View.ActiveDirectoryPaneVisible = true;
				LoadDomainsInfo();
			}
			else
			{
				View.ActiveDirectoryPaneVisible = false;
			}

			//check business unit
			if (WebInterfaceSection.ReadOnlyInstance.HomeComponent.BusinessUnitsVisible)
			{
				View.BusinessUnitPaneVisible = true;
				LoadBusinessUnitsInfo();
			}
			else
			{
				View.BusinessUnitPaneVisible = false;
			}
		}


		private void LoadDomainsInfo()
		{
			// GetForests supplies the forests whose domain lists are summed below, so the label
			// counts domains, not forests.
			ManagedDomainCache forestCache = new ManagedDomainCache(View.Context);

			//gets domains
			IList<ManagedForest> forests = forestCache.GetForests();
			int domainCount = 0;
            foreach (var forest in forests)
            {
                domainCount += forest.Domains.Count;    
            }

			//sets labels according to domain count
			if (domainCount == 0)
			{
				View.DomainCountLabelText = ManageDirectoryStrings.NoRegistredDomains;
				View.ForestRepeaterVisible = false;
				View.NoDomainsPanelVisible = true;
			}
			else
			{
				View.ForestRepeaterVisible = true;
				View.NoDomainsPanelVisible = false;

				// Exactly one domain uses a fixed singular text; two or more format the count into
				// the plural text, e.g. 3 domains formats RegisteredDomains with 3.
				if (domainCount == 1)
					View.DomainCountLabelText = ManageDirectoryStrings.RegisteredDomain;
				else
					View.DomainCountLabelText = string.Format(CultureInfo.CurrentCulture, ManageDirectoryStrings.RegisteredDomains, domainCount);

				View.DataBindForests(forests);
			}
		}


		/// <summary>
		/// The count uses its own searcher, and a second searcher is reused for the two listing
		/// queries, so each step must set its own filter and scope before running.
		/// </summary>
		private void LoadBusinessUnitsInfo()
		{
			try
			{
				IAdmTop container = BindToDirectoryObject(NearestService.Backend.GetConfigurationContainerPath("BusinessUnits"));
				DirectoryObjectSearcher searcher = new DirectoryObjectSearcher(container);

				//loads business units
				searcher.CacheResults = false;
				searcher.SearchFilter = FilterBuilder.Create("objectCategory", "adm-BusinessUnit");
				// Subtree scope counts units at any depth, while the listing further down uses
				// one-level scope, so the count can exceed the listed units when units sit inside
				// sub-containers.
				searcher.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
				// Requesting the "1.1" attribute asks LDAP to return no attributes, since only the
				// number of results is used.
				searcher.SetPropertiesToLoad(new string[] { "1.1" });
				int businessUnitCount = searcher.ExecuteSearch().Count;

				if (businessUnitCount == 0)
					View.BusinessUnitCountLabelText = ManageDirectoryStrings.NoUnits;
				else if (businessUnitCount == 1)
					View.BusinessUnitCountLabelText = ManageDirectoryStrings.Unit;
				else
					View.BusinessUnitCountLabelText = string.Format(CultureInfo.CurrentCulture, ManageDirectoryStrings.Units, businessUnitCount);

				searcher = new DirectoryObjectSearcher(container);
				searcher.CacheResults = false;
				searcher.SearchFilter = FilterBuilder.Create("objectCategory", "container");
				searcher.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL;
				searcher.Sort = new AdmSortOption("cn", AdmSortDirection.Ascending);

				IList<DirectoryObjectInfo> containers = searcher.ExecuteSearch();
				if (containers.Count == 0)
				{
					View.BusinessUnitContainerRepeaterVisible = false;
				}
				else
				{
					View.BusinessUnitContainerRepeaterVisible = true;
					View.DataBindBusinessUnitContainers(containers);
				}

				// Only the filter changes here, so this query keeps the one-level scope and the cn
				// sort set for the containers query and lists only units directly under the
				// container.
				searcher.SearchFilter = FilterBuilder.Create("objectCategory", "adm-BusinessUnit");
				IList<DirectoryObjectInfo> units = searcher.ExecuteSearch();
				if (units.Count == 0)
				{
					View.BusinessUnitRepeaterVisible = false;
				}
				else
				{
					View.BusinessUnitRepeaterVisible = true;
					View.DataBindBusinessUnits(units);
				}

				if (containers.Count == 0 && units.Count == 0)
				{
					View.NoBusinessUnitPanelVisible = true;
					View.NoBusinessUnitPanelText = ManageDirectoryStrings.NoBusinessUnitsFound;
				}
				else
				{
					View.NoBusinessUnitPanelVisible = false;
				}
			}
			catch (COMException comEx)
			{
				// A failure at any step, even after some repeaters were bound, resets the pane to
				// an empty state with no units.
				View.BusinessUnitCountLabelText = ManageDirectoryStrings.NoUnits;
				View.BusinessUnitContainerRepeaterVisible = false;
				View.BusinessUnitRepeaterVisible = false;
				View.NoBusinessUnitPanelVisible = true;

				//if the error is "not enough rights" - show custom error message
				if (comEx.ErrorCode == ComHresult.FromWin32(ErrorDsNoSuchObject) ||
					comEx.ErrorCode == ComHresult.FromWin32(ErrorDsNoAttributeOrValue))
				{
					View.NoBusinessUnitPanelText = ManageDirectoryStrings.ErrorNotAllowedBusinessUnits;
				}
				else
				{
					// Any other COM error shows its raw message. The two known codes are converted
					// from Win32 form to HRESULTs before being compared with ErrorCode.
					View.NoBusinessUnitPanelText = comEx.Message;
				}
			}
		}


		private const int ErrorDsNoSuchObject = 8240;
		private const int ErrorDsNoAttributeOrValue = 8202;
	}
}
