namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
	/// <summary>
	/// Defines which parts of a directory object form view control are displayed.
	/// </summary>
	public enum DirectoryObjectFormViewControlDisplayMode
	{
		/// <summary>
		/// The whole control is displayed.
		/// </summary>
		WholeControl = 0,

		/// <summary>
		/// Only the form view is displayed.
		/// </summary>
		FormViewOnly = 1
	}
}
