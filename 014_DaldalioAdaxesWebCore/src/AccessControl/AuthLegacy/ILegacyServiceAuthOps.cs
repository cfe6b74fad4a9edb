/*
 * Declares operations that a legacy service provides for authentication: opening a logon session
 * from a network credential, resolving the user behind either a credential or an open session,
 * verifying credentials, and getting a SAML authentication provider.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using System.Net;
using Daldalio.Adaxes.Web.Common.AccessControl;

namespace Daldalio.Adaxes.Web.Core.AccessControl.AuthLegacy
{
	public interface ILegacyServiceAuthOps
	{
		IAdmLogonSession CreateLogonSession(NetworkCredential credential);
		IAdmUserInfo ResolveUsername(NetworkCredential credential);

		IAdmUserInfo ResolveUsername(
			IAdmLogonSession admLogonSession);

		void VerifyCredentials(VerificationCredentialParameters parameters);

		ISamlAuthenticationProvider GetLegacySamlAuthenticationProvider();
	}
}
