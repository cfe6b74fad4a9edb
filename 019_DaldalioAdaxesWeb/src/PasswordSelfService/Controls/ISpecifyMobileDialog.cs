using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;

namespace Daldalio.Adaxes.Web.PasswordSelfService.Controls
{
	/// <summary>
	/// Interface of the dialog control for specifying a mobile number used in
	/// Password Self-Service
	/// </summary>
	public interface ISpecifyMobileDialog : IDialog
	{
		/// <summary>
		/// Gets the control intended to display changed properties
		/// </summary>
		IDirectoryObjectFormView FormView
		{
			// The dialog owns this view; callers read it rather than assign it.
			get;
		}
	}
}
