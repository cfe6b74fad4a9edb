/*
 * Edits a business unit object by handing the base DirectoryObjectEditor its form view, MainView,
 * and its header, BusinessUnitHeader.
 */
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
	public
	class BusinessUnitEditor :

		DirectoryObjectEditor
	{
		protected override
		DirectoryObjectFormView FormView
		{
			get { return MainView; }
		}

		protected override
		DirectoryObjectHeaderBase Header
		{
			get { return BusinessUnitHeader; }
		}

		protected SimpleDirectoryObjectHeader BusinessUnitHeader;
		protected DirectoryObjectFormView MainView;
		protected DirectoryObjectFormViewSection GeneralSection;
	}
}
