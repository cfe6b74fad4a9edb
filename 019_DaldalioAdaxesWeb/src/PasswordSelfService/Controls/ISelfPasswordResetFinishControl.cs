namespace Daldalio.Adaxes.Web.PasswordSelfService.Controls
{
	/// <summary>
	/// Defines the offline mode finish control. It is used to show
	/// password the was reset. Password that was reset is set trough the
	/// password editor(s).
	/// </summary>
	public interface ISelfPasswordResetFinishControl
	{
		/// <summary>
		/// Gets or sets the response key which can be used to unlock the account.
		/// </summary>
		string ResponseKey { get; set; }

		/// <summary>
		/// Gets or sets a value indicating offline mode.
		/// </summary>
		bool IsOffline { get; set; }
	}
}
