/*
 * Handles request and response keys with a self-service client and sets a user's password.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;

namespace Daldalio.Adaxes.PasswordSelfService;

internal interface ISelfServiceClientKeyExchanger
{
	void ValidateRequestKey(string key);
	void SetRequestKey(string key);

	void SetUserPassword(IAdmObject user, string newPwd);
	string GetResponseKey();
}
