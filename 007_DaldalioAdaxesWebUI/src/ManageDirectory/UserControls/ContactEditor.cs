/*
 * Edits a contact object by giving the base DirectoryObjectEditor its form view, MV, and a person
 * header, alongside general, organization, phones, address and other sections.
 */
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
	public
	class ContactEditor :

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

		protected PersonHeader ContactHeader;
		protected DirectoryObjectFormView MV;
		protected DirectoryObjectFormViewSection GeneralSection;
		protected DirectoryObjectFormViewSection OrganizationSection;
		protected DirectoryObjectFormViewSection PhonesSection;
		protected DirectoryObjectFormViewSection AddressSection;
		protected DirectoryObjectFormViewSection OtherSection;
	}
}
