using System.Web.UI;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls
{
	/// <summary>
	/// Represents dialog for resentting password.
	/// </summary>
	public interface IResetPasswordDialog : IDialog
	{
		/// <summary>
		/// Gets <see cref="IResetPasswordControl"/> control.
		/// </summary>
		IResetPasswordControl ResetPasswordControl { get; }
	}
}
