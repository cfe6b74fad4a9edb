/*
 * Rename form for a person object: it supplies the form view and person header to the editor base
 * class and hides the header's rename link before rendering.
 */
using System;

using Daldalio.Adaxes.Web.UI.Controls.ManageDirectory;

namespace Daldalio.Adaxes.Web.UI.UserControls.ManageDirectory
{
    public class UserRenameControl : DirectoryObjectEditor
	{
		protected PersonHeader UserHeader;
		protected DirectoryObjectFormView MainView;

		protected override DirectoryObjectFormView FormView
		{
			get { return MainView; }
		}

		protected override DirectoryObjectHeaderBase Header
		{
			get { return UserHeader; }
		}


		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			UserHeader.RenameLinkVisible = false;
		}
	}
}
