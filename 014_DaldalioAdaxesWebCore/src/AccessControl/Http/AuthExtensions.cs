/*
 * Registers AdmAuthenticationHandler under the AdmAuth scheme name with no display name or options
 * setup; this name matches the one the handler puts on its tickets.
 */
using Microsoft.AspNetCore.Authentication;

using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.AccessControl.Http
{
    public static class AuthExtensions
    {
        public static AuthenticationBuilder AddAdmAuth(this AuthenticationBuilder builder)
        {
            ExceptionHelper.ThrowIfNull(builder, nameof(builder));
            return builder.AddScheme<AuthenticationSchemeOptions, AdmAuthenticationHandler>("AdmAuth", null, null);
        }
    }
}
