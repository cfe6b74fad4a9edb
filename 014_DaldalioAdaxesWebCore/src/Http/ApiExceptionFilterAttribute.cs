/*
 * Turns an exception thrown by a controller action into an error response, but only for requests
 * that IsApiEndpoint reports as API endpoints. For other requests the context is left untouched,
 * so the exception stays unhandled.
 */
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.Logging;

namespace Daldalio.Adaxes.Web.Core.Http
{
	public sealed class ApiExceptionFilterAttribute : IExceptionFilter
	{
		public void OnException(ExceptionContext context)
		{
			ExceptionHelper.ThrowIfNull(context, "context");

			if (context.HttpContext.IsApiEndpoint())
			{
				// The logger is resolved per request, and the full exception text is built only
				// when trace logging is enabled.
				var logger = context.HttpContext.RequestServices.GetService<ILogger>();
				if (logger.IsTraceEnabled)
				{
					logger.Trace(LogStrings.ErrorInTemplate, context.ActionDescriptor.DisplayName,
						context.Exception.ToString());
				}
				context.Result = context.Exception.ToErrorResult().ToActionResult();
			}
		}
	}
}
