using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;

namespace Daldalio.Adaxes.Web.PasswordSelfService.Controls
{
	/// <summary>
	/// Dialog that asks for property values through a nested form view; the description accepts
	/// HTML.
	/// </summary>
	public interface ISpecifyPropertyDialog : IDialog
	{
		/// <summary>
		/// Gets or sets the actual description text of the dialog.
		/// Can contain html.
		/// </summary>
		string DescriptionHtml { get; set; }

		/// <summary>
		/// Gets the nested form view control.
		/// </summary>
		IDirectoryObjectFormView FormView { get; }
	}
}
