/*
 * Answers two mediator requests about the Microsoft 365 cloud services container: whether any
 * tenants exist, and license information across it. Each handler fetches the same well-known
 * container through the injected object provider on every call and delegates to it. Neither
 * handler reads its request object or the cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Microsoft365.Dto;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Microsoft365.Api;

/// <summary>
/// Carries no parameters; its type alone routes the mediator to the licenses handler below.
/// </summary>
public class GetAllM365LicensesRequest : IRequest<M365LicensesInfoDto>
{
}

/// <summary>
/// The tenants query has no dedicated request class and is keyed by the shared generic empty
/// request with its result type.
/// </summary>
[ServiceRegistration(typeof(IRequestHandler<GetEmptyRequest<M365TenantsInfoDto>, M365TenantsInfoDto>))]
[ServiceRegistration(typeof(IRequestHandler<GetAllM365LicensesRequest, M365LicensesInfoDto>))]
public class M365RequestsHandler :
    IRequestHandler<GetEmptyRequest<M365TenantsInfoDto>, M365TenantsInfoDto>,
    IRequestHandler<GetAllM365LicensesRequest, M365LicensesInfoDto>
{
    private readonly IDirectoryObjectProvider objectProvider;

    public M365RequestsHandler(IDirectoryObjectProvider objectProvider)
    {
        this.objectProvider = objectProvider;
    }

    public async Task<M365TenantsInfoDto> Handle(GetEmptyRequest<M365TenantsInfoDto> request,
        CancellationToken cancellationToken)
    {
        var m365Container = await objectProvider.GetWellKnownObjectAsync<IM365Container>(
            Models.WellKnownDirectoryObject.CloudServicesM365
        );

        // Wraps the container's boolean answer in a DTO so the client receives an object rather
        // than a bare value.
        return new M365TenantsInfoDto { HasTenants = m365Container.HasTenants() };
    }

    public async Task<M365LicensesInfoDto> Handle(GetAllM365LicensesRequest request, CancellationToken cancellationToken)
    {
        // The container's license result is returned as is, without mapping.
        var allLicensesInfo = (await objectProvider.GetWellKnownObjectAsync<IM365Container>(
            Models.WellKnownDirectoryObject.CloudServicesM365))
            .GetAllLicensesInfo();

        return allLicensesInfo;
    }
}
