using System;
using Daldalio.Adaxes.Web.UI.Controls.ManageDirectory;
using Daldalio.Adaxes.Web.UI.Core;

// ReSharper disable InconsistentNaming
namespace Daldalio.Adaxes.Web.UI.UserControls.ManageDirectory
{
	/// <summary>
	/// Represents a user control for viewing and editing common properties of a computer object in Micrsofot Active Directory Services Interface.
	/// </summary>
	public class ComputerViewer : DirectoryObjectViewer
	{
		protected ComputerHeader ComputerHeader;
		protected DirectoryObjectDetailsView DetailsView;
		protected DirectoryObjectDetailsViewSection GeneralSection;
		protected DirectoryObjectTemplateSection MemberOfSection;

		/// <inheritdoc />
		protected override DirectoryObjectHeaderBase Header
		{
			get { return this.ComputerHeader; }
		}

		/// <inheritdoc />
		protected override DirectoryObjectDetailsView ObjectDetailsView
		{
			get { return this.DetailsView; }
		}

		/// <inheritdoc />
		protected override void MakeForPrintView()
		{
			base.MakeForPrintView();
			MembershipInfoControl memberOfInfoControl = FindMemberOfInfoControl();
			memberOfInfoControl.ForPrintView = true;
		}

		/// <inheritdoc />
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// This is only done when the master page is a Skeleton; other masters are left as they
			// are.
			Skeleton skeleton = Page.Master as Skeleton;
			if (skeleton != null)
				skeleton.DoNotAutoUpdateInfoPanel = true;
		}
		
		/// <inheritdoc />
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			MembershipInfoControl memberOfInfoControl = FindMemberOfInfoControl();
			// The MemberOfSection template must contain a MembershipInfoControl with ID
			// "MemberOfInfo", or the cast or a null result fails here.
			memberOfInfoControl.TargetObject = this.TargetObjectContext.DirectoryObject;
			memberOfInfoControl.NoObjectMessage = Resources.ManageDirectoryStrings.ObjectNotBelongToGroup;
		}

		/// <inheritdoc />
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			// The rename link is hidden in PreRender, so the header cannot turn it back on
			// earlier.
			this.ComputerHeader.RenameLinkVisible = false;
		}

		/// <summary>
		/// Returns a reference to overrided MemberOfInfoControl instance.
		/// </summary>
		/// <returns>A reference to overriden MemberOfInfoControl.</returns>
		MembershipInfoControl FindMemberOfInfoControl()
		{
			// ReSharper disable PossibleNullReferenceException
			return (MembershipInfoControl)this.MemberOfSection.FindControl("MemberOfInfo");
			// ReSharper restore PossibleNullReferenceException
		}
	}
}
