using System.Security.Permissions;
using System.Web.UI.WebControls;

namespace Daldalio.Adaxes.Web.Common.Controls {
	/// <summary>
	/// Provides a link to the dialog.
	/// </summary>
	public interface IDialogLink : IWebControl {
		/// <summary>
		/// Gets or sets the text that can be rendered on the dialog link.
		/// </summary>
		string LinkText {
			// Text rendered for the link that opens Dialog.
			get;
			set;
		}

		/// <summary>
		/// Gets the associated <see cref="IDialog"/> to this link.
		/// </summary>
		IDialog Dialog {
			get;
		}

		/// <summary>
		/// Gets or sets a message that will be shown when it is impossible to show
		/// a dialog window.
		/// </summary>
		string OpenDialogErrorMessage {
			// Shown instead of the dialog when the dialog window cannot be opened.
			get;
			set;
		}
	}
}
