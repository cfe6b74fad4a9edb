/*
 * Shows a contact read-only. The Header and ObjectDetailsView overrides hand the
 * DirectoryObjectViewer base its contact header and details view. A membership list found inside
 * MemberOfSection is the only extra part. On load that list gets the contact's directory object
 * and a not-in-any-group message. Print view switches it to print mode, and init stops a Skeleton
 * master page from updating its info panel on its own.
 */
namespace Daldalio.Adaxes.Web.UI.UserControls.ManageDirectory
{
    using System;

    using Daldalio.Adaxes.Web.UI.Controls.ManageDirectory;

    public class ContactViewer : DirectoryObjectViewer
    {
        protected PersonHeader ContactHeader;
        protected DirectoryObjectDetailsView DV;
        protected DirectoryObjectDetailsViewSection PhonesSection;
        protected DirectoryObjectTemplateSection MemberOfSection;

        protected override DirectoryObjectHeaderBase Header
        {
            get
            {
                return this.ContactHeader;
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

            // The same lookup runs here and in OnLoad, because the list is not cached in a field.
            var memberOfInfo = this.FindMemberOfInfoControl();
            memberOfInfo.ForPrintView = true;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            var skeleton = this.Page.Master as Skeleton;

            // Under any master page other than Skeleton this step is skipped.
            if (skeleton != null)
            {
                skeleton.DoNotAutoUpdateInfoPanel = true;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            var memberOfInfo = this.FindMemberOfInfoControl();

            memberOfInfo.TargetObject = this.TargetObjectContext.DirectoryObject;
            memberOfInfo.NoObjectMessage = Resources.ManageDirectoryStrings.ObjectNotBelongToGroup;
        }

        /// <summary>
        /// Finds the list by the ID MemberOfInfo inside the section template. The cast throws
        /// InvalidCastException if that ID holds another control type.
        /// </summary>
        private MembershipInfoControl FindMemberOfInfoControl()
        {
            return (MembershipInfoControl) this.MemberOfSection.FindControl("MemberOfInfo");
        }
    }
}
