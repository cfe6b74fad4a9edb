/*
 * Migrates the add-to-group operation from the legacy web interface section. After the
 * OperationMigrator base migration, it looks for member-of parameters on the operation's grid view
 * and general object view elements. From those parameters it sets FilterEnabled and the group
 * filter settings: scope bits, type bits and the LDAP filter. The defaults turn every filter
 * switch off, clear the LDAP filter and enable auto-start search.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration.ManageDirectory;
using System;

namespace Daldalio.Adaxes.Web.Migration.Migrators.Operations
{
    internal class AddToGroupOperationMigrator : OperationMigrator
    {
        private IAdmWebUIAddToGroupOperation target;

        public AddToGroupOperationMigrator(IAdmWebUIAddToGroupOperation target, string operationName)
            : base(target, operationName)
        {
            if (target == null)
                throw new ArgumentNullException(nameof(target));
            this.target = target;
        }

        protected override void MigrateCore(object source)
        {
            WebInterfaceSection webInterface = (WebInterfaceSection)source;

            base.MigrateCore(webInterface);

            // Parameters are taken from the grid view first, then from the general object view if
            // present. When both exist, the object view's parameters win.
            DirectoryObjectMemberOfOperationParametersElement memberOfOperationElement = null;
            if (this.operationInfo.GridViewElement != null)
                memberOfOperationElement = (DirectoryObjectMemberOfOperationParametersElement)this.operationInfo.GridViewElement.Parameters;
            if (this.operationInfo.GeneralObjectViewElement != null)
                memberOfOperationElement = (DirectoryObjectMemberOfOperationParametersElement)this.operationInfo.GeneralObjectViewElement.Parameters;

            // With neither view present, MigrateCore leaves FilterEnabled and FilterSettings as
            // they are.
            if (memberOfOperationElement != null)
            {
                DirectoryObjectMemberOfParametersElement operationParameters =
                    memberOfOperationElement.Parameters;

                using (new SectionMark("FilterEnabled"))
                    this.target.FilterEnabled = operationParameters.Enabled;

                using (new SectionMark("FilterSettings"))
                {
                    IAdmWebUIGroupFilterSettings filterSettings = this.target.FilterSettings;
                    SearchGroupScopes groupScope = operationParameters.GroupScope;
                    SearchGroupTypes groupType = operationParameters.GroupType;

                    // For example, a GroupScope of Global gives true only for the global switch
                    // among the three scope switches.
                    using (new SectionMark("SearchForLocalGroupsEnabled"))
                        filterSettings.SearchForLocalGroupsEnabled = groupScope.HasFlag(SearchGroupScopes.Local);

                    using (new SectionMark("SearchForGlobalGroupsEnabled"))
                        filterSettings.SearchForGlobalGroupsEnabled = groupScope.HasFlag(SearchGroupScopes.Global);

                    using (new SectionMark("SearchForUniversalGroupsEnabled"))
                        filterSettings.SearchForUniversalGroupsEnabled = groupScope.HasFlag(SearchGroupScopes.Universal);

                    using (new SectionMark("SearchForSecurityGroupsEnabled"))
                        filterSettings.SearchForSecurityGroupsEnabled = groupType.HasFlag(SearchGroupTypes.Security);

                    using (new SectionMark("SearchForDistributionGroupsEnabled"))
                        filterSettings.SearchForDistributionGroupsEnabled = groupType.HasFlag(SearchGroupTypes.Distribution);

                    // True when any of the five switches above is on.
                    using (new SectionMark("GroupTypeFilterEnabled"))
                        filterSettings.GroupTypeFilterEnabled =
                            filterSettings.SearchForLocalGroupsEnabled ||
                            filterSettings.SearchForGlobalGroupsEnabled ||
                            filterSettings.SearchForUniversalGroupsEnabled ||
                            filterSettings.SearchForSecurityGroupsEnabled ||
                            filterSettings.SearchForDistributionGroupsEnabled;

                    // The LDAP flag comes from the Ldap bit of FilterSelection, not from the
                    // filter text. A non-empty LdapFilter without that bit stays disabled but is
                    // still copied below.
                    using (new SectionMark("LdapFilterEnabled"))
                        filterSettings.LdapFilterEnabled = operationParameters.FilterSelection.HasFlag(MemberFilterSelection.Ldap);

                    using (new SectionMark("LdapFilter"))
                        filterSettings.LdapFilter = operationParameters.LdapFilter;

                    // Writes the edited settings back to the target.
                    this.target.FilterSettings = filterSettings;
                }
            }
        }

        /// <summary>
        /// MigrateCore never sets AutoStartSearchEnabled, so this method is the only place in this
        /// class that does.
        /// </summary>
        protected override void SetDefaultsCore()
        {
            base.SetDefaultsCore();

            this.target.FilterEnabled = false;
            // Edited as a local copy and assigned back, the same pattern MigrateCore uses.
            IAdmWebUIGroupFilterSettings filterSettings = this.target.FilterSettings;
            filterSettings.SearchForLocalGroupsEnabled = false;
            filterSettings.SearchForGlobalGroupsEnabled = false;
            filterSettings.SearchForUniversalGroupsEnabled = false;
            filterSettings.SearchForSecurityGroupsEnabled = false;
            filterSettings.SearchForDistributionGroupsEnabled = false;
            filterSettings.GroupTypeFilterEnabled = false;
            filterSettings.LdapFilterEnabled = false;
            filterSettings.LdapFilter = string.Empty;
            this.target.FilterSettings = filterSettings;
            this.target.AutoStartSearchEnabled = true;
        }
    }
}
