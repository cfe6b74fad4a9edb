/*
 * Password operations a directory connector exposes for one object, addressed by its ADSI path;
 * every method also takes the operation context of the call. They cover reset, change,
 * confirmation, policy lookup, expiry timestamp and the can-not-change flag.
 */
using System.DirectoryServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.ChangePassword;

namespace Daldalio.Adaxes.Directory.Connectors;

internal interface IDirectoryConnectorPasswordOperations
{
	/// <summary>
	/// The nullable flag allows three states, true, false or null, so callers need not choose a
	/// value for the next-logon change.
	/// </summary>
	void ResetPassword(
		AdsPath objectPath,
		string newPassword,
		bool? mustChangePwdAtNextLogon,
		bool enforcePwdHistoryAndAgePolicies,
		DirectoryConnectorOperationContext context);

	CanChangePasswordResult CanChangePassword(AdsPath objectPath, DirectoryConnectorOperationContext context);

	ConfirmPasswordResult ConfirmPassword(AdsPath objectPath, string password, DirectoryConnectorOperationContext context);

	void ChangePassword(AdsPath objectPath, string oldPassword, string newPassword, DirectoryConnectorOperationContext context);

	PasswordPolicyInfo GetPasswordPolicy(AdsPath objectPath, bool isNewObject, DirectoryConnectorOperationContext context);

	long GetPasswordExpiresTimestamp(AdsPath objectPath, DirectoryConnectorOperationContext context);

	bool GetCanNotChangePassword(AdsPath objectPath, DirectoryConnectorOperationContext context);

	void SetCanNotChangePassword(AdsPath objectPath, bool value, DirectoryConnectorOperationContext context);
}
