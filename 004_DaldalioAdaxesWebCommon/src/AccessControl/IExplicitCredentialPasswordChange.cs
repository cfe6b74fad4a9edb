namespace Daldalio.Adaxes.Web.Common.AccessControl
{
	/// <summary>
	/// Provides operations to change the password of the user represented by the principal.
	/// </summary>
	public interface IExplicitCredentialPasswordChange
	{
		/// <summary>
		/// Sets the new password for this user computer account.
		/// </summary>
		/// <param name="newPassword">The new password to use for this user computer account.</param>
		void SetPassword(string newPassword);
	}
}
