namespace Daldalio.Adaxes.Web.Common.Utils.HealthCheck.Api
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using global::MediatR;
    using Daldalio.Adaxes.Web.Core.Utils.DI;
    using Daldalio.Adaxes.Web.Core.Utils.HealthCheck.Api;
    using Daldalio.Adaxes.Web.Core.Utils.HealthCheck.Dto;
    using Models;

    /// <summary>
    /// Represents a handler that gets information about the availability of the Web Interface service.
    /// </summary>
    [ServiceRegistration(typeof(IRequestHandler<GetAdaxesServiceHealthInfoRequest, AdaxesServiceHealthInfoDto>))]
    public class GetAdaxesServiceHealthInfoRequestHandler :
        IRequestHandler<GetAdaxesServiceHealthInfoRequest, AdaxesServiceHealthInfoDto>
    {
        private readonly IAdaxesServiceProvider serviceProvider;
        private readonly AppHttpRequestState requestState;

        /// <summary>
        /// Initializes a new instance of the <see cref="GetAdaxesServiceHealthInfoRequestHandler"/> class.
        /// </summary>
        /// <param name="serviceProvider">The service provider.</param>
        /// <param name="requestState">The request state.</param>
        public GetAdaxesServiceHealthInfoRequestHandler(IAdaxesServiceProvider serviceProvider, AppHttpRequestState requestState)
        {
            this.serviceProvider = serviceProvider;
            this.requestState = requestState;
        }

        /// <summary>
        /// Handles a request.
        /// </summary>
        /// <param name="request">The request to handle.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        /// Response from the request.
        /// </returns>
        public Task<AdaxesServiceHealthInfoDto> Handle(GetAdaxesServiceHealthInfoRequest request, CancellationToken cancellationToken)
        {
            try
            {
                var adaxesService = this.serviceProvider.GetNextAvailableService();
                this.requestState.AdaxesService = adaxesService;

                var healthInfoDto = new AdaxesServiceHealthInfoDto { Status = AdaxesServiceHealthHealthStatus.Available };
                return Task.FromResult(healthInfoDto);
            }
            catch (Exception)
            {
                // With no reachable service, a detailed status is reported only when exactly one
                // service is configured. With none or several, the result stays NotConfigured.
                var allServices = this.serviceProvider.GetAllServices();
                var status = AdaxesServiceHealthHealthStatus.NotConfigured;
                if (allServices.Count == 1)
                {
                    switch (allServices[0].GetStatus())
                    {
                        case AdaxesServiceStatus.Unavailable:
                            status = AdaxesServiceHealthHealthStatus.Unavailable;
                            break;

                        // The single service may still report Available even though selection
                        // failed; it is then treated as available and pinned for the request.
                        case AdaxesServiceStatus.Available:
                            status = AdaxesServiceHealthHealthStatus.Available;
                            this.requestState.AdaxesService = allServices[0];
                            break;

                        case AdaxesServiceStatus.Paused:
                            status = AdaxesServiceHealthHealthStatus.Paused;
                            break;

                        case AdaxesServiceStatus.Unknown:
                            status = AdaxesServiceHealthHealthStatus.Unknown;
                            break;
                    }
                }

                var healthInfoDto = new AdaxesServiceHealthInfoDto
                {
                    Status = status
                };

                return Task.FromResult(healthInfoDto);
            }
        }
    }
}
