using System;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.UI.Controls.ManageDirectory;
using Daldalio.Adaxes.Web.UI.Core;

// ReSharper disable InconsistentNaming
namespace Daldalio.Adaxes.Web.UI.UserControls.ManageDirectory
{
	/// <summary>
	/// Represents a user control for editing properties of computer object in Micrsofot Active Directory Services Interface.
	/// </summary>
	public class ComputerEditor : DirectoryObjectEditor
	{
		protected ComputerHeader ComputerHeader;
		protected DirectoryObjectFormView MV;

		/// <inheritdoc/>
		protected override DirectoryObjectFormView FormView
		{
			get { return this.MV; }
		}

		/// <inheritdoc/>
		protected override DirectoryObjectHeaderBase Header
		{
			get { return this.ComputerHeader; }
		}

		/// <inheritdoc />
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			// The rename link is hidden in PreRender, after the header has settled its own
			// visibility, so this setting wins.
			this.ComputerHeader.RenameLinkVisible = false;
		}
	}
}
