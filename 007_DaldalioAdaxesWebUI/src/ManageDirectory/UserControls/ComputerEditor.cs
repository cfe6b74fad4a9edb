/*
 * Edits a computer object: it gives the base editor the form view MV and the ComputerHeader, and
 * it keeps that header's rename link hidden.
 */
using System;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
	public
	class ComputerEditor :

		DirectoryObjectEditor
	{
		protected override
		DirectoryObjectFormView FormView
		{
			get { return MV; }
		}

		protected override
		DirectoryObjectHeaderBase Header
		{
			get
			{
				return this.ComputerHeader;
			}
		}
		/// <summary>
		/// Runs after base.OnPreRender, so it overrides any value given to RenameLinkVisible during
		/// load.
		/// </summary>
		protected override
		void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			this.ComputerHeader.RenameLinkVisible = false;
		}

		protected ComputerHeader ComputerHeader;
		protected DirectoryObjectFormView MV;
		protected DirectoryObjectFormViewSection GeneralSection;
	}
}
