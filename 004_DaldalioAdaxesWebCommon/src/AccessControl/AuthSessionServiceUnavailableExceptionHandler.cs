/*
 * When an auth session call fails because a service is unavailable, but the provider still has an
 * available service, this handler swaps the exception on the MVC context for a not-found error
 * with the session-expired message. When no service is available, the context is left as it is and
 * the original exception stands.
 */
using Microsoft.AspNetCore.Mvc.Filters;

using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Web.Core.AccessControl.Auth;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Common.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;


namespace Daldalio.Adaxes.Web.Common.AccessControl
{
    [ServiceRegistration(typeof(IAuthSessionServiceUnavailableExceptionHandler))]
    public class AuthSessionServiceUnavailableExceptionHandler : IAuthSessionServiceUnavailableExceptionHandler
    {
        private readonly IAdaxesServiceProvider serviceProvider;


        public AuthSessionServiceUnavailableExceptionHandler(IAdaxesServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }


        #region IAuthSessionServiceUnavailableExceptionHandler Members

        public void Handle(ServiceUnavailableException exception, ExceptionContext context)
        {
            if (serviceProvider.HasAvailableService())
            {
                // The ServiceUnavailableException is kept as the inner exception of the
                // replacement.
                context.Exception = new ItemNotFoundException(Strings.SessionExpired, exception);
            }
            // Otherwise user will see unavailable service error.
        }

        #endregion
    }
}
