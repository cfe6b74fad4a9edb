using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.PasswordSelfService.Controls
{
	/// <summary>
	/// Defines a control which allows users reset their password
	/// </summary>
	public interface ISelfPasswordResetControl : IWebControl
	{
		/// <summary>
		/// Gets or sets a custom message that is shown to users
		/// (e.g. The administrator forced you to change the password)
		/// </summary>
		string CustomMessage { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether to generate new random
		/// password when reset is performed.
		/// </summary>
		bool ForceUseGeneratedPasswords { get; set; }

		/// <summary>
		/// Gets or sets control mode. In ResetPasswordAndUnlockAccount mode
		/// the control also unlocks the account.
		/// </summary>
		SelfPasswordResetControlMode Mode { get; set; }

		/// <summary>
		/// Gets or sets password self-service mode cookie
		/// </summary>
		string PssCookie { get; set; }

		/// <summary>
		/// Gets or sets the actual new password after the password was successfully reset.
		/// </summary>
		string Password { get; set; }

		/// <summary>
		/// Gets the operation that will be performed after the password was successfully
		/// reset.
		/// </summary>
		SelfPasswordResetControlOperation SelectedOperation { get; }

		/// <summary>
		/// Gets the text box for specifying the request key. In aspx the control is
		/// defined as usual INamingContained textbox.
		/// </summary>
		ITextBox RequestKeyEditor { get; }

		/// <summary>
		/// Gets or sets a value indicating offline mode.
		/// </summary>
		bool IsOffline { get; set; }

		/// <summary>
		/// Shows the message that the request key has not been found.
		/// </summary>
		void ShowInvalidRequestKeyMessage(string message);
	}

	/// <summary>
	/// Defines control mode.
	/// </summary>
	public enum SelfPasswordResetControlMode
	{
		/// <summary>
		/// The control can only reset password itself.
		/// </summary>
		ResetPasswordOnly,

		/// <summary>
		/// The control can reset password and unlock account.
		/// </summary>
		ResetPasswordAndUnlockAccount
	}

	/// <summary>
	/// Defines a possible performed operation.
	/// </summary>
	public enum SelfPasswordResetControlOperation
	{
		/// <summary>
		/// Password was reset.
		/// </summary>
		ResetPassword,

		/// <summary>
		/// Account was unlocked.
		/// </summary>
		UnlockAccount,

		/// <summary>
		/// Both password was reset and account was unlocked.
		/// </summary>
		ResetPasswordAndUnlockAccount
	}
}
