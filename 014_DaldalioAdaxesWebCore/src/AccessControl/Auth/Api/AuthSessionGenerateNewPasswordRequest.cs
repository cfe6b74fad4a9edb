/*
 * Requests a generated password for the routed session, answered as a string.
 */
namespace Daldalio.Adaxes.Web.Core.AccessControl.Auth.Api;

public class AuthSessionGenerateNewPasswordRequest : AuthSessionRequestBase<string>
{
}
