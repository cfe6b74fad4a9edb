/*
 * Resolves the IAuthenticationUtils for an HTTP request by asking that request's own dependency
 * scope for the service, so the instance returned is whatever that scope provides; a null request
 * throws ArgumentNullException.
 */
using System;
using System.Net.Http;

// XML documentation is inherited from the base method.

namespace Daldalio.Adaxes.Web.Core.AccessControl
{
    public class AuthenticationUtilsProvider : IAuthenticationUtilsProvider
    {
        public IAuthenticationUtils GetAuthenticationUtils(HttpRequestMessage request)
        {
            if (request == null)
                throw new ArgumentNullException("request");

            return (IAuthenticationUtils)request.GetDependencyScope().GetService(typeof(IAuthenticationUtils));
        }
    }
}
