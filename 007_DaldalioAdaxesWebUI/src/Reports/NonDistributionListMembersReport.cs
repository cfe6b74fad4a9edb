/*
 * Builds the search filter for a report of user accounts and contacts that belong to none of the
 * mail-enabled groups found in the managed domains. InitDirectoryGridView first collects the
 * distinguished names of every group with a mailNickname value, searching each domain from the
 * domain cache in turn. It then ORs a normal-user clause with a contact clause and ANDs that with
 * one negated memberOf clause per collected group. The report has no options control, so its
 * options description is the plain description.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Resources;

namespace Daldalio.Adaxes.Web.UI.Reports
{
	public class NonDistributionListMembersReport : Report
	{
		#region Properties

		protected override string Description
		{
			get { return ReportsEmbeddedStrings.NonDistributionListMembersDescription; }
		}

		protected override string Name
		{
			get { return ReportsEmbeddedStrings.NonDistributionListMembers; }
		}

		protected override string OptionsSpecificDescription
		{
			get { return Description; }
		}

		#endregion // Properties

		protected override void InitDirectoryGridView(IDirectoryGridView gridView)
		{
			if (gridView == null)
			{
				throw new ArgumentNullException("gridView");
			}

			List<string> distributionGroupDNs = new List<string>();

			ManagedDomainCache domainCache = new ManagedDomainCache(gridView.Context);
			// Each domain returned here gets its own subtree search rooted at its default naming
			// context. With three managed domains, three directory searches run before the grid
			// filter is assigned.
			ICollection<ManagedDomain> domains = domainCache.GetDomains(true);
			foreach (ManagedDomain domain in domains)
			{
				AdsPath domainPath = new AdsPath(domain.Name, domain.DefaultNamingContext);
				distributionGroupDNs.AddRange(GetDistributionGroupDNs(domainPath.ToString(), gridView.Context));
			}

			// The filter is shaped as (& (| userClause contactClause) exclusions ), where the
			// exclusions part is added only when there are groups to exclude.
			StringBuilder filter = new StringBuilder();
			filter.Append("(&");
			filter.Append("(|");
				filter.Append("(&");
					filter.Append(
						FilterBuilder.Create("objectCategory", "person")
					);
					filter.Append(
						FilterBuilder.Create("objectClass", "user")
					);
					filter.Append(
						FilterBuilder.CreateBitAndMatch("sAMAccountType", Interop.SAM_OBJECTS.SAM_NORMAL_USER_ACCOUNT)
					);
				filter.Append(")");
				filter.Append("(&");
					filter.Append(
						FilterBuilder.Create("objectCategory", "person")
					);
					filter.Append(
						FilterBuilder.Create("objectClass", "contact")
					);
				filter.Append(")");
			filter.Append(")");

			// With no mail-enabled groups the exclusion block is left out entirely, so the outer
			// AND holds only the user-or-contact part rather than an empty AND.
			if (distributionGroupDNs.Count > 0)
			{
				filter.Append("(&");
				foreach (string distrGroupDN in distributionGroupDNs)
				{
					// An object is kept only if it matches none of these, so adding one group DN
					// here removes all of that group's direct members from the report.
					filter.Append(FilterBuilder.CreateNegation(FilterBuilder.Create("memberOf", distrGroupDN)));
				}
				filter.Append(")");
			}

			filter.Append(")");

			gridView.SearchFilter = filter.ToString();
		}

		protected override System.Web.UI.Control CreateOptionsControl()
		{
			return null;
		}

		/// <summary>
		/// Returns the DN of each group anywhere in the subtree under baseObjectPath that matches
		/// mailNickname against "*". The list is empty when none match, which the caller treats as
		/// "nothing to exclude".
		/// </summary>
		private static ICollection<string> GetDistributionGroupDNs(string baseObjectPath, IHttpContext context)
		{
			DirectoryObjectSearcher distributionGroupSearcher = new DirectoryObjectSearcher(baseObjectPath, context);
			StringBuilder distributionGroupSearchFilter = new StringBuilder();
			distributionGroupSearchFilter.Append("(&");
					distributionGroupSearchFilter.Append(
						FilterBuilder.Create("objectCategory", "group")
					);
					distributionGroupSearchFilter.Append(
						FilterBuilder.Create("mailNickname", "*", true)
					);
			distributionGroupSearchFilter.Append(")");
			distributionGroupSearcher.SearchFilter = distributionGroupSearchFilter.ToString();
			distributionGroupSearcher.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;

			IList<DirectoryObjectInfo> distributionGroups = distributionGroupSearcher.ExecuteSearch();
			List<string> distributionGroupsDN = new List<string>();
			foreach (DirectoryObjectInfo objectInfo in distributionGroups)
			{
				distributionGroupsDN.Add(objectInfo.Path.DN);
			}

			return distributionGroupsDN;
		}
	}
}
