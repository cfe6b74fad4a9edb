/*
 * Handles a mediator request for one Adaxes service. The route supplies its GUID, the service
 * provider looks the service up, and the DTO factory turns it into the response. The work is
 * synchronous: the result is wrapped in a completed task, and the cancellation token is not used.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using MediatR;

using Microsoft.AspNetCore.Mvc;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;

namespace Daldalio.Adaxes.Web.Common.Directory.Api
{
    /// <summary>
    /// Contains parameters for the <see cref="GetAdaxesServiceRequestHandler"/>.
    /// </summary>
    public class GetAdaxesServiceRequest : IRequest<AdaxesServiceDto>
    {
        /// <summary>
        /// Id of required Adaxes Web Component.
        /// </summary>
        [FromRoute]
        public Guid Id { get; set; }
    }

    /// <summary>
    /// Provides access to information about an Adaxes Web Component.
    /// </summary>
    [ServiceRegistration(typeof(IRequestHandler<GetAdaxesServiceRequest, AdaxesServiceDto>))]
    public class GetAdaxesServiceRequestHandler : IRequestHandler<GetAdaxesServiceRequest, AdaxesServiceDto>
    {
        private readonly IAdaxesServiceProvider adaxesServiceProvider;
        private readonly IAdaxesServiceDtoFactory adaxesServiceDtoFactory;

        public GetAdaxesServiceRequestHandler(
            IAdaxesServiceProvider adaxesServiceProvider,
            IAdaxesServiceDtoFactory adaxesServiceDtoFactory
        )
        {
            this.adaxesServiceProvider = adaxesServiceProvider;
            this.adaxesServiceDtoFactory = adaxesServiceDtoFactory;
        }


        public Task<AdaxesServiceDto> Handle(GetAdaxesServiceRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            // Id is bound from the route segment, which the controller's route constrains to a
            // GUID.
            IAdaxesService service = adaxesServiceProvider.GetService(request.Id);
            // Task.FromResult returns a task that has already completed, so the handler never
            // yields.
            return Task.FromResult(adaxesServiceDtoFactory.Create(service));
        }
    }
}
