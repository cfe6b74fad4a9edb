using System;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// Specifies why authentication has failed.
	/// </summary>
    [Serializable()]
	public enum LogonFailureReason
	{
		/// <summary>
		/// Unknown reason.
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// Specified credentials are not valid.
		/// </summary>
		InvalidCredentials,
		/// <summary>
		/// The account for the specified user is disabled.
		/// </summary>
		AccountDisabled,
		/// <summary>
		/// The account for the specified user is locked out due to multiple unsuccessful logon attempts.
		/// </summary>
		AccountLockedOut,
		/// <summary>
		/// The account for the specified user has expired.
		/// </summary>
		AccountExpired,
		/// <summary>
		/// The password for the specified user has expired.
		/// </summary>
		PasswordExpired,
		/// <summary>
		/// User must change his/her password at next logon.
		/// </summary>
		PasswordMustBeChanged,
		/// <summary>
		/// The specified user is restricted to log on at this time.
		/// </summary>
		LogonTimeIncorrect,
		/// <summary>
		/// The specified account name matches more that one account in the directory.
		/// </summary>
		UsernameIsAmbiguous,

		/// <summary>
		/// The user doesn't have access to Adaxes or specific Adaxes managed domain.
		/// </summary>
		AccessDenied,

		/// <summary>
		/// The logon session has expired.
		/// </summary>
		Expired = 10
	}
}
