/*
 * Answers two MediatR queries about directory objects linked to approval requests: the initiators,
 * and the accounts that processed requests. Both handlers follow the same path. They reject a null
 * request, pass its Parameters to the injected approval request queries, and filter the result
 * through ReadableOnly of the host application settings. The two injected services are the only
 * state they share.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using MediatR;

using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests.Dto;
using Daldalio.Adaxes.Web.Core.ApprovalRequests.Dto;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.ApprovalRequests.Api
{
  /// <summary>
  /// One registration attribute per handled interface, so the same class is resolved for both
  /// request types.
  /// </summary>
  [ServiceRegistration(typeof(IRequestHandler<GetInitiatorsRequest, DirectoryObjectDto[]>))]
  [ServiceRegistration(typeof(IRequestHandler<GetProcessedByRequest, DirectoryObjectDto[]>))]
  public class ApprovalRequestQueryRequestHandler
    : IRequestHandler<GetInitiatorsRequest, DirectoryObjectDto[]>
    , IRequestHandler<GetProcessedByRequest, DirectoryObjectDto[]>
  {
    private readonly IApprovalRequestQueries queries;
    private readonly IHostAppOperationsSettings hostAppSettings;

    public ApprovalRequestQueryRequestHandler(
      IApprovalRequestQueries queries,
      IHostAppOperationsSettings hostAppSettings)
    {
      this.queries = queries;
      this.hostAppSettings = hostAppSettings;
    }

    public async Task<DirectoryObjectDto[]> Handle(
      GetInitiatorsRequest request,
      CancellationToken cancellationToken)
    {
      // Validation runs before any query, so a null request never reaches the queries service.
      ExceptionHelper.ThrowIfNull(request, nameof(request));

      var initiators = await this.queries.GetRequestorsAsync(request.Parameters);
      // The caller gets the filtered array, not the raw query result.
      return this.hostAppSettings.ReadableOnly(initiators);
    }

    public async Task<DirectoryObjectDto[]> Handle(
      GetProcessedByRequest request,
      CancellationToken cancellationToken)
    {
      ExceptionHelper.ThrowIfNull(request, nameof(request));

      var processedBy = await this.queries.GetProcessedByAsync(request.Parameters);
      return this.hostAppSettings.ReadableOnly(processedBy);
    }
  }
}
