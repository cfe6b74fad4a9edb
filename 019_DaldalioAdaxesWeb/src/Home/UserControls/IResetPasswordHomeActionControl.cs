using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;

namespace Daldalio.Adaxes.Web.Home.UserControls
{
	/// <summary>
	/// Represents a view for a custom Home page action that allows resetting an account password.
	/// </summary>
	public interface IResetPasswordHomeActionControl : ITargetObjectHomeActionControl
	{
		/// <summary>
		/// Gets a panel that contains <see cref="IResetPasswordControl"/> object.
		/// </summary>
		IPanel ResetPasswordControlPanel { get; }

		/// <summary>
		/// Gets a <see cref="IResetPasswordControl"/> object that is a second
		/// step of the action wizard (the user can select a target object in the first
		/// step using <see cref="Common.UserControls.ISelectDirectoryObjectControl"/>
		/// embedded to a parent <see cref="IHomeActionControl"/> object).
		/// </summary>
		IResetPasswordControl ResetPasswordControl { get; }

		/// <summary>
		/// Gets a button that settles password values to the target object.
		/// </summary>
		IButton ResetPasswordOkButton { get; }

		/// <summary>
		/// Gets a button that cancels the action.
		/// </summary>
		IButton ResetPasswordCancelButton { get; }
	}
}
