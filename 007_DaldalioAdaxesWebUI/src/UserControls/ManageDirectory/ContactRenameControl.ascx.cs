using System;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.UI.Controls.ManageDirectory;

// ReSharper disable InconsistentNaming
namespace Daldalio.Adaxes.Web.UI.UserControls.ManageDirectory
{
	/// <summary>
	/// Represents a user control for renameing contact object in Micrsofot Active Directory Services Interface.
	/// </summary>
	public class ContactRenameControl : DirectoryObjectEditor
	{
		protected PersonHeader ContactHeader;
		protected DirectoryObjectFormView MV;

		/// <inheritdoc/>
		protected override DirectoryObjectFormView FormView
		{
			get { return this.MV; }
		}

		/// <inheritdoc/>
		protected override DirectoryObjectHeaderBase Header
		{
			get { return this.ContactHeader; }
		}

		/// <inheritdoc />
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			// Renaming happens on this control itself, so the header's rename link is hidden in
			// PreRender.
			this.ContactHeader.RenameLinkVisible = false;
		}
	}
}
