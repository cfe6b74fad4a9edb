/*
 * Hands a DirectoryObjectRenameControl base the controls it works with: the form view MainView,
 * the header row ObjHeaderRow and the PersonHeader UserHeader, each returned as is through an
 * overridden property.
 */
namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;
	using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;

	public class PersonRenameControl : DirectoryObjectRenameControl
	{
		protected System.Web.UI.HtmlControls.HtmlTableRow ObjHeaderRow;
		protected PersonHeader UserHeader;

		protected Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectFormView MainView;

		protected override DirectoryObjectFormView FormView
		{
			get { return MainView; }
		}

		protected override HtmlTableRow HeaderRow
		{
			get { return ObjHeaderRow; }
		}

		/// <summary>
		/// The PersonHeader field is returned under the DirectoryObjectHeader type the base
		/// expects.
		/// </summary>
		protected override DirectoryObjectHeader Header
		{
			get { return UserHeader; }
		}
	}
}
