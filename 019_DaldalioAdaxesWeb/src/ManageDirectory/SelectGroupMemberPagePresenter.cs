/*
 * Builds the LDAP filters that decide which objects may be offered as new members of a target
 * group. The result depends on the group's scope flags, its security flag and whether its domain
 * runs in NT mode. The base Load calls BuildSearchFilters to fill Filter, CurrentDomainFilter and
 * CurrentForestFilter, and then calls SetRootDomains to choose which domains the picker lists.
 * GetSearchFilterForSelectedDomain later takes one of those filters through the base
 * DetermineAppropriateFilter and adds a name term to it.
 */
using System.Globalization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
	/// <summary>
	/// Represents the presenter for the <see cref="ISelectGroupMemberPage"/>.
	/// </summary>
	public class SelectGroupMemberPagePresenter : SelectMembershipObjectPagePresenter
	{
		#region Filter parts

		/// <summary>
		/// Two samAccountType equality terms with no operator around them. They only form a valid
		/// filter once wrapped in "(|...)", as every use below does.
		/// </summary>
		private const string samAccountsFilterPart = "(samAccountType=805306369)(samAccountType=805306368)";

		/// <summary>
		/// Matches person-category objects that have no objectSid.
		/// </summary>
		private const string accountsFilterPart = "(&(objectCategory=person)(!(objectSid=*)))";

		#endregion Filter parts

		#region Private fields

		/// <summary>
		/// Set in BuildSearchFilters and read in SetRootDomains, so it depends on the base Load
		/// calling them in that order.
		/// </summary>
		private ADS_GROUP_TYPE_ENUM targetGroupType;

		#endregion Private fields

		#region Constructors

		public SelectGroupMemberPagePresenter(ISelectMembershipObjectPage view)
			: base(view)
		{
		}

		#endregion Constructors

		#region Public methods

		public override string GetSearchFilterForSelectedDomain()
		{
			string typeFilter = DetermineAppropriateFilter();
			// With an empty name the type filter is returned alone. Otherwise, for example, the
			// name "smith" gives "(&" + type filter + anr term + ")".
			if (string.IsNullOrEmpty(View.SearchObjectName))
			{
				return typeFilter;
			}
			string nameFilter = FilterBuilder.Create("anr", View.SearchObjectName);
			return "(&" + typeFilter + nameFilter + ")";
		}

		#endregion Public methods

		#region Protected methods

		protected override void BuildSearchFilters()
		{
			// The scope checks below run in the order global, domain local, universal, so the
			// first matching flag decides the branch.
			this.targetGroupType = (ADS_GROUP_TYPE_ENUM)AdsiHelper.GetSinglePropertyValue<int>(
				(IADs)View.TargetObject, "groupType");
			bool isFilterAvailableWithoutExclusions = true;
			bool isInNT4Mode = this.TargetObjectDomain.Mode == DomainFunctionality.NT;
			bool isSecurityGroup = (this.targetGroupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_SECURITY_ENABLED) != 0;
			// An extensible match on groupType against the combined value of the global and
			// universal flags. It is used only by the domain-local and universal branches.
			string targetGroupScopeFilterPart = FilterBuilder.CreateExtensible("groupType",
				"1.2.840.113556.1.4.804", ((int)(ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP | ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP)).ToString(CultureInfo.InvariantCulture));
			if ((targetGroupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP) != 0)
			{
				if (isInNT4Mode)
				{
					// In NT mode a global group gets only the account terms, and
					// AddItselfExclusion is skipped for it.
					this.Filter = "(|" + samAccountsFilterPart + accountsFilterPart + ")";
					isFilterAvailableWithoutExclusions = false;
				}
				else
				{
					string globalGroupScopeFilterPart = FilterBuilder.CreateExtensible("groupType",
						"1.2.840.113556.1.4.804",
						((int)ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP).ToString(CultureInfo.InvariantCulture));
					string globalSecurityGroupsFilterPart = string.Format(CultureInfo.InvariantCulture,
						"(|{0}{1}(&{2}{3}))", samAccountsFilterPart, accountsFilterPart,
						globalGroupScopeFilterPart, ExcludeBuiltInGroupsFilterPart);
					// Outside NT mode, the target's own domain also allows non-builtin global
					// groups, while other domains get only the person-without-SID term.
					this.CurrentDomainFilter = globalSecurityGroupsFilterPart;
					this.Filter = accountsFilterPart;
				}
			}
			else if ((targetGroupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP) != 0)
			{
				// Domain-local scope: Filter covers the account types plus non-builtin global or
				// universal groups. The forest filter adds the person term. Unless the group is a
				// security group in NT mode, the domain filter widens this to groups of any scope.
				this.Filter = string.Format(CultureInfo.InvariantCulture,
					"(|{0}(&{1}{2}))", samAccountsFilterPart, targetGroupScopeFilterPart,
					ExcludeBuiltInGroupsFilterPart);
				this.CurrentForestFilter = string.Format(CultureInfo.InvariantCulture,
					"(|{0}{1}(&{2}{3}))", samAccountsFilterPart, accountsFilterPart,
					targetGroupScopeFilterPart, ExcludeBuiltInGroupsFilterPart);
				if (!isInNT4Mode || !isSecurityGroup)
				{
					this.CurrentDomainFilter = string.Format(CultureInfo.InvariantCulture,
						"(|{0}{1}(&{2}{3}))", samAccountsFilterPart, accountsFilterPart,
						AllGroupsFilterPart, ExcludeBuiltInGroupsFilterPart);
				}
			}
			else if ((targetGroupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP) != 0)
			{
				// A universal group uses a single Filter for every domain.
				this.Filter = string.Format(CultureInfo.InvariantCulture,
					"(|{0}{1}(&{2}{3}))", samAccountsFilterPart, accountsFilterPart,
					targetGroupScopeFilterPart, ExcludeBuiltInGroupsFilterPart);
			}
			else
			{
				// something is wrong
				return;
			}

			// Excludes the group itself through its objectGuid. This step is not reached when the
			// groupType has none of the three scope flags, because that case returns earlier.
			if (isFilterAvailableWithoutExclusions)
			{
				AddItselfExclusion();
			}
		}

		protected override void SetRootDomains()
		{
			ManagedDomainCache domainCache = new ManagedDomainCache(View.ExecutionContext.NearestService);
			if ((this.targetGroupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP) != 0)
			{
				// True only when neither the domain filter nor the forest filter is set but Filter
				// is. In that case the picker may search every managed domain.
				View.CanSearchInAllDirectoryScope =
					string.IsNullOrEmpty(this.CurrentDomainFilter) && string.IsNullOrEmpty(this.CurrentForestFilter) &&
					!string.IsNullOrEmpty(this.Filter);
				View.SetRootDomains(domainCache.GetDomains(true), this.TargetObjectDomain.Name);
			}
			else
			{
				View.CanSearchInAllDirectoryScope = false;
				// For scopes other than domain local, the root domains are limited to the target's
				// own forest.
				View.SetRootDomains(domainCache.GetDomainsFromTheSameForest(this.TargetObjectDomain.Name),
						this.TargetObjectDomain.Name);
			}
		}

		#endregion Protected methods
	}
}
