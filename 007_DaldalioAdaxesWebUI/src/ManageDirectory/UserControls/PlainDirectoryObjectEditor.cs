/*
 * Concrete editor mapping the base class's abstract header row, header and form view to the
 * ObjHeaderRow, HeaderCtrl and MV fields, with a SimpleDirectoryObjectHeader as header.
 */
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
	public class PlainDirectoryObjectEditor : DirectoryObjectEditor
	{
		protected System.Web.UI.HtmlControls.HtmlTableRow ObjHeaderRow;

		protected SimpleDirectoryObjectHeader HeaderCtrl;

		protected Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectFormView MV;

		protected override Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectFormView FormView
		{
			get { return MV; }
		}

		protected override System.Web.UI.HtmlControls.HtmlTableRow HeaderRow
		{
			get { return ObjHeaderRow; }
		}

		protected override DirectoryObjectHeader Header
		{
			get { return HeaderCtrl; }
		}
	}
}
