using System;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Common.Resources;


namespace Daldalio.Adaxes.Web.Common.Http
{
    /// <summary>
    /// Global exception filter that handles <see cref="ServiceUnavailableException"/>
    /// caused by expired session tokens.
    /// </summary>
    /// <remarks>
    /// In such case, the instance of the exception is replaced with <see cref="ItemNotFoundException"/>.
    /// </remarks>
    public sealed class SessionServiceUnavailableExceptionFilterAttribute
        : ExceptionFilterAttribute
    {
        /// <summary>
        /// Key stored in Exception.Data to mark an exception this filter must leave unchanged.
        /// </summary>
        private const string suppressHandlingKey = "SessionServiceUnavailableExceptionFilterAttribute.SuppressHandling";

        public override void OnException(ExceptionContext context)
        {
            ExceptionHelper.ThrowIfNull(context, nameof(context));

            var serviceUnavailableEx = context.Exception as ServiceUnavailableException;
            if (serviceUnavailableEx == null)
            {
                return;
            }

            // The flag is set only by SuppressHandlingFor, which always stores a boolean, so the
            // cast holds for exceptions marked here.
            if (serviceUnavailableEx.Data.Contains(suppressHandlingKey)
                && (bool)serviceUnavailableEx.Data[suppressHandlingKey])
            {
                return;
            }

            var serviceProvider = context.HttpContext.RequestServices.GetService<IAdaxesServiceProvider>();
            // The exception is replaced only while a service is still reachable, which suggests
            // the session expired rather than the service being down; otherwise the original error
            // stays.
            if (serviceProvider.HasAvailableService())
            {
                context.Exception = new ItemNotFoundException(Strings.SessionExpired, serviceUnavailableEx);
            }
        }

        /// <summary>
        /// Prevent the current attribute from handling the exception.
        /// </summary>
        /// <param name="exception">Exception instance.</param>
        public static void SuppressHandlingFor(ServiceUnavailableException exception)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }

            // Marks the exception itself, so the opt-out travels with it wherever it is rethrown.
            exception.Data[suppressHandlingKey] = true;
        }
    }
}
