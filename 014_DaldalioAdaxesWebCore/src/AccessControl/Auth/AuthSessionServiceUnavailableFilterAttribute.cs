/*
 * Exception filter that reacts only to ServiceUnavailableException: it resolves an optional
 * IAuthSessionServiceUnavailableExceptionHandler from the request's services and passes it the
 * exception and context. Other exceptions, or no registered handler, leave the context untouched.
 */
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi.Exceptions;

namespace Daldalio.Adaxes.Web.Core.AccessControl.Auth
{
    public sealed class AuthSessionServiceUnavailableFilterAttribute : ExceptionFilterAttribute
    {
        public override void OnException(ExceptionContext context)
        {
            ExceptionHelper.ThrowIfNull(context, nameof(context));

            if (context.Exception is not ServiceUnavailableException exception)
            {
                return;
            }

            var handler = context.HttpContext.RequestServices.GetService<IAuthSessionServiceUnavailableExceptionHandler>();
            handler?.Handle(exception, context);
        }
    }
}
