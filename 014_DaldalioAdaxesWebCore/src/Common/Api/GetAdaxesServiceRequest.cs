#region Using Directives

using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Localization;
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
    [FromRoute]
    public Guid Id { get; set; }
}

[ServiceRegistration(typeof(IRequestHandler<GetAdaxesServiceRequest, AdaxesServiceDto>))]
public class GetAdaxesServiceRequestHandler : IRequestHandler<GetAdaxesServiceRequest, AdaxesServiceDto>
{
    private readonly IAdaxesServiceProviderBase adaxesServiceProvider;
    private readonly IResourceProvider resourceProvider;

    public GetAdaxesServiceRequestHandler(IAdaxesServiceProviderBase adaxesServiceProvider, IResourceProvider resourceProvider)
    {
        this.adaxesServiceProvider = adaxesServiceProvider;
        this.resourceProvider = resourceProvider;
    }

    /// <summary>
    /// Runs synchronously and wraps the result in a completed task; the cancellation token is not
    /// observed.
    /// </summary>
    public Task<AdaxesServiceDto> Handle(GetAdaxesServiceRequest request, CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull(request, nameof(request));

        // What happens for an unknown id is left to the service provider; no not-found mapping is
        // done here.
        var serviceObj = adaxesServiceProvider.GetService(request.Id);
        var dto = AdaxesServiceDto.Create(serviceObj, resourceProvider);
        return Task.FromResult(dto);
    }
}
