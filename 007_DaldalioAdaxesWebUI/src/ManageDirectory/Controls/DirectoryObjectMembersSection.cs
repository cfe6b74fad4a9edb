/*
 * Sets up the members section of a directory object page. After the shared section setup, it reads
 * a member-section config element. It hides the add and remove buttons when editing is off. It
 * turns the configured filter selection into an additional filter on the membership control. The
 * control itself is a DirectoryObjectMembersControl, keyed to this section's client ID.
 */
using System;

using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.Settings;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
    public class DirectoryObjectMembersSection: DirectoryObjectMembershipSection
    {
        public override void Configure(DirectoryObjectSectionElement configElement,
            DirectoryObjectTypeElementFacade objectTypeElementFacade)
        {
            if (configElement == null)
            {
                throw new ArgumentNullException("configElement");
            }
            base.Configure(configElement, objectTypeElementFacade);

            DirectoryObjectMemberSectionElement memberSectionElement =
                configElement as DirectoryObjectMemberSectionElement;
            // Other config element types get only the base configuration, so editing and filtering
            // stay at the control's defaults.
            if (memberSectionElement == null)
            {
                return;
            }

            if (!memberSectionElement.AllowEditing)
            {
                this.HideAddRemoveButtons();
            }

            MemberFilterSelection filterSelection = memberSectionElement.FilterSelection;
            string ldapFilter = null;
            // The Unknown flag turns on both the LDAP filter and the object type filter.
            if (((filterSelection & MemberFilterSelection.Ldap) != 0) ||
                ((filterSelection & MemberFilterSelection.Unknown) != 0))
            {
                ldapFilter = memberSectionElement.LdapFilter;
            }
            Web.Search.SearchObjectTypes objectType = Web.Search.SearchObjectTypes.None;
            if (((filterSelection & MemberFilterSelection.Selected) != 0) ||
                ((filterSelection & MemberFilterSelection.Unknown) != 0))
            {
                objectType = memberSectionElement.ObjectType;
            }

            // The filter is set only when at least one part applies. For example, a selection of
            // only Ldap with an empty LdapFilter, and no type, leaves AdditionalFilter at its
            // empty default. The grid and the add dialog then get no extra filter.
            if ((!string.IsNullOrEmpty(ldapFilter)) || (objectType != Web.Search.SearchObjectTypes.None))
            {
                // The builder merges the object type and the LDAP text into one filter string;
                // either part may be absent here.
                AdditionalFilterBuilder afBuilder = new AdditionalFilterBuilder(HttpContextImpl.GetCurrent(Context));
                this.MembershipInfoControl.AdditionalFilter = afBuilder.BuildFilter(objectType, ldapFilter);
            }
        }

        protected override MembershipInfoControl CreateMembershipInfoControl()
        {
            MembershipInfoControl membersInfoControl = new DirectoryObjectMembersControl();
            membersInfoControl.NoObjectMessage = global::Resources.Strings.GroupNotHaveMembers;
            // The section's client ID becomes the grid's query-string key, so each section's grid
            // gets its own key.
            membersInfoControl.GridQueryStringControlKey = this.ClientID;
            return membersInfoControl;
        }
    }
}
