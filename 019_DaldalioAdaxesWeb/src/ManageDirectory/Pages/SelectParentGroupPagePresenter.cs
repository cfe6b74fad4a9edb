/*
 * Builds the LDAP filters and search roots used to choose a group that the object passed in the
 * query string will join. That object may be a group or any other directory object.
 * BuildSearchFilters fills the base class's Filter, CurrentDomainFilter and CurrentForestFilter
 * slots according to the target's class, groupType scope, domain mode, and whether it has an
 * objectSid. SetRootDomains is called after it by the base page-load handler and reads those slots
 * to decide whether all domains may be searched. Each search ANDs objectCategory=group with the
 * slot that DetermineAppropriateFilter picks for the current root, plus any ldapFilter from the
 * query string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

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
    /// Represents a presenter part of a MVP presentation layer pattern for the page that allows to select a
    /// parent group for an object, such as a group, computer or a user.
    /// </summary>
    public class SelectParentGroupPagePresenter : SelectMembershipObjectPagePresenter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SelectParentGroupPagePresenter"/> class.
        /// </summary>
        /// <param name="view">The view that uses this presenter.</param>
        public SelectParentGroupPagePresenter(ISelectMembershipObjectPage view)
            : base(view)
        {
        }

        /// <summary>
        /// Gets the select object page title.
        /// </summary>
        /// <value>The select object page title.</value>
        protected override string SelectObjectPageTitle
        {
            get { return Strings.SelectParentGroupCaption; }
        }

        /// <summary>
        /// Gets the select object control title.
        /// </summary>
        /// <value>The select object control title.</value>
        protected override string SelectObjectControlTitle
        {
            get { return Strings.SelectParentGroup; }
        }

        /// <summary>
        /// Gets the search filter for selected domain.
        /// </summary>
        protected override string GetSearchFilterForSelectedDomain()
        {
            // The filter can be null, for example when the root is the namespace root and the
            // target is a non-group object without objectSid. StringBuilder.Append adds nothing
            // for a null string, so only the group category clause and any additional filter
            // remain.
            string filter = DetermineAppropriateFilter();

            StringBuilder filterBuilder = new StringBuilder();
            // Every clause sits inside one AND, so the query-string filter can only narrow the
            // results.
            filterBuilder.Append("(&");
            filterBuilder.Append(FilterBuilder.Create("objectCategory", "group"));
            filterBuilder.Append(filter);
            if (!String.IsNullOrEmpty(AdditionalFilter))
            {
                filterBuilder.Append(AdditionalFilter);
            }
            filterBuilder.Append(")");
            return filterBuilder.ToString();
        }

        /// <summary>
        /// Builds the search filters.
        /// </summary>
        protected override void BuildSearchFilters()
        {
            // With no target, all groups are offered and no self-exclusion is needed.
            if (View.TargetObject == null)
            {
                Filter = AllGroupsFilterPart;
                return;
            }

            // The class name is compared case-insensitively. Any other class, such as user or
            // computer, takes the non-group path.
            if (StringComparer.OrdinalIgnoreCase.Equals(View.TargetObject.Class, "group"))
            {
                BuildFiltersForGroup();
                return;
            }
            BuildFiltersForObject();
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
            // This is the root of the target's own domain. It serves as the first search base and
            // as the only allowed root for domain-local groups.
            string defaultNamingContextPath = new AdsPath(TargetObjectDomain.Name, TargetObjectDomain.DefaultNamingContext).ToString();
            // Set only on first load, so a root the user picked survives postbacks.
            if (!View.Page.IsPostBack)
            {
                View.SelectObjectControl.SearchBaseObjectPath = defaultNamingContextPath;
            }

            ADSI.ADS_GROUP_TYPE_ENUM targetGroupType;
            // A domain-local group target may be searched only in its own domain, which matches
            // the single Filter built for it.
            if (StringComparer.OrdinalIgnoreCase.Equals(View.TargetObject.Class, "group"))
            {
                targetGroupType = (ADSI.ADS_GROUP_TYPE_ENUM)View.TargetObject.Get("groupType");
                if ((targetGroupType & ADSI.ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP) != 0)
                {
                    View.SelectObjectControl.AllowSearchInAllDomains = false;
                    View.SelectObjectControl.AllowedSearchRootNodePaths = new string[] { defaultNamingContextPath };
                    return;
                }
            }
            // Objects without objectSid get all-domain search turned off. Their roots are limited
            // to the target's forest, keeping domains that are bindable or are the target's own.
            if (AdsiHelper.GetSinglePropertyValue<byte[]>(View.TargetObject, "objectSid") == null)
            {
                View.SelectObjectControl.AllowSearchInAllDomains = false;
                ManagedDomainCache managedDomainCache = new ManagedDomainCache(View.Context);
                ICollection<ManagedDomain> domainsFromTheSameForest =
                        managedDomainCache.GetDomainsFromTheSameForest(TargetObjectDomain.Name);
                List<string> searchRoots = new List<string>(domainsFromTheSameForest.Count);
                foreach (ManagedDomain domain in domainsFromTheSameForest)
                {
                    if (domain.IsDefaultContextBindable || StringComparer.OrdinalIgnoreCase.Equals(domain.Name, TargetObjectDomain.Name))
                    {
                        AdsPath domainRootADsPath = new AdsPath(domain.Name, domain.DefaultNamingContext);
                        searchRoots.Add(domainRootADsPath.ToString());
                    }
                }
                View.SelectObjectControl.AllowedSearchRootNodePaths = searchRoots.ToArray();
            }
            else
            {
                // All-domain search is enabled only when Filter alone was built. For example, a
                // group with no scope bit gets only Filter = AllGroupsFilterPart plus
                // self-exclusion. Otherwise the roots come from the managed domains returned by
                // GetDomains(true).
                if (String.IsNullOrEmpty(CurrentDomainFilter)
                    && String.IsNullOrEmpty(CurrentForestFilter) && !String.IsNullOrEmpty(Filter))
                {
                    View.SelectObjectControl.AllowSearchInAllDomains = true;
                }
                else
                {
                    View.SelectObjectControl.AllowSearchInAllDomains = false;
                    ManagedDomainCache managedDomainCache = new ManagedDomainCache(View.Context);
                    ICollection<ManagedDomain> allDomains = managedDomainCache.GetDomains(true);
                    List<string> searchRoots = new List<string>(allDomains.Count);
                    foreach (ManagedDomain domain in allDomains)
                    {
                        // Same rule as above: keep bindable domains, and always keep the target's
                        // own domain.
                        if (domain.IsDefaultContextBindable || StringComparer.OrdinalIgnoreCase.Equals(domain.Name, TargetObjectDomain.Name))
                        {
                            AdsPath domainRootADsPath = new AdsPath(domain.Name, domain.DefaultNamingContext);
                            searchRoots.Add(domainRootADsPath.ToString());
                        }
                    }
                    View.SelectObjectControl.AllowedSearchRootNodePaths = searchRoots.ToArray();
                }
            }
        }

        /// <summary>
        /// Scope bits are checked in order: global, domain local, universal. The first match wins,
        /// and a groupType with none of them gets all groups.
        /// </summary>
        private void BuildFiltersForGroup()
        {
            ADSI.ADS_GROUP_TYPE_ENUM targetGroupType = (ADSI.ADS_GROUP_TYPE_ENUM)View.TargetObject.Get("groupType");
            if ((targetGroupType & ADSI.ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP) != 0)
            {
                BuildFiltersForGlobalGroup();
            }
            else if ((targetGroupType & ADSI.ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP) != 0)
            {
                BuildFiltersForLocalGroup();
            }
            else if ((targetGroupType & ADSI.ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP) != 0)
            {
                BuildFiltersForUniversalGroup();
            }
            else
            {
                Filter = AllGroupsFilterPart;
            }
            // Runs for every group target, so a group is never offered as its own parent. Only
            // non-empty slots are changed.
            AddItselfExclusion();
        }

        private void BuildFiltersForGlobalGroup()
        {
            // The domain counts as native only when Mode equals the 2000-native level exactly.
            bool isOwningDomainNative = TargetObjectDomain.Mode ==
                ADSI.PersistentObjects.ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2000NATIVE;

            if (isOwningDomainNative)
            {
                // Native, own domain: (|(&(!security)(all
                // groups))(&(security)(LocalGroupsFilterPart))). This accepts non-security groups
                // of any scope in AllGroupsFilterPart, and security groups only when they match
                // LocalGroupsFilterPart.
                StringBuilder filterBuilder = new StringBuilder();
                filterBuilder.Append("(|");
                filterBuilder.Append("(&");
                filterBuilder.Append("(!" + SecurityGroupsFilterPart + ")");
                filterBuilder.Append(AllGroupsFilterPart);
                filterBuilder.Append(")");
                filterBuilder.Append("(&");
                filterBuilder.Append(SecurityGroupsFilterPart);
                filterBuilder.Append(LocalGroupsFilterPart);
                filterBuilder.Append(")");
                filterBuilder.Append(")");
                CurrentDomainFilter = filterBuilder.ToString();
            }
            else
            {
                CurrentDomainFilter = AllGroupsFilterPart;
            }

            // Filter is LocalGroupsFilterPart in both modes. It serves roots outside the forest,
            // and in native mode it also serves other domains of the forest, because no forest
            // filter is set there.
            if (isOwningDomainNative)
            {
                Filter = LocalGroupsFilterPart;
            }
            else
            {
                // Non-native only: in other domains of the forest, groups with either the
                // universal or the domain-local flag match.
                CurrentForestFilter = FilterBuilder.CreateBitOrMatch("groupType",
                    (int)(ADSI.ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP |
                        ADSI.ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP));
                Filter = LocalGroupsFilterPart;
            }
        }

        private void BuildFiltersForLocalGroup()
        {
            // Only Filter is set. SetRootDomains confines the search to the group's own domain,
            // where DetermineAppropriateFilter falls back to Filter because both other slots are
            // empty.
            bool isCurrentDomainNative = TargetObjectDomain.Mode ==
                ADSI.PersistentObjects.ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2000NATIVE;

            if (isCurrentDomainNative)
            {
                // Native: a group must match LocalGroupsFilterPart and must not be
                // security-enabled.
                StringBuilder filterBuilder = new StringBuilder();
                filterBuilder.Append("(&");
                filterBuilder.Append("(!");
                filterBuilder.Append(SecurityGroupsFilterPart);
                filterBuilder.Append(")");
                filterBuilder.Append(LocalGroupsFilterPart);
                filterBuilder.Append(")");
                Filter = filterBuilder.ToString();
            }
            else
            {
                // Non-native: a group must match LocalGroupsFilterPart and must not be builtin.
                StringBuilder filterBuilder = new StringBuilder();
                filterBuilder.Append("(&");
                filterBuilder.Append(ExcludeBuiltinGroupsFilterPart);
                filterBuilder.Append(LocalGroupsFilterPart);
                filterBuilder.Append(")");
                Filter = filterBuilder.ToString();
            }
        }

        private void BuildFiltersForUniversalGroup()
        {
            bool isOwningDomainNative = TargetObjectDomain.Mode ==
                ADSI.PersistentObjects.ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2000NATIVE;

            // Native, own domain: non-security groups with the domain-local or universal flag, or
            // security groups matching LocalGroupsFilterPart.
            if (isOwningDomainNative)
            {
                StringBuilder filterBuilder = new StringBuilder();
                filterBuilder.Append("(|");
                filterBuilder.Append("(&");
                filterBuilder.Append("(!" + SecurityGroupsFilterPart + ")");
                filterBuilder.Append(FilterBuilder.CreateBitOrMatch("groupType", (int)
                    (ADSI.ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP |
                        ADSI.ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP)));
                filterBuilder.Append(")");
                filterBuilder.Append("(&");
                filterBuilder.Append(SecurityGroupsFilterPart);
                filterBuilder.Append(LocalGroupsFilterPart);
                filterBuilder.Append(")");
                filterBuilder.Append(")");
                CurrentDomainFilter = filterBuilder.ToString();
            }
            else
            {
                // Non-native, own domain: any group with the domain-local or universal flag.
                CurrentDomainFilter = FilterBuilder.CreateBitOrMatch(
                    "groupType",
                    (int)(ADSI.ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP |
                        ADSI.ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP));
            }

            // Filter is LocalGroupsFilterPart in both modes. No forest filter is set, so other
            // domains of the forest use Filter as well.
            if (isOwningDomainNative)
            {
                Filter = LocalGroupsFilterPart;
            }
            else
            {
                Filter = LocalGroupsFilterPart;
            }
        }

        /// <summary>
        /// Non-group objects may join any group in their own domain, and universal or domain-local
        /// groups elsewhere in the forest. No self-exclusion is added.
        /// </summary>
        private void BuildFiltersForObject()
        {
            CurrentDomainFilter = AllGroupsFilterPart;
            // This variable holds the scopes to search for, not the object's own type.
            ADSI.ADS_GROUP_TYPE_ENUM targetGroupType = ADSI.ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP |
                        ADSI.ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP;
            CurrentForestFilter = FilterBuilder.CreateExtensible("groupType", "1.2.840.113556.1.4.804",
                        ((int)targetGroupType).ToString(CultureInfo.InvariantCulture));

            // Only objects with objectSid get a Filter, which matches the domain-local flag and is
            // used for roots outside the forest. Without a SID, Filter stays unset, and
            // SetRootDomains keeps the roots inside the forest.
            if (AdsiHelper.GetSinglePropertyValue<byte[]>(View.TargetObject, "objectSid") != null)
            {
                targetGroupType = ADSI.ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP;
                Filter = FilterBuilder.CreateExtensible("groupType", "1.2.840.113556.1.4.804",
                                ((int)targetGroupType).ToString(CultureInfo.InvariantCulture));
            }
        }
    }
}
