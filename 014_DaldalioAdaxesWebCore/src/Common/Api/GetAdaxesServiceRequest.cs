/*
 * Defines a MediatR query that carries a service GUID bound from the route, and the handler that
 * answers it. The handler looks the service up through the service provider and turns the result
 * into an AdaxesServiceDto with the DTO factory. The ServiceRegistration attribute registers the
 * handler for dependency injection.
 */
#region Using Directives

using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using MediatR;
using System;
using System.Threading.Tasks;
using System.Threading;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.Common.Api;

#endregion

public class GetAdaxesServiceRequest : IRequest<AdaxesServiceDto>
{
    /// <summary>
    /// Filled from the route segment, so a controller action that takes this request reads Id from
    /// the URL.
    /// </summary>
    [FromRoute]
    public Guid Id { get; set; }
}

[ServiceRegistration(typeof(IRequestHandler<GetAdaxesServiceRequest, AdaxesServiceDto>))]
public class GetAdaxesServiceRequestHandler : IRequestHandler<GetAdaxesServiceRequest, AdaxesServiceDto>
{
    private readonly IAdaxesServiceProviderBase adaxesServiceProvider;
    private readonly IAdaxesServiceDtoFactory adaxesServiceDtoFactory;

    public GetAdaxesServiceRequestHandler(IAdaxesServiceProviderBase adaxesServiceProvider, IAdaxesServiceDtoFactory adaxesServiceDtoFactory)
    {
        this.adaxesServiceProvider = adaxesServiceProvider;
        this.adaxesServiceDtoFactory = adaxesServiceDtoFactory;
    }

    public Task<AdaxesServiceDto> Handle(GetAdaxesServiceRequest request, CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull(request, nameof(request));

        var serviceObj = adaxesServiceProvider.GetService(request.Id);
        var dto = adaxesServiceDtoFactory.Create(serviceObj);
        // Both the lookup and the conversion are synchronous, so the finished DTO is wrapped with
        // Task.FromResult and nothing is awaited.
        return Task.FromResult(dto);
    }
}
