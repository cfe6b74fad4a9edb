using System.Security.Permissions;
using System.Web;

namespace Daldalio.Adaxes.Web.Common.Controls {
	/// <summary>
	/// Displays a <see cref="System.Web.UI.WebControls.CheckBox"/> control from System.Web.
	/// </summary>
	[AspNetHostingPermission( SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal )]
	[AspNetHostingPermission( SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal )]
	public interface ICheckBox: IWebControl {
		/// <summary>
		/// Gets or sets a value indicating whether the CheckBox is checked
		/// </summary>
		bool Checked {
			// Reflects the checked state of the underlying CheckBox control.
			get;
			set;
		}
	}
}
