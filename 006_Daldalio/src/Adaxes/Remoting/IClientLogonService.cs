/*
 * Creates client logon sessions from a username and password, an auth token, a resolved name, an
 * ADSI user, the current user, or anonymously. Every overload except the token one takes optional
 * ADSI authentication options defaulting to 0.
 */
using Daldalio.Adaxes.AccessControl.Auth;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Remoting;

internal interface IClientLogonService
{
	IClientLogonSession Logon(string username, string password, ADS_AUTHENTICATION_ENUM authOptions = 0);
	IClientLogonSession CreateFor(AuthenticationToken authToken);
	IClientLogonSession CreateFor(ResolvedUsername username, ADS_AUTHENTICATION_ENUM authOptions = 0);
	IClientLogonSession CreateFor(IADsUser user, ADS_AUTHENTICATION_ENUM authOptions = 0);
	IClientLogonSession CreateForUnmanagedDomainAccount(ResolvedUsername username, string password, ADS_AUTHENTICATION_ENUM authOptions = 0);
	IClientLogonSession CreateForCurrentUser(ADS_AUTHENTICATION_ENUM authOptions = 0);
	IClientLogonSession CreateForAnonymous(ADS_AUTHENTICATION_ENUM authOptions = 0);
}
