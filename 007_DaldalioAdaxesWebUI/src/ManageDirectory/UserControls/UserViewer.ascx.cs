/*
 * Shows a user's details through the base DirectoryObjectViewer with the PersonHeader and
 * DetailsView. At init, the master page's info panel auto-update is turned off. At load, the
 * membership control inside MemberOfSection gets the user's ADsPath and the message for users with
 * no groups. For print view, the same membership control is switched to its print mode. That
 * control is always found by the ID MemberOfInfo and cast directly.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.UI.Common.MasterPages;
using Daldalio.Adaxes.Web.UI.Common.UserControls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.UI.Utils;
using Daldalio.Adaxes.Web.UI.ValueProcessors;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
    public class UserViewer : DirectoryObjectViewer
    {
        protected PersonHeader UserHeader;
        protected Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectDetailsView DetailsView;
        protected Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectDetailsViewSection GeneralSection;
        protected Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectDetailsViewSection OrganizationSection;
        protected Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectDetailsViewSection PhonesSection;
        protected Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectDetailsViewSection AddressSection;
        protected Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectDetailsViewSection AccountSection;
        protected Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectDetailsViewSection ProfileSection;
        protected Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectTemplateSection MemberOfSection;
        protected Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectDetailsViewSection OtherSection;

        protected override DirectoryObjectHeaderBase Header
        {
            get { return this.UserHeader; }
        }

        protected override DirectoryObjectDetailsView ObjectDetailsView
        {
            get { return this.DetailsView; }
        }

        protected override void MakeForPrintView()
        {
            base.MakeForPrintView();
            MembershipInfoControl memberOfInfo = FindMemberOfInfoControl();
            // The membership list switches to print mode in addition to the base print
            // adjustments.
            memberOfInfo.ForPrintView = true;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Only a Skeleton master page has this flag. With any other master page, or none, the
            // cast yields null and nothing is set.
            Skeleton master = Page.Master as Skeleton;
            if (master != null)
            {
                master.DoNotAutoUpdateInfoPanel = true;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            MembershipInfoControl memberOfInfo = (MembershipInfoControl)MemberOfSection.FindControl("MemberOfInfo");
            // The ADSI object behind TargetObjectInfo is cast to IADs to read its ADsPath, which
            // becomes the membership control's target.
            memberOfInfo.TargetObjectPath = ((IADs)TargetObjectInfo.AdmObject).ADsPath;
            // Shown by the membership control when the user belongs to no group.
            memberOfInfo.NoObjectMessage = global::Resources.ManageDirectoryStrings.ObjectNotBelongToGroup;
        }

        /// <summary>
        /// Finds MemberOfInfo in MemberOfSection. The cast throws if the found control has another
        /// type, and the result is null if none is found.
        /// </summary>
        private MembershipInfoControl FindMemberOfInfoControl()
        {
            MembershipInfoControl memberOfInfo;
            memberOfInfo = (MembershipInfoControl)MemberOfSection.FindControl("MemberOfInfo");
            return memberOfInfo;
        }
    }
}
