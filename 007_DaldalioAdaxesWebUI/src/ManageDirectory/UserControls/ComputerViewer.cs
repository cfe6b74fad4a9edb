/*
 * Shows a computer object read-only: it gives the base viewer its header and details view, and it
 * fills a MemberOf section with the groups the computer belongs to. OnInit stops a Skeleton master
 * page from auto-updating its info panel. OnLoad points the membership list at the object. Print
 * view flags that list for printing, and prerender hides the rename link.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Web.UI.WebControls;
using Resources;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Script;
using Daldalio.Adaxes.Web.UI.Common.MasterPages;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
	public
	class ComputerViewer :

		DirectoryObjectViewer
	{
		protected override
		DirectoryObjectHeaderBase Header
		{
			get { return ComputerHeader; }
		}

		protected override
		DirectoryObjectDetailsView ObjectDetailsView
		{
			get { return DetailsView; }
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

			// Only a Skeleton master page has this switch, so pages under other masters are left
			// alone.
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

			// The cast requires the AdmObject to implement IADs. The list's empty-state text is
			// the localized message for an object in no group.
			memberOfInfo.TargetObjectPath =
				((IADs)TargetObjectInfo.AdmObject).ADsPath;

			memberOfInfo.NoObjectMessage =
				ManageDirectoryStrings.ObjectNotBelongToGroup;
		}

		protected override
		void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			this.ComputerHeader.RenameLinkVisible = false;
		}

		/// <summary>
		/// Fails if MemberOfSection has no MemberOfInfo child of type MembershipInfoControl. A
		/// wrong type breaks the cast, and a missing child gives null, which fails where the caller
		/// uses it.
		/// </summary>
		private
		MembershipInfoControl FindMemberOfInfoControl()
		{
			return (MembershipInfoControl)MemberOfSection.FindControl(
				"MemberOfInfo");
		}

		protected ComputerHeader ComputerHeader;
		protected DirectoryObjectDetailsView DetailsView;
		protected DirectoryObjectDetailsViewSection GeneralSection;
		protected DirectoryObjectDetailsViewSection
			OperationSystemSection;
		protected DirectoryObjectTemplateSection MemberOfSection;
		protected DirectoryObjectDetailsViewSection OtherSection;
	}
}
