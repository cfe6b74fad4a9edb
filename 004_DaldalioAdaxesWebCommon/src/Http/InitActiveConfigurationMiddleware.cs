namespace Daldalio.Adaxes.Web.Common.Http
{
    using System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Http;
    using Configuration;
    using Daldalio.Adaxes.Web.Core.Http;
    using Daldalio.Adaxes.Web.Core.Resources;
    using Daldalio.Adaxes.Web.Core.Utils;
    using Daldalio.Adaxes.Web.Core.Utils.Logging;
    using Daldalio.Adaxes.Utils;
    using Task = System.Threading.Tasks.Task;
    using LogStrings = Daldalio.Adaxes.Web.Core.Utils.LogStrings;

    /// <summary>
    /// The middleware that defines the part of the application that should process the request.
    /// </summary>
    public class InitActiveConfigurationMiddleware
    {
        private readonly RequestDelegate next;
        private readonly IActiveConfigurationProvider activeConfigurationProvider;
        private readonly ILogger logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="InitActiveConfigurationMiddleware"/> class.
        /// </summary>
        /// <param name="next">The next.</param>
        /// <param name="activeConfigurationProvider">The active configuration provider.</param>
        /// <param name="logger">The logger.</param>
        public InitActiveConfigurationMiddleware(
            RequestDelegate next,
            IActiveConfigurationProvider activeConfigurationProvider,
            ILogger logger)
        {
            this.next = next;
            this.activeConfigurationProvider = activeConfigurationProvider;
            this.logger = logger;
        }

        /// <summary>
        /// Invokes the logic of the middleware.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="requestState">State of the current HTTP request.</param>
        /// <returns>A <see cref="Task"/> that represents the completion of the middleware.</returns>
        public async Task InvokeAsync(HttpContext context, AppHttpRequestState requestState)
        {
            ExceptionHelper.ThrowIfNull(context, "context");

            // Endpoints marked with the skip attribute run with no active configuration set.
            var skipInitConfiguration = context.GetEndpoint()?.Metadata.GetMetadata<SkipInitActiveConfigurationAttribute>() != null;

            try
            {
                if (!skipInitConfiguration)
                {
                    this.InitActiveConfiguration(context, requestState);
                }

                await this.next(context);
            }
            catch (System.Exception e)
            {
                // API endpoints get a serialized error response; for other endpoints the exception
                // is rethrown for outer handlers.
                if (context.IsApiEndpoint())
                {
                    await e.ToErrorResult().WriteToAsync(context.Response);
                }
                else
                {
                    throw;
                }
            }
        }

        private void InitActiveConfiguration(HttpContext context, AppHttpRequestState requestState)
        {
            requestState.ActiveConfiguration = this.activeConfigurationProvider.GetActiveConfiguration(context.Request);
            // Logs a placeholder when no configuration matched the request.
            this.logger.Trace(LogStrings.ConfigurationTemplate, requestState.ActiveConfiguration?.Name ?? LogStrings.Null);

            if (requestState.ActiveConfiguration != null)
            {
                requestState.SigningVerificationEnabled = requestState.ActiveConfiguration.AdvancedParameters.RequestSigningEnabled;
                if (requestState.SigningVerificationEnabled)
                {
                    // Buffering lets signing verification read the request body and still leave it
                    // readable for the endpoint.
                    context.Request.EnableBuffering();
                }
            }
        }
    }
}
