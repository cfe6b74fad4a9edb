using System.Security.Permissions;
using System.Web.UI.WebControls;

namespace Daldalio.Adaxes.Web.Common.Controls {
	/// <summary>
	/// Represents a general dialog window without buttons.
	/// </summary>
	public interface IDialogBase : IWebControl {
		/// <summary>
		/// Gets or sets a title of the dialog window.
		/// </summary>
		string Title {
			// Title of the dialog window, separate from the button texts in IDialog.
			get;
			set;
		}

		/// <summary>
		/// Opens the dialog window.
		/// </summary>
		void Open();
	}
}
