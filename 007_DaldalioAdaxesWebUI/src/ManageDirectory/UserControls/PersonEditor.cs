/*
 * Hands a DirectoryObjectEditor base the concrete controls it works with: the
 * DirectoryObjectFormView field MV, the header row ObjHeaderRow and the PersonHeader UserHeader,
 * each returned as is through an overridden property.
 */
namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
	using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
	using System.Web.UI.HtmlControls;
	using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;

	public class PersonEditor : DirectoryObjectEditor
	{
		protected System.Web.UI.HtmlControls.HtmlTableRow ObjHeaderRow;
		protected PersonHeader UserHeader;
		protected Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.DirectoryObjectFormView MV;

		protected override DirectoryObjectFormView FormView
		{
			get { return MV; }
		}

		protected override System.Web.UI.HtmlControls.HtmlTableRow HeaderRow
		{
			get { return ObjHeaderRow; }
		}

		/// <summary>
		/// UserHeader is returned under the DirectoryObjectHeader type, so the base sees it only
		/// through that type.
		/// </summary>
		protected override DirectoryObjectHeader Header
		{
			get { return UserHeader; }
		}
	}
}
