using System;
using System.Security.Permissions;
using System.Web.UI.WebControls;

namespace Daldalio.Adaxes.Web.Common.Controls {
	/// <summary>
	/// Represents a dialog window.
	/// </summary>
	public interface IDialog : IDialogBase {
		/// <summary>
		/// Occurs when OK button is clicked.
		/// </summary>
		event EventHandler OkClick;
		
		/// <summary>
		/// Gets or sets text shown on OK button.
		/// </summary>
		string OkButtonText {
			// Buttons are added on top of IDialogBase, which has none.
			get;
			set;
		}
		
		/// <summary>
		/// Gets or sets text shown on Cancel button.
		/// </summary>
		string CancelButtonText {
			get;
			set;
		}
	}
}
