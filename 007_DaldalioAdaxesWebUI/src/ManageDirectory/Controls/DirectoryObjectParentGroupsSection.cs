/*
 * Sets up the section that lists the groups an object belongs to. After base setup, it reads a
 * member-of config element and hides the add and remove buttons when editing is off. It then
 * combines an LDAP filter with a group-type filter into the control's additional filter. Unlike
 * the members section, it resolves value references in the LDAP filter against the current user.
 * It also filters by group scope and type rather than by object type. The nested control reports
 * the MemberOf info type and uses a MemberOfInfoPresenter.
 */
using System;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.Search;
using Daldalio.Adaxes.Web.Settings;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
    public class DirectoryObjectParentGroupsSection : DirectoryObjectMembershipSection
    {

        public override void Configure(DirectoryObjectSectionElement configElement,
            DirectoryObjectTypeElementFacade objectTypeElementFacade)
        {
            if (configElement == null)
            {
                throw new ArgumentNullException("configElement");
            }
            base.Configure(configElement, objectTypeElementFacade);

            DirectoryObjectMemberOfSectionElement memberOfSectionElement =
                configElement as DirectoryObjectMemberOfSectionElement;
            // A config element of another type stops here, with only the base configuration
            // applied.
            if (memberOfSectionElement == null)
            {
                return;
            }

            if (!memberOfSectionElement.AllowEditing)
            {
                this.HideAddRemoveButtons();
            }

            MemberFilterSelection filterSelection = memberOfSectionElement.FilterSelection;

            string ldapFilter = null;
            // As in the members section, the Unknown flag enables both the LDAP part and the
            // group-type part.
            if ((filterSelection & MemberFilterSelection.Ldap) != 0 ||
                    (filterSelection & MemberFilterSelection.Unknown) != 0)
            {
                if (!string.IsNullOrEmpty(memberOfSectionElement.LdapFilter))
                {
                    // Value references in the configured filter are replaced with values of the
                    // current user, so the same configuration can yield a different filter per
                    // user.
                    ldapFilter = ValueReferenceUtils.ResolveOnCurrentUser(
                        memberOfSectionElement.LdapFilter, HttpContextImpl.GetCurrent(this.Context), true);
                }
            }

            string groupTypeFilter = null;
            if ((filterSelection & MemberFilterSelection.Selected) != 0 ||
                    (filterSelection & MemberFilterSelection.Unknown) != 0)
            {
                SearchGroupScopes groupScope = memberOfSectionElement.GroupScope;
                SearchGroupTypes groupType = memberOfSectionElement.GroupType;
                // When both scope and type are None, no group-type condition is built and
                // groupTypeFilter stays null.
                if ((groupScope != SearchGroupScopes.None) || (groupType != SearchGroupTypes.None))
                {
                    GroupTypeComparisonValue groupTypeValue = new GroupTypeComparisonValue(groupScope, groupType);
                    // The chosen scope and type become a single condition on the groupType
                    // attribute.
                    groupTypeFilter = groupTypeValue.ToSearchFilter("groupType");
                }
            }

            // The additional filter is left at its empty default unless at least one part has
            // text.
            if ((!string.IsNullOrEmpty(ldapFilter)) || (!string.IsNullOrEmpty(groupTypeFilter)))
            {
                // Both parts go through one AND combination; either may be null when only the
                // other was configured.
                this.MembershipInfoControl.AdditionalFilter
                        = FilterBuilder.CombineWithAnd(ldapFilter, groupTypeFilter);
            }
        }

        protected override MembershipInfoControl CreateMembershipInfoControl()
        {
            MembershipInfoControl membershipInfoControl = new DirectoryObjectParentGroupsControl();
            membershipInfoControl.NoObjectMessage = global::Resources.ManageDirectoryStrings.ObjectNotBelongToGroup;
            membershipInfoControl.GridQueryStringControlKey = this.ClientID;
            return membershipInfoControl;
        }

        /// <summary>
        /// Private control used only by this section, so the parent-groups settings never leak into
        /// other sections.
        /// </summary>
        private class DirectoryObjectParentGroupsControl : MembershipInfoControl
        {
            protected override MembershipInfoType InfoType
            {
                get { return MembershipInfoType.MemberOf; }
            }

            protected override DirectoryGridViewUsage GridViewUsage
            {
                get { return DirectoryGridViewUsage.ParentGroupSection; }
            }

            protected override MembershipInfoPresenter CreatePresenter()
            {
                return new MemberOfInfoPresenter(this);
            }
        }
    }
}
