/*
 * Concrete creator whose title element and form view come from the TitleCtrl and FV fields,
 * returned through the abstract properties the base class uses.
 */
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
	public class PlainDirectoryObjectCreator : DirectoryObjectCreator
	{
		protected System.Web.UI.HtmlControls.HtmlGenericControl TitleCtrl;

		protected Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectFormView FV;

		protected override Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectFormView FormView
		{
			get { return FV; }
		}

		protected override System.Web.UI.HtmlControls.HtmlGenericControl TitleControl
		{
			get { return TitleCtrl; }
		}
    }
}
