/*
 * Shows a group read-only, with two membership lists, members and member-of, each found by ID
 * inside its own template section. On load both lists get the group's directory object and their
 * own empty-list message. Print view switches both lists to print mode, and init stops a Skeleton
 * master page from updating its info panel on its own. The header and details view reach the
 * DirectoryObjectViewer base through the overrides.
 */
namespace Daldalio.Adaxes.Web.UI.UserControls.ManageDirectory
{
    using System;

    using Daldalio.Adaxes.Web.UI.Controls.ManageDirectory;

    public class GroupViewer : DirectoryObjectViewer
    {
        protected SimpleDirectoryObjectHeader GroupHeader;
        protected DirectoryObjectDetailsView DV;
        protected DirectoryObjectTemplateSection MembersSection;
        protected DirectoryObjectTemplateSection MemberOfSection;

        protected override DirectoryObjectHeaderBase Header
        {
            get
            {
                return this.GroupHeader;
            }
        }

        protected override DirectoryObjectDetailsView ObjectDetailsView
        {
            get
            {
                return this.DV;
            }
        }

        protected override void MakeForPrintView()
        {
            base.MakeForPrintView();

            MembershipInfoControl MembersInfo = this.FindMembersInfoControl();
            MembersInfo.ForPrintView = true;

            MembershipInfoControl MemberOfInfo = this.FindMemberOfInfoControl();
            MemberOfInfo.ForPrintView = true;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            Skeleton skeleton = Page.Master as Skeleton;

            // Under any master page other than Skeleton this step is skipped.
            if (skeleton != null)
            {
                skeleton.DoNotAutoUpdateInfoPanel = true;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The lookups are repeated on each call rather than cached, as in MakeForPrintView.
            MembershipInfoControl membersInfo = this.FindMembersInfoControl();
            
            membersInfo.TargetObject = this.TargetObjectContext.DirectoryObject;
            // An empty members list shows the no-members text; the member-of list below shows the
            // not-in-any-group text instead.
            membersInfo.NoObjectMessage = Resources.ManageDirectoryStrings.GroupNotHaveMembers;

            MembershipInfoControl memberOfInfo = this.FindMemberOfInfoControl();
            memberOfInfo.TargetObject = this.TargetObjectContext.DirectoryObject;
            memberOfInfo.NoObjectMessage = Resources.ManageDirectoryStrings.ObjectNotBelongToGroup;
        }

        /// <summary>
        /// Each finder casts the control with the given ID in its section's template, so a control
        /// of another type there throws InvalidCastException.
        /// </summary>
        private MembershipInfoControl FindMembersInfoControl()
        {
            return (MembershipInfoControl)this.MembersSection.FindControl("MembersInfo");
        }

        private MembershipInfoControl FindMemberOfInfoControl()
        {
            return (MembershipInfoControl)this.MemberOfSection.FindControl("MemberOfInfo");
        }
        
    }
}
