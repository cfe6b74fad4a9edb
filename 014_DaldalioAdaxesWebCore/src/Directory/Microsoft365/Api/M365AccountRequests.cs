/*
 * Answers Microsoft 365 questions about a directory object. One handler returns the tenant
 * associated with the object. The other returns license information for that tenant. Both load the
 * object either as an unbound child or through the normal lookup, and read its associated tenant
 * DN. License lookup asks the cloud services container first. It falls back to the tenant object
 * only when the container reports the feature unsupported, and answers with the empty licenses
 * value whenever there is no tenant.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Microsoft365.Api
{
    public class GetAssociatedM365TenantRequest : DirectoryObjectRequestBase, IRequest<GetAssociatedM365TenantResult>
    {
    }

    public class GetAssociatedM365TenantResult
    {
        /// <summary>
        /// Null when the object has no associated tenant.
        /// </summary>
        public DNDirectoryObjectKey TenantDN { get; set; }
    }

    public class GetM365LicensesInfoRequest : DirectoryObjectRequestBase, IRequest<M365LicensesInfoDto>
    {
    }

    [ServiceRegistration(typeof (IRequestHandler<GetAssociatedM365TenantRequest,GetAssociatedM365TenantResult>))]
    [ServiceRegistration(typeof (IRequestHandler<GetM365LicensesInfoRequest,M365LicensesInfoDto>))]
    public class M365AccountRequestsHandler : DirectoryObjectRequestHandlerBase, IRequestHandler<
        GetAssociatedM365TenantRequest, GetAssociatedM365TenantResult>, IRequestHandler<
        GetM365LicensesInfoRequest, M365LicensesInfoDto>
    {
        public M365AccountRequestsHandler(IDirectoryObjectRequestHandlerContext context) : base(context)
        {
        }

        public async Task<GetAssociatedM365TenantResult> Handle(GetAssociatedM365TenantRequest request,
            CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(request);
            // Unbound children are loaded through their own lookup; all other keys use the regular
            // directory object lookup.
            var obj = IsUnboundChild(request.DirectoryObject, out var child)
                ? await GetUnboundChildAsync(child)
                : await GetDirectoryObjectAsync(request.DirectoryObject);
            // The associated tenant is stored as a DN in this property.
            var tenantDN = obj.GetPropertyValue<DNDirectoryObjectKey>("adm-AssociatedO365Tenant");
            return new GetAssociatedM365TenantResult
            {
                TenantDN = tenantDN
            };
        }


        public async Task<M365LicensesInfoDto> Handle(GetM365LicensesInfoRequest request,
            CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(request);
            var obj = IsUnboundChild(request.DirectoryObject, out var child)
                ? await GetUnboundChildAsync(child)
                : await GetDirectoryObjectAsync(request.DirectoryObject);
            var tenantId = obj.GetPropertyValue<DNDirectoryObjectKey>("adm-AssociatedO365Tenant");
            // No associated tenant: the empty value is returned before the container is queried.
            if (tenantId == null)
                return M365LicensesInfoDto.Empty;
            var m365Container =
                await Context.DirectoryObjectProvider.GetWellKnownObjectAsync<AdaxesConfiguration.Microsoft365.IM365Container>(
                    WellKnownDirectoryObject.CloudServicesM365);
            try
            {
                // The container is asked first; if it reports ServiceNotSupportFeatureException,
                // execution falls through to the per-tenant lookup below.
                return m365Container.GetTenantLicensesInfo(tenantId);
            }
            catch (ServiceNotSupportFeatureException)
            {
            }

            AdaxesConfiguration.Microsoft365.IM365Tenant tenant;
            try
            {
                // Loads the tenant backend object directly from its DN.
                tenant = Context.DirectoryObjectProvider.GetBackendObject<AdaxesConfiguration.Microsoft365.IM365Tenant>(tenantId);
            }
            catch (DirectoryObjectNotFoundException)
            {
                // A tenant DN that points to no existing object yields empty license info rather
                // than an error.
                return M365LicensesInfoDto.Empty;
            }
            return tenant.GetAllLicensesInfo();
        }
    }
}
