using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;

namespace Daldalio.Adaxes.Web.Home.UserControls
{
	/// <summary>
	/// Represents a view for a custom Home page action that allows changing an account password.
	/// </summary>
	public interface IChangePasswordHomeActionControl : ITargetObjectHomeActionControl
	{
		/// <summary>
		/// Gets a panel that contains <see cref="IChangePasswordControl"/> object.
		/// </summary>
		IPanel ChangePasswordControlPanel { get; }

		/// <summary>
		/// Gets a <see cref="IChangePasswordControl"/> object that is a second
		/// step of the action wizard (the user can select a target object in the first
		/// step using <see cref="Common.UserControls.ISelectDirectoryObjectControl"/> embedded to a parent
		/// <see cref="IHomeActionControl"/> object).
		/// </summary>
		IChangePasswordControl ChangePasswordControl { get; }

		/// <summary>
		/// Gets a button that settles password values to the target object.
		/// </summary>
		IButton ChangePasswordOkButton { get; }

		/// <summary>
		/// Gets a button that cancels the action.
		/// </summary>
		IButton ChangePasswordCancelButton { get; }
	}
}
