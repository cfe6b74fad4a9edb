using System.Security.Permissions;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;
using System;

namespace Daldalio.Adaxes.Web.Common.Controls {
	/// <summary>
	/// Displays a button.
	/// A client-side script can be set through the <see cref="OnClientClick"/> property.
	/// </summary>
	[AspNetHostingPermission( SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal )]
	[AspNetHostingPermission( SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal )]
	public interface IButton: IWebControl {
		/// <summary>
		/// Occurs when the control is clicked.
		/// </summary>
		event EventHandler Click;

		/// <summary>
		/// Gets or sets the client-side script,
		/// typically JavaScript that executes when the Web server control is clicked.
		/// </summary>
		string OnClientClick {
			// The script runs on the client before any server-side Click event.
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the confirmation string that should be displayed
		/// when the button is clicked.
		/// </summary>
		string Confirmation {
			// Text shown to the user when the button is clicked; its use is left to the
			// implementation.
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the text of the button.
		/// </summary>
		string Text {
			get;
			set;
		}
	}
}
