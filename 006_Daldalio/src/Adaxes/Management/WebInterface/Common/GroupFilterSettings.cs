/*
 * Legacy group filter, read from XML, that picks groups by scope (local, global, universal) and by
 * kind (security, distribution), and can add an LDAP filter string. ToCriteriaSettings builds one
 * CriteriaItemSettings from both sources. GetGroupTypeCriteria turns the checkboxes into criteria.
 * The parsed LDAP filter then adds its part for groups and its part under the empty key. Enabled
 * comes from whichever source contributed, and nothing is added to Item when neither did.
 */
using System;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.Criteria.CriteriaParsing;


namespace Daldalio.Adaxes.Management.WebInterface.Common
{
    /// <summary>
    /// Represents a group type filter.
    /// </summary>
    [Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead")]
    public class GroupFilterSettings
    {
        #region Private fields

        /// <summary>
        /// Decides only the Enabled flag of the result. The scope and kind checkboxes are turned
        /// into criteria whether this is set or not.
        /// </summary>
        private bool groupTypeFilterEnabled;

        private bool searchForLocalGroupsEnabled;
        private bool searchForGlobalGroupsEnabled;
        private bool searchForUniversalGroupsEnabled;

        private bool searchForSecurityGroupsEnabled;
        private bool searchForDistributionGroupsEnabled;

        private bool ldapFilterEnabled;
        private string ldapFilter;

        #endregion


        #region Public properties


        [XmlAttribute("groupTypeFilterEnabled")]
        public bool GroupTypeFilterEnabled
        {
            get { return groupTypeFilterEnabled; }
            set { groupTypeFilterEnabled = value; }
        }

        [XmlAttribute("searchForLocalGroupsEnabled")]
        public bool SearchForLocalGroupsEnabled
        {
            get { return searchForLocalGroupsEnabled; }
            set { searchForLocalGroupsEnabled = value; }
        }

        [XmlAttribute("searchForGlobalGroupsEnabled")]
        public bool SearchForGlobalGroupsEnabled
        {
            get { return searchForGlobalGroupsEnabled; }
            set { searchForGlobalGroupsEnabled = value; }
        }

        [XmlAttribute("searchForUniversalGroupsEnabled")]
        public bool SearchForUniversalGroupsEnabled
        {
            get { return searchForUniversalGroupsEnabled; }
            set { searchForUniversalGroupsEnabled = value; }
        }

        [XmlAttribute("searchForSecurityGroupsEnabled")]
        public bool SearchForSecurityGroupsEnabled
        {
            get { return searchForSecurityGroupsEnabled; }
            set { searchForSecurityGroupsEnabled = value; }
        }

        [XmlAttribute("searchForDistributionGroupsEnabled")]
        public bool SearchForDistributionGroupsEnabled
        {
            get { return searchForDistributionGroupsEnabled; }
            set { searchForDistributionGroupsEnabled = value; }
        }

        [XmlAttribute("ldapFilterEnabled")]
        public bool LdapFilterEnabled
        {
            get { return ldapFilterEnabled; }
            set { ldapFilterEnabled = value; }
        }

        [XmlAttribute("ldapFilter")]
        public string LdapFilter
        {
            get { return ldapFilter; }
            set { ldapFilter = value; }
        }

        #endregion

        /// <summary>
        /// Returns settings, never null. For example, GroupTypeFilterEnabled false with Local and
        /// Security checked and no LDAP filter gives Enabled false, yet Item still holds the group
        /// type criteria.
        /// </summary>
        public CriteriaItemSettings ToCriteriaSettings()
        {
            var settings = new CriteriaItemSettings();

            var groupTypeCriteria = GetGroupTypeCriteria();
            if (groupTypeCriteria != null)
            {
                // Set from the group type flag even when that flag is false, which leaves the LDAP
                // branch free to turn Enabled on.
                settings.Enabled = this.GroupTypeFilterEnabled;
                settings.Item ??= new CompoundCriteriaItem();
                settings.Item.Add(groupTypeCriteria);
            }

            if (this.LdapFilterEnabled && !string.IsNullOrWhiteSpace(this.LdapFilter))
            {
                var filterCriteria = CriteriaParser.ParseSafe(this.LdapFilter, new CriteriaParsingContext(false, true, ServiceContext.Instance));
                // The parsed filter is read by key: only its "group" part and its empty-key part
                // are used, and any other keys are ignored.
                if (filterCriteria != null && filterCriteria["group"] != null)
                {
                    // Inside this branch LdapFilterEnabled is true, so this turns Enabled on
                    // without clearing a value already set by the group type part.
                    if (!settings.Enabled)
                    {
                        settings.Enabled = this.LdapFilterEnabled;
                    }

                    settings.Item ??= new CompoundCriteriaItem();
                    settings.Item.Add(filterCriteria["group"]);
                }

                // Checked separately from the group part, so one filter can add both parts, in
                // that order.
                if (filterCriteria != null && filterCriteria[string.Empty] != null)
                {
                    if (!settings.Enabled)
                    {
                        settings.Enabled = this.LdapFilterEnabled;
                    }

                    settings.Item ??= new CompoundCriteriaItem();
                    settings.Item.Add(filterCriteria[string.Empty]);
                }
            }

            return settings;
        }

        #region Private methods

        /// <summary>
        /// Builds an AND of two OR lists on the same search property, one for kind and one for
        /// scope. Each list is added only if at least one of its checkboxes is set. For example,
        /// Global, Universal and Distribution give AND(distribution, global OR universal). No
        /// checkbox at all gives null.
        /// </summary>
        private CompoundCriteriaItem GetGroupTypeCriteria()
        {
            var securityGroupType = new SimpleCriteriaItem()
            {
                Property = "adm-SearchAttrGroupType",
                Operator = "eq",
                ValueLogicalOperator = LogicalOperator.Or
            };

            var scopeGroupType = new SimpleCriteriaItem()
            {
                Property = "adm-SearchAttrGroupType",
                Operator = "eq",
                ValueLogicalOperator = LogicalOperator.Or
            };

            if (SearchForLocalGroupsEnabled) scopeGroupType.Values.Add("local");
            if (SearchForGlobalGroupsEnabled) scopeGroupType.Values.Add("global");
            if (SearchForUniversalGroupsEnabled) scopeGroupType.Values.Add("universal");

            if (SearchForSecurityGroupsEnabled) securityGroupType.Values.Add("security");
            if (SearchForDistributionGroupsEnabled) securityGroupType.Values.Add("distribution");

            var compoundGroupFilter = new CompoundCriteriaItem()
            {
                LogicalOperator = LogicalOperator.And
            };

            // Kind is added before scope, so the kind item comes first in the result even though
            // the scope values are filled first.
            if (securityGroupType.Values.Count > 0)
            {
                compoundGroupFilter.Items.Add(securityGroupType);
            }

            if (scopeGroupType.Values.Count > 0)
            {
                compoundGroupFilter.Items.Add(scopeGroupType);
            }

            if (compoundGroupFilter.Items.Count == 0)
            {
                return null;
            }

            return compoundGroupFilter;
        }

        #endregion
    }
}
