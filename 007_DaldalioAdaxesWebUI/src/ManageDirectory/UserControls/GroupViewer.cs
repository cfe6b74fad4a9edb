/*
 * Shows a group's details through a DirectoryObjectDetailsView with a general section and two
 * template sections, each holding a MembershipInfoControl. On load, both controls are pointed at
 * the viewed group's ADsPath and given their own grid view name and empty-list message. Print view
 * switches both to print mode. On init, a Skeleton master page is told not to update its info
 * panel automatically.
 */
#region Using Directives

using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common.MasterPages;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;

#endregion

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
    /// <summary>
    /// Host for <see cref="DirectoryObjectDetailsView"/> for viewing group details.
    /// </summary>
    public class GroupViewer : DirectoryObjectViewer
    {
        protected GroupHeader GroupHeader;
        protected DirectoryObjectDetailsView DV;
        protected DirectoryObjectDetailsViewSection GeneralSection;
        protected DirectoryObjectTemplateSection MembersSection;
        protected DirectoryObjectTemplateSection MemberOfSection;

        protected override DirectoryObjectHeaderBase Header
        {
            get { return this.GroupHeader; }
        }
        protected override DirectoryObjectDetailsView ObjectDetailsView
        {
            get { return this.DV; }
        }

        protected override void MakeForPrintView()
        {
            base.MakeForPrintView();

            MembershipInfoControl members = FindMembersInfoControl();
            // The base class prepares its own parts first; then both membership grids are switched
            // to print mode, which also hides their add and remove buttons.
            members.ForPrintView = true;

            MembershipInfoControl memberOf = FindMemberOfInfoControl();
            memberOf.ForPrintView = true;
        }
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // The "as" cast means pages with a different master page skip this step instead of
            // throwing.
            Skeleton skeleton = this.Page.Master as Skeleton;
            if (skeleton != null)
            {
                skeleton.DoNotAutoUpdateInfoPanel = true;
            }
        }
                
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            MembershipInfoControl members = FindMembersInfoControl();
            // Both controls share the same target path read from the ADs object. They differ only
            // in the parent view name and the message shown when the list is empty.
            members.TargetObjectPath = ((IADs)this.TargetObjectInfo.AdmObject).ADsPath;
            members.ParentViewName = "MembersGrid";
            members.NoObjectMessage = global::Resources.ManageDirectoryStrings.GroupNotHaveMembers;

            MembershipInfoControl memberOf = FindMemberOfInfoControl();
            memberOf.TargetObjectPath = ((IADs)this.TargetObjectInfo.AdmObject).ADsPath;
            memberOf.ParentViewName = "ParentGroupsGrid";
            memberOf.NoObjectMessage = global::Resources.ManageDirectoryStrings.ObjectNotBelongToGroup;
        }
        
        private MembershipInfoControl FindMembersInfoControl()
        {
            // The membership controls sit inside template sections, so they are found by ID. The
            // markup must define MembersInfo and MemberOfInfo of this type.
            return (MembershipInfoControl)this.MembersSection.FindControl("MembersInfo");
        }
        private MembershipInfoControl FindMemberOfInfoControl()
        {
            return (MembershipInfoControl)this.MemberOfSection.FindControl("MemberOfInfo");
        }
    }
}
