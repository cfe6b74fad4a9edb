/*
 * Authentication error codes with explicit values: account states below 10, account lookup in the
 * 100s, answers at 200, passwords at 300.
 */
namespace Daldalio.Adaxes.Web.Core.AccessControl.Auth.Dto
{
	public enum AuthErrorCode
	{
		Unknown = 0,
		AuthNotAllowed = 1,
		CaptchaRequired = 2,
		AccountDisabled = 4,
		AccountExpired = 5,
		AccountLockedOut = 6,
		LogonTimeIncorrect = 7,
		InvalidAccountGeneric = 100,
		InvalidUsername = 101,
		UsernameIsAmbiguous = 102,
		InvalidAnswer = 200,
		InvalidPassword = 300
	}
}
