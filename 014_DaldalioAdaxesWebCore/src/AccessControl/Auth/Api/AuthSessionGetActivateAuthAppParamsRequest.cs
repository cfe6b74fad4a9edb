/*
 * Requests auth-app activation parameters for the session identified in the route.
 */
using Daldalio.Adaxes.Web.Core.Directory.AuthApps.Dto;
namespace Daldalio.Adaxes.Web.Core.AccessControl.Auth.Api;

public class AuthSessionGetActivateAuthAppParamsRequest : AuthSessionRequestBase<AuthAppActivationParamsDto>
{
}
