/*
 * Supplies the person header and details view to the viewer base class and wires the membership
 * list inside MemberOfSection. OnInit stops a Skeleton master page from updating its info panel by
 * itself. OnLoad binds the MemberOfInfo control to the displayed directory object with a message
 * for when it belongs to no group. The print-view override switches that same control into print
 * mode.
 */
using System;

using Daldalio.Adaxes.Web.UI.Controls.ManageDirectory;

namespace Daldalio.Adaxes.Web.UI.UserControls.ManageDirectory
{
	/// <summary>
	/// Represents the View page for a user-person object.
	/// </summary>
	public class UserViewer : DirectoryObjectViewer
	{
		protected PersonHeader UserHeader;
		protected DirectoryObjectDetailsView DetailsView;
		protected DirectoryObjectDetailsViewSection GeneralSection;
		protected DirectoryObjectDetailsViewSection OrganizationSection;
		protected DirectoryObjectDetailsViewSection PhonesSection;
		protected DirectoryObjectDetailsViewSection AddressSection;
		protected DirectoryObjectDetailsViewSection AccountSection;
		protected DirectoryObjectDetailsViewSection ProfileSection;
		protected DirectoryObjectTemplateSection MemberOfSection;
		protected DirectoryObjectDetailsViewSection DetailsInformation;

		/// <inheritdoc/>
		protected override DirectoryObjectHeaderBase Header
		{
			get { return UserHeader; }
		}

		/// <inheritdoc/>
		protected override DirectoryObjectDetailsView ObjectDetailsView
		{
			get { return DetailsView; }
		}

		protected override void MakeForPrintView()
		{
			base.MakeForPrintView();

			MembershipInfoControl memberOfControl = FindMemberOfInfoControl();
			memberOfControl.ForPrintView = true;
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			Skeleton skeleton = Page.Master as Skeleton;
			// Only a Skeleton master exposes this flag; under any other master page the step is
			// skipped.
			if (skeleton != null)
			{
				skeleton.DoNotAutoUpdateInfoPanel = true;
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// The cast throws if the control with ID MemberOfInfo is not a MembershipInfoControl,
			// and a missing control yields null, so the next line throws.
			MembershipInfoControl memberOfInfo = (MembershipInfoControl) MemberOfSection.FindControl("MemberOfInfo");
			memberOfInfo.TargetObject = TargetObjectContext.DirectoryObject;
			memberOfInfo.NoObjectMessage = Resources.ManageDirectoryStrings.ObjectNotBelongToGroup;
		}

		private MembershipInfoControl FindMemberOfInfoControl()
		{
			// Same lookup as in OnLoad, used by MakeForPrintView.
			return (MembershipInfoControl) MemberOfSection.FindControl("MemberOfInfo");
		}
	}
}
