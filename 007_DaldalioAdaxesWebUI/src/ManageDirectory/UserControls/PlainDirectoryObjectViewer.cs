/*
 * Concrete viewer exposing the ObjectHeader and DetailsView fields as the header and details view
 * the base class works with.
 */
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
	public class PlainDirectoryObjectViewer : DirectoryObjectViewer
	{
		protected SimpleDirectoryObjectHeader ObjectHeader;
		protected Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectDetailsView DetailsView;

		protected override DirectoryObjectHeader Header
		{
			get { return ObjectHeader; }
		}

		protected override Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectDetailsView ObjectDetailsView
		{
			get { return DetailsView; }
		}

		/// <summary>
		/// After the base print changes, it also calls the details view's own MakeForPrintView.
		/// </summary>
		protected override void MakeForPrintView()
		{
			base.MakeForPrintView();
			
			this.ObjectDetailsView.MakeForPrintView();
		}
	}
}
