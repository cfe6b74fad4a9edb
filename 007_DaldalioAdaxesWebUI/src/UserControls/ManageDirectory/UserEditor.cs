using Daldalio.Adaxes.Web.UI.Controls.ManageDirectory;

namespace Daldalio.Adaxes.Web.UI.UserControls.ManageDirectory
{
	/// <summary>
	/// Represents the Editor page of a user-persons object.
	/// </summary>
    public class UserEditor : DirectoryObjectEditor
	{
		protected PersonHeader UserHeader;
		protected DirectoryObjectFormView MV;

		/// <summary>
		/// The form view and header come from the MV and UserHeader controls of the markup, and the
		/// base editor uses them.
		/// </summary>
		protected override DirectoryObjectFormView FormView
		{
			get { return MV; }
		}

		protected override DirectoryObjectHeaderBase Header
		{
			get { return UserHeader; }
		}
	}
}
