/*
 * Answers two MediatR queries about approval requests, one for initiators and one for who
 * processed them, from a single handler class registered under both request interfaces. Each
 * Handle rejects a null request, then awaits the matching IApprovalRequestQueries call with the
 * request's Parameters. It passes the resulting array through hostAppSettings.ReadableOnly before
 * returning it.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using MediatR;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.App.ApprovalRequests.Api
{
    /// <summary>
    /// Both registrations resolve to this same class, so one instance type serves either request
    /// kind.
    /// </summary>
    [ServiceRegistration(typeof(IRequestHandler<GetInitiatorsRequest, DirectoryObjectDto[]>))]
    [ServiceRegistration(typeof(IRequestHandler<GetProcessedByRequest, DirectoryObjectDto[]>))]
    public class ApprovalRequestQueryRequestHandler : IRequestHandler<GetInitiatorsRequest, DirectoryObjectDto[]>, IRequestHandler<GetProcessedByRequest, DirectoryObjectDto[]>
    {
        private readonly IApprovalRequestQueries queries;
        private readonly IHostAppOperationsSettings hostAppSettings;

        public ApprovalRequestQueryRequestHandler(IApprovalRequestQueries queries, IHostAppOperationsSettings hostAppSettings)
        {
            this.queries = queries;
            this.hostAppSettings = hostAppSettings;
        }

        public async Task<DirectoryObjectDto[]> Handle(GetInitiatorsRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            return hostAppSettings.ReadableOnly(await queries.GetRequestorsAsync(request.Parameters));
        }

        public async Task<DirectoryObjectDto[]> Handle(GetProcessedByRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            // Mirrors the initiators handler step for step; only the query method called differs.
            return hostAppSettings.ReadableOnly(await queries.GetProcessedByAsync(request.Parameters));
        }
    }

}
