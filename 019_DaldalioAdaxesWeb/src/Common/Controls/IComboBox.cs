using System.Security.Permissions;
using System.Web;

namespace Daldalio.Adaxes.Web.Common.Controls {
	/// <summary>
	/// Represents a combobox-like: combo-box, or list-box.
	/// </summary>
	[AspNetHostingPermission( SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal )]
	[AspNetHostingPermission( SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal )]
	public interface IComboBox: IWebControl {
		/// <summary>
		/// Gets or sets a value indicating whether the combo-box is editable.
		/// </summary>
		bool Editable {
			// When false, Value is limited to the listed items.
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the value of the combobox.
		/// </summary>
		string Value {
			// The current value of the control as a string.
			get;
			set;
		}
	}
}
