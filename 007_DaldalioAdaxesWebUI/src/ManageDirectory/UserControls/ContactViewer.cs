/*
 * Shows a contact read-only: it gives the base viewer its person header and details view, and it
 * lists the contact's group memberships in a MemberOf section. OnInit stops a Skeleton master page
 * from auto-updating its info panel. OnLoad points the membership list at the contact's ADsPath,
 * and print view flags that list for printing.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Script;
using Daldalio.Adaxes.Web.UI.Common.MasterPages;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.Utils;
using Resources;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
	public
	class ContactViewer :

		DirectoryObjectViewer
	{
		protected override
		DirectoryObjectHeaderBase Header
		{
			get { return ContactHeader; }
		}

		protected override
		DirectoryObjectDetailsView ObjectDetailsView
		{
			get { return DV; }
		}

		protected override
		void MakeForPrintView()
		{
			base.MakeForPrintView();

			MembershipInfoControl memberOfInfo =
				FindMemberOfInfoControl();

			memberOfInfo.ForPrintView = true;
		}

		protected override
		void OnInit(EventArgs e)
		{
			base.OnInit(e);

			// Only a Skeleton master page carries this switch, and other masters are left as they
			// are.
			Skeleton skeleton = Page.Master as Skeleton;
			if (skeleton != null)
			{
				skeleton.DoNotAutoUpdateInfoPanel = true;
			}
		}

		protected override
		void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			MembershipInfoControl memberOfInfo =
				FindMemberOfInfoControl();

			// The cast requires the AdmObject to implement IADs. The empty-state text is the
			// localized message for an object in no group.
			memberOfInfo.TargetObjectPath =
				((IADs)TargetObjectInfo.AdmObject).ADsPath;

			memberOfInfo.NoObjectMessage =
				ManageDirectoryStrings.ObjectNotBelongToGroup;
		}

		/// <summary>
		/// Fails if no MembershipInfoControl with the ID MemberOfInfo exists in MemberOfSection. A
		/// wrong type breaks the cast, and a missing child yields null, which fails in the caller.
		/// </summary>
		private
		MembershipInfoControl FindMemberOfInfoControl()
		{
			return (MembershipInfoControl)MemberOfSection.FindControl(
				"MemberOfInfo");
		}

		protected PersonHeader ContactHeader;
		protected DirectoryObjectDetailsView DV;
		protected DirectoryObjectDetailsViewSection GeneralSection;
		protected DirectoryObjectDetailsViewSection OrganizationSection;
		protected DirectoryObjectDetailsViewSection PhonesSection;
		protected DirectoryObjectDetailsViewSection AddressSection;
		protected DirectoryObjectTemplateSection MemberOfSection;
		protected DirectoryObjectDetailsViewSection OtherSection;
	}
}
