/*
 * Chooses the LDAP filters and search roots used to pick new members for a group that is passed in
 * the query string, or for no group when none is given. The base presenter's page-load handler
 * binds the target and then calls BuildSearchFilters followed by SetRootDomains.
 * BuildSearchFilters stores the group's groupType in targetGroupType, and SetRootDomains reads it,
 * so that order is required. The filters are written into the base class's Filter,
 * CurrentDomainFilter and CurrentForestFilter slots. Whenever the selection control builds a
 * search, GetSearchFilterForSelectedDomain picks one slot for the current search root and adds any
 * ldapFilter given in the query string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Pages;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;
using ADSI = Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Web.ManageDirectory.Pages
{
    /// <summary>
    /// Provides the presenter part of a MVP architecture for a page enabling to select
    /// a member of a group to add to the group.
    /// </summary>
    public class SelectGroupMemberPagePresenter : SelectMembershipObjectPagePresenter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SelectGroupMemberPagePresenter"/> class.
        /// </summary>
        /// <param name="view">The view that uses this presenter.</param>
        public SelectGroupMemberPagePresenter(ISelectMembershipObjectPage view)
            : base(view)
        {
        }

        /// <summary>
        /// Gets the select object page title.
        /// </summary>
        /// <value>The select object page title.</value>
        protected override string SelectObjectPageTitle
        {
            get { return Strings.SelectMembersCaption; }
        }

        /// <summary>
        /// Gets the select object control title.
        /// </summary>
        /// <value>The select object control title.</value>
        protected override string SelectObjectControlTitle
        {
            get { return Strings.SelectMembers; }
        }

        /// <summary>
        /// Gets the search filter for selected domain.
        /// </summary>
        protected override string GetSearchFilterForSelectedDomain()
        {
            // DetermineAppropriateFilter picks CurrentDomainFilter, CurrentForestFilter or Filter
            // depending on whether the current search root is in the target's domain, elsewhere in
            // its forest, or anywhere else. It falls back to Filter when a slot is empty. The
            // result is null when the target has no scope bit and no slot was filled.
            string filter = DetermineAppropriateFilter();
            // Without a query-string filter the chosen slot is returned unchanged; with one, both
            // are passed to FilterBuilder.CombineWithAnd.
            if (!String.IsNullOrEmpty(AdditionalFilter))
            {
                return FilterBuilder.CombineWithAnd(filter, AdditionalFilter);
            }
            return filter;
        }

        /// <summary>
        /// Builds the search filters.
        /// </summary>
        protected override void BuildSearchFilters()
        {
            // With no target group there is no scope to respect and nothing to exclude. Users,
            // computers, person objects without objectSid and non-builtin groups matching
            // AllGroupsFilterPart are offered, and the early return skips self-exclusion.
            if (View.TargetObject == null)
            {
                Filter = String.Format(CultureInfo.InvariantCulture, "(|{0}{1}(&{2}{3}))",
                    samAccountsFilterPart, accountsFilterPart, AllGroupsFilterPart, ExcludeBuiltinGroupsFilterPart);
                return;
            }
            // Kept in a field so that SetRootDomains, which runs after this method, chooses search
            // roots by the same scope.
            targetGroupType = (ADSI.ADS_GROUP_TYPE_ENUM)AdsiHelper.GetSinglePropertyValue<int>(View.TargetObject, "groupType");

            // Only the native global-group branch clears this, because its filter has no group
            // clause and so cannot match the target itself.
            bool excludeItself = true;

            // The domain counts as native only when Mode equals the 2000-native level exactly; any
            // other level takes the non-native branches.
            bool isOwningDomainNative = TargetObjectDomain.Mode ==
                ADSI.PersistentObjects.ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2000NATIVE;
            bool isSecurityGroup = (targetGroupType & ADSI.ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_SECURITY_ENABLED) != 0;
            // Extensible match on groupType with the global and universal flags ORed together,
            // used to offer only groups of those scopes.
            string globalAndUniversalGroupsFilterPart = FilterBuilder.CreateExtensible("groupType", "1.2.840.113556.1.4.804",
                ((int)(ADSI.ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP |
                    ADSI.ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP)).ToString(CultureInfo.InvariantCulture));

            // Scope bits are tested in order: global, then domain local, then universal. The first
            // set bit decides the filters.
            if ((targetGroupType & ADSI.ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP)
                != 0)
            {
                if (isOwningDomainNative)
                {
                    // Only Filter is set, so it is used for every search root. It offers users,
                    // computers and person objects without objectSid, but no groups.
                    Filter = "(|" + samAccountsFilterPart + accountsFilterPart + ")";
                    excludeItself = false;
                }
                else
                {
                    // Non-native global group: in its own domain, accounts and non-builtin global
                    // groups may be added. In any other domain only the person objects without
                    // objectSid in Filter are offered.
                    string allGroupsAndAccountFilterPart = FilterBuilder.CreateExtensible("groupType", "1.2.840.113556.1.4.804",
                        ((int)ADSI.ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP).ToString(CultureInfo.InvariantCulture));
                    CurrentDomainFilter = String.Format(CultureInfo.InvariantCulture,
                        "(|{0}{1}(&{2}{3}))", samAccountsFilterPart, accountsFilterPart, allGroupsAndAccountFilterPart,
                        ExcludeBuiltinGroupsFilterPart);

                    Filter = accountsFilterPart;
                }
            }
            else if ((targetGroupType & ADSI.ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP)
                != 0)
            {
                // Domain-local target: Filter offers accounts and non-builtin global or universal
                // groups. CurrentForestFilter additionally admits person objects without
                // objectSid.
                Filter = String.Format(CultureInfo.InvariantCulture,
                    "(|{0}(&{1}{2}))", samAccountsFilterPart, globalAndUniversalGroupsFilterPart, ExcludeBuiltinGroupsFilterPart);

                CurrentForestFilter = String.Format(CultureInfo.InvariantCulture,
                     "(|{0}{1}(&{2}{3}))", samAccountsFilterPart, accountsFilterPart, globalAndUniversalGroupsFilterPart,
                     ExcludeBuiltinGroupsFilterPart);


                // In the group's own domain, all non-builtin groups are also allowed when the
                // domain is not native or the group is not security-enabled. Otherwise
                // DetermineAppropriateFilter falls back to the forest filter there.
                if (!isOwningDomainNative || !isSecurityGroup)
                {
                    CurrentDomainFilter = String.Format(CultureInfo.InvariantCulture,
                        "(|{0}{1}(&{2}{3}))", samAccountsFilterPart, accountsFilterPart, AllGroupsFilterPart,
                        ExcludeBuiltinGroupsFilterPart);
                }
            }
            else if ((targetGroupType & ADSI.ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP) != 0)
            {
                // Universal target: a single filter serves every root, offering accounts, person
                // objects without objectSid, and non-builtin global or universal groups.
                Filter = String.Format(CultureInfo.InvariantCulture, "(|{0}{1}(&{2}{3}))",
                    samAccountsFilterPart, accountsFilterPart, globalAndUniversalGroupsFilterPart, ExcludeBuiltinGroupsFilterPart);
            }
            else
            {
                // No scope bit is set, so every slot stays unset and no self-exclusion is added.
                return;
            }

            // Appends a NOT objectGuid clause to each non-empty slot, so the group can never be
            // picked as its own member.
            if (excludeItself)
            {
                AddItselfExclusion();
            }
        }

        /// <summary>
        /// Sets the root domains.
        /// </summary>
        protected override void SetRootDomains()
        {
            if (View.TargetObject == null)
            {
                SetDefaultSelectedDomain();
                return;
            }

            ManagedDomainCache managedDomainCache = new ManagedDomainCache(View.Context);
            ICollection<ManagedDomain> domains = null;
            // targetGroupType holds the value stored by BuildSearchFilters, which the base handler
            // calls just before this method.
            if ((targetGroupType & ADSI.ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP) != 0)
            {
                // All-domain search is allowed only when Filter alone was built, because then one
                // filter fits every root. Otherwise roots are limited to the domains returned by
                // GetDomains(true).
                if (String.IsNullOrEmpty(CurrentDomainFilter) &&
                    String.IsNullOrEmpty(CurrentForestFilter) && !String.IsNullOrEmpty(Filter))
                {
                    View.SelectObjectControl.AllowSearchInAllDomains = true;
                }
                else
                {
                    View.SelectObjectControl.AllowSearchInAllDomains = false;
                    domains = managedDomainCache.GetDomains(true);
                }
            }
            else
            {
                // Global, universal and scope-less targets may take members only from domains in
                // the target's forest.
                View.SelectObjectControl.AllowSearchInAllDomains = false;
                domains = managedDomainCache.GetDomainsFromTheSameForest(TargetObjectDomain.Name);
            }

            // domains stays null when all-domain search is on, which leaves
            // AllowedSearchRootNodePaths untouched.
            if (domains != null)
            {
                List<string> searchRoots = new List<string>(domains.Count);
                foreach (ManagedDomain domain in domains)
                {
                    // A domain becomes a root when its default context is bindable. The target's
                    // own domain is kept even when it is not bindable.
                    if (domain.IsDefaultContextBindable || StringComparer.OrdinalIgnoreCase.Equals(domain.Name, TargetObjectDomain.Name))
                    {
                        AdsPath domainRootADsPath = new AdsPath(domain.Name, domain.DefaultNamingContext);
                        searchRoots.Add(domainRootADsPath.ToString());
                    }
                }
                View.SelectObjectControl.AllowedSearchRootNodePaths = searchRoots.ToArray();
            }
            // The search base is set only on first load, so a base the user picked survives
            // postbacks.
            if (!View.Page.IsPostBack)
            {
                View.SelectObjectControl.SearchBaseObjectPath = new AdsPath(
                    TargetObjectDomain.Name, TargetObjectDomain.DefaultNamingContext).ToString();
            }
        }

        #region Private Members

        /// <summary>
        /// The clauses are unwrapped so that callers can place them directly inside their own OR
        /// groups.
        /// </summary>
        private const string samAccountsFilterPart =
            "(samAccountType=805306369)" + // computer account
            "(samAccountType=805306368)"; // user account

        private const string accountsFilterPart = "(&(objectCategory=person)(!(objectSid=*)))";

        private ADSI.ADS_GROUP_TYPE_ENUM targetGroupType;

        #endregion
    }
}
