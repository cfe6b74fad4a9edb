/*
 * Supplies a DirectoryObjectViewer with its person header and details view, and adds one step when
 * the viewer is prepared for printing.
 */
namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
	using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
	using System.Web.UI.HtmlControls;
	using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;

	public class PersonViewer : DirectoryObjectViewer
	{
		protected PersonHeader UserHeader;

		protected override DirectoryObjectHeader Header
		{
			get { return UserHeader; }
		}

		protected DirectoryObjectDetailsView DetailsView;

		protected override DirectoryObjectDetailsView ObjectDetailsView
		{
			get { return DetailsView; }
		}

		/// <summary>
		/// The base preparation runs first, then the same print change is passed on to the details
		/// view returned by ObjectDetailsView.
		/// </summary>
		protected override void MakeForPrintView()
		{
			base.MakeForPrintView();
			ObjectDetailsView.MakeForPrintView();
		}
	}
}
