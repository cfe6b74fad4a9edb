using System.Web.UI;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls
{
	/// <summary>
	/// Represents dialog for changing password.
	/// </summary>
	public interface IChangePasswordDialog : IDialog
	{
		/// <summary>
		/// Gets <see cref="IChangePasswordControl"/> control.
		/// </summary>
		IChangePasswordControl ChangePasswordControl { get; }
	}
}
