/*
 * Renames a contact, built on the editor base with a name section and the person header.
 */
using System;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
	public
	class ContactRenameControl :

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
			get { return ContactHeader; }
		}

		/// <summary>
		/// Hides the header's rename link after the base prerender has run, so the link stays
		/// hidden on this form.
		/// </summary>
		protected override
		void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			ContactHeader.RenameLinkVisible = false;
		}

		protected PersonHeader ContactHeader;
		protected DirectoryObjectFormView MV;
		protected DirectoryObjectFormViewSection NameSection;
		protected DirectoryObjectFormViewSection OtherSections;
	}
}
