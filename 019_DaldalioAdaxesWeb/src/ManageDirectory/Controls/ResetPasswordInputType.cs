namespace Daldalio.Adaxes.Web.ManageDirectory.Controls
{
	/// <summary>
	/// Represents a type of a reset password operation to be performed.
	/// </summary>
	public enum ResetPasswordInputType
	{
		/// <summary>
		/// Specifies that the new password should be typed by the administrator.
		/// </summary>
		TypeExactPassword = 0,

		/// <summary>
		/// Specifies that the password should be generated using a special template.
		/// </summary>
		GenerateUsingTemplate = 1
	}
}
