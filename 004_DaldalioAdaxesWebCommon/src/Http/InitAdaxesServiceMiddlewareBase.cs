namespace Daldalio.Adaxes.Web.Common.Http
{
    using System;
    using System.Globalization;
    using System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Http;
    using Daldalio.Adaxes.Web.Core.Common;
    using Daldalio.Adaxes.Web.Core.Http;
    using Daldalio.Adaxes.Web.Core.Resources;
    using Daldalio.Adaxes.Web.Core.Utils;
    using Daldalio.Adaxes.Web.Core.Utils.Logging;
    using global::Microsoft.Extensions.Primitives;
    using Daldalio.Adaxes.Utils;
    using Task = System.Threading.Tasks.Task;
    using LogStrings = Daldalio.Adaxes.Web.Core.Utils.LogStrings;

    /// <summary>
    /// The middleware that defines whether the request passed to the Web Interface service and forwards it properly.
    /// </summary>
    public abstract class InitAdaxesServiceMiddlewareBase
    {
        private readonly RequestDelegate next;
        private readonly ILogger logger;
        private readonly IAdaxesServiceProvider adaxesServiceProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="InitAdaxesServiceMiddlewareBase"/> class.
        /// </summary>
        /// <param name="next">The next.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="adaxesServiceProvider">The adaxes service provider.</param>
        protected InitAdaxesServiceMiddlewareBase(RequestDelegate next, ILogger logger, IAdaxesServiceProvider adaxesServiceProvider)
        {
            this.next = next;
            this.logger = logger;
            this.adaxesServiceProvider = adaxesServiceProvider;
        }

        /// <summary>
        /// Invokes the logic of the middleware.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="requestState">State of the current HTTP request.</param>
        /// <returns>A <see cref="Task"/> that represents the completion of the middleware.</returns>
        public async Task InvokeAsync(HttpContext context, HttpRequestState requestState)
        {
            ExceptionHelper.ThrowIfNull(context, "context");
            ExceptionHelper.ThrowIfNull(requestState, "requestState");

            var endpoint = context.GetEndpoint();
            var skipInit = endpoint?.Metadata.GetMetadata<SkipInitAdaxesServiceAttribute>() != null;
            Guid? serviceId = null;

            if (!skipInit)
            {
                serviceId = this.GetServiceId(context.Request);
                if (serviceId != null)
                {
                    // An unknown id can leave the service unset, which falls through to automatic
                    // selection below.
                    requestState.AdaxesService = this.adaxesServiceProvider.GetService(serviceId.Value);
                }

                if (requestState.AdaxesService == null)
                {
                    try
                    {
                        requestState.AdaxesService = this.GetNextAvailableService(false);
                    }
                    catch (Exception e)
                    {
                        // A matched endpoint gets an error response. With no endpoint the pipeline
                        // continues without a service, since later middleware may still handle the
                        // request.
                        if (endpoint?.RequestDelegate != null)
                        {
                            await e.ToErrorResult().WriteToAsync(context.Response);
                            return;
                        }
                        
                        await this.next(context);
                        return;
                    }
                }

                this.logger.Trace(LogStrings.ServiceSelectedTemplate, requestState.AdaxesService.DnsHostName);
            }

            // Runs just before headers are sent, the last point at which the service header can
            // still be set.
            context.Response.OnStarting(() =>
            {
                var response = context.Response;

                if (!skipInit && response.StatusCode == 503)
                {
                    // On a 503, the service is probed and replaced if unavailable, so the header
                    // tells the client which server to retry against.
                    if (this.ShouldRetryRequestWhenServiceUnavailable(serviceId))
                    {
                        try
                        {
                            requestState.AdaxesService.EnsureAvailable();
                        }
                        catch (Exception)
                        {
                            try
                            {
                                requestState.AdaxesService = this.GetNextAvailableService(true);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }

                if (requestState.AdaxesService != null)
                {
                    // An empty format string gives the default "D" GUID form, which GetServiceId
                    // parses back on the next request.
                    context.Response.Headers.Append("Adm-Service", requestState.AdaxesService.Id.ToString(string.Empty, CultureInfo.InvariantCulture));
                }

                return Task.CompletedTask;
            });

            try
            {
                await this.next(context);
            }
            catch (System.Exception e)
            {
                // Once the response has started, no error body can be written, so the exception is
                // rethrown.
                if (context.IsApiEndpoint() && !context.Response.HasStarted)
                {
                    await e.ToErrorResult().WriteToAsync(context.Response);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Gets the adaxes service that should process the request in case if service id is not specified explicitly.
        /// Derived classes may implement any logic they want here.
        /// </summary>
        /// <param name="isForRetry">If set to <c>true</c> - service should be obtained for retry in case if service id is not specified explicitly.</param>
        /// <returns>
        /// The adaxes service.
        /// </returns>
        protected abstract IAdaxesService GetNextAvailableService(bool isForRetry);

        /// <summary>
        /// Determines whether request should be retried in case if service is unavailable because of the 503 response status code.
        /// </summary>
        /// <param name="explicitServiceId">The explicit service id.</param>
        /// <returns>
        /// <c>true</c> - request should be retried; otherwise <c>false</c>.
        /// </returns>
        protected abstract bool ShouldRetryRequestWhenServiceUnavailable(Guid? explicitServiceId);

        /// <summary>
        /// Gets the adaxes service provider.
        /// </summary>
        /// <value>The adaxes service provider.</value>
        protected IAdaxesServiceProvider AdaxesServiceProvider
        {
            get { return this.adaxesServiceProvider; }
        }

        private Guid? GetServiceId(HttpRequest request)
        {
            StringValues values;
            if (!request.Headers.TryGetValue("Adm-Service", out values))
            {
                return null;
            }

            // Only the first header value is used; a missing, empty or malformed value means no
            // explicit service.
            var id = values.FirstOrDefault();
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            try
            {
                return new Guid(id);
            }
            catch (Exception e)
            {
                this.logger.Trace(LogStrings.InvalidHttpHeaderSpecifiedTemplate, "Adm-Service", e.Message);
                return null;
            }
        }
    }
}
