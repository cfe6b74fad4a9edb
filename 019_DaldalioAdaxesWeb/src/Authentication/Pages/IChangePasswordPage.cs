using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Controls.BruteForceProtection;
using Daldalio.Adaxes.Web.Common.Pages;

namespace Daldalio.Adaxes.Web.Authentication.Pages
{
	/// <summary>
	/// Interface to change password page.
	/// </summary>
	public interface IChangePasswordPage : IPage
	{
		/// <summary>
		/// Gets the change password panel.
		/// </summary>
		/// <value>Change panel.</value>
		IPanel ChangePasswordPanel
		{
			// Every member is get-only, so callers use the controls the page supplies and cannot
			// replace them through this interface.
			get;
		}

		/// <summary>
		/// Gets the new pass word text box.
		/// </summary>
		/// <value>New pass word text box.</value>
		ITextBox NewPasswordTextBox
		{
			get;
		}

		/// <summary>
		/// Gets the old pass word text box.
		/// </summary>
		/// <value>Old pass word text box.</value>
		ITextBox OldPasswordTextBox
		{
			get;
		}

		/// <summary>
		/// Gets the username text box.
		/// </summary>
		/// <value>Username text box.</value>
		ITextBox UsernameTextBox
		{
			get;
		}

		/// <summary>
		/// Gets the username required validator.
		/// </summary>
		/// <value>Username required validator.</value>
		IRequiredValidator UsernameRequiredValidator
		{
			// Only the username has validators on this interface; the old and new password boxes
			// expose none here.
			get;
		}

		/// <summary>
		/// Gets the username reg exp validator.
		/// </summary>
		/// <value>Username reg exp validator.</value>
		IRegExpValidator UsernameRegExpValidator
		{
			get;
		}

		/// <summary>
		/// Gets the brute force protection control.
		/// </summary>
		/// <value>Brute force protection control.</value>
		IBruteForceProtectionControl BruteForceProtectionControl
		{
			get;
		}

		/// <summary>
		/// Gets the change button.
		/// </summary>
		/// <value>Change button.</value>
		IButton ChangeButton
		{
			get;
		}
	}
}
