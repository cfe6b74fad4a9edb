namespace Daldalio.Adaxes.Web.Core.ApprovalRequests.Api;

using Autofac;
using MediatR;
using Daldalio.Adaxes;
using Daldalio.Adaxes.ApprovalRequests;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.ServiceConfiguration.ApprovalRequests;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests.Dto;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.ApprovalRequests.Dto;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using ApprovalRequestDto = Daldalio.Adaxes.Models.ServiceConfiguration.ApprovalRequests.ApprovalRequestDto;
using ApprovalRequestQueryType = Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests.ApprovalRequestQueryType;
using ApprovalRequestState = Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests.ApprovalRequestState;
using DirectoryObjectDto = Daldalio.Adaxes.Models.Directory.DirectoryObjectDto;

/// <summary>
/// Provides request handling for operations on approval requests.
/// </summary>
[ServiceRegistration(typeof(IRequestHandler<GetEmptyRequest<ApprovalCountDto>, ApprovalCountDto>))]
[ServiceRegistration(typeof(IRequestHandler<GetMyApprovalRequestsRequest, IList<ApprovalRequestDto>>))]
[ServiceRegistration(typeof(IRequestHandler<ApproveApprovalRequestRequest>))]
[ServiceRegistration(typeof(IRequestHandler<DenyApprovalRequestRequest>))]
[ServiceRegistration(typeof(IRequestHandler<CancelApprovalRequestRequest>))]
[ServiceRegistration(typeof(IRequestHandler<ModifyApprovalRequestActionRequest, ApprovalRequestDto>))]
[ServiceRegistration(typeof(IRequestHandler<CanModifyApprovalRequestActionRequest, bool>))]
[ServiceRegistration(typeof(IRequestHandler<ResendNotificationRequest>))]
[ServiceRegistration(typeof(IRequestHandler<GetApproversRequest, ApprovalRequestApproversDto>))]
[ServiceRegistration(typeof(IRequestHandler<SetApproversRequest, OperationResult>))]
public class ApprovalRequestsRequestHandler
    : IRequestHandler<GetEmptyRequest<ApprovalCountDto>, ApprovalCountDto>,
        IRequestHandler<GetMyApprovalRequestsRequest, IList<ApprovalRequestDto>>,
        IRequestHandler<ApproveApprovalRequestRequest>,
        IRequestHandler<DenyApprovalRequestRequest>,
        IRequestHandler<CancelApprovalRequestRequest>,
        IRequestHandler<ModifyApprovalRequestActionRequest, ApprovalRequestDto>,
        IRequestHandler<CanModifyApprovalRequestActionRequest, bool>,
        IRequestHandler<ResendNotificationRequest>,
        IRequestHandler<GetApproversRequest, ApprovalRequestApproversDto>,
        IRequestHandler<SetApproversRequest, OperationResult>
{
    /// <summary>
    /// The default maximum number of approval requests to retrieve.
    /// </summary>
    private const int defaultSizeLimit = 100;

    /// <summary>
    /// The maximum allowed value for the maximum number of approval requests to retrieve.
    /// </summary>
    private const int maxSizeLimit = 1000;

    /// <summary>
    /// The authenticated users information provider.
    /// </summary>
    private readonly IAuthenticatedUserInfoProvider authUserInfoProvider;

    /// <summary>
    /// The directory object provider.
    /// </summary>
    private readonly IDirectoryObjectProvider objectProvider;

    /// <summary>
    /// The create directory object DTO parameters factory.
    /// </summary>
    private readonly CreateDirectoryObjectDtoParametersFactory createObjParamsFactory;

    /// <summary>
    /// The Adaxes Service instance.
    /// </summary>
    private readonly IAdaxesService adaxesService;

    /// <summary>
    /// The settings for host applications.
    /// </summary>
    private readonly IHostAppOperationsSettings hostAppSettings;

    /// <summary>
    /// The directory property modification preparator.
    /// </summary>
    private readonly IDirectoryPropertyModificationPreparer modificationPreparer;

    /// <summary>
    /// Initializes a new instance of the <see cref="ApprovalRequestsRequestHandler" /> class.
    /// </summary>
    /// <param name="authUserInfoProvider">The authenticated users information provider.</param>
    /// <param name="objectProvider">The directory object provider.</param>
    /// <param name="createObjParamsFactory">The create directory object DTO parameters factory.</param>
    /// <param name="adaxesService">The Adaxes Service instance.</param>
    /// <param name="hostAppSettings">The settings for host applications.</param>
    /// <param name="modificationPreparer">The directory modifications preparator.</param>
    public ApprovalRequestsRequestHandler(
        IAuthenticatedUserInfoProvider authUserInfoProvider,
        IDirectoryObjectProvider objectProvider,
        CreateDirectoryObjectDtoParametersFactory createObjParamsFactory,
        IAdaxesService adaxesService,
        IHostAppOperationsSettings hostAppSettings,
        IDirectoryPropertyModificationPreparer modificationPreparer)
    {
        this.authUserInfoProvider = authUserInfoProvider;
        this.objectProvider = objectProvider;
        this.createObjParamsFactory = createObjParamsFactory;
        this.adaxesService = adaxesService;
        this.hostAppSettings = hostAppSettings;
        this.modificationPreparer = modificationPreparer;
    }

    /// <summary>
    /// Gets count of pending approval requests and requests that current user needs to approve.
    /// </summary>
    /// <param name="request">The request.</param>
    /// <param name="cancellationToken">The cancellation token (not used).</param>
    /// <returns>A task representing operation result.</returns>
    public Task<ApprovalCountDto> Handle(GetEmptyRequest<ApprovalCountDto> request, CancellationToken cancellationToken)
    {
        // A caller with no directory object GUID gets zero counts without any search being run.
        if (!this.authUserInfoProvider.GetAuthUserInfo().ObjectGuid.HasValue)
        {
            return Task.FromResult(new ApprovalCountDto());
        }

        var container = this.objectProvider.GetWellKnownObject<IApprovalRequestContainer>(WellKnownDirectoryObject.ApprovalRequests);
        var response = new ApprovalCountDto();

        var approveSearchArgs = new ApprovalRequestQueryParamsDto
        {
            Type = ApprovalRequestQueryType.MyApprovals,
            RequestState = ApprovalRequestState.Pending,
        };

        var approvalSearcher = container.FindApprovalRequests(approveSearchArgs);
        // The counts are the full lengths of the search results, and no size limit is set on these
        // searchers.
        response.Approvals = approvalSearcher.ExecuteAsSearchResults().Length;

        var searchArgs = new ApprovalRequestQueryParamsDto
        {
            Type = ApprovalRequestQueryType.MyRequests,
            RequestState = ApprovalRequestState.Pending,
        };

        approvalSearcher = container.FindApprovalRequests(searchArgs);
        response.Requests = approvalSearcher.ExecuteAsSearchResults().Length;

        return Task.FromResult(response);
    }

    /// <summary>
    /// Gets a list of requests that meet specified parameters.
    /// </summary>
    /// <param name="request">The search arguments.</param>
    /// <param name="cancellationToken">The cancellation token (not used).</param>
    /// <returns>A task representing operation result.</returns>
    public async Task<IList<ApprovalRequestDto>> Handle(GetMyApprovalRequestsRequest request, CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull(request, nameof(request));

        // A caller with no directory object GUID gets an empty list without any search being run.
        if (!this.authUserInfoProvider.GetAuthUserInfo().ObjectGuid.HasValue)
        {
            return Array.Empty<ApprovalRequestDto>();
        }

        var container = this.objectProvider.GetWellKnownObject<IApprovalRequestContainer>(WellKnownDirectoryObject.ApprovalRequests);

        var searchArgs = new ApprovalRequestQueryParamsDto
        {
            Type = (ApprovalRequestQueryType)request.RequestType,
            RequestState = (ApprovalRequestState)request.State,
        };

        var searcher = container.FindApprovalRequests(searchArgs);
        searcher.CreateObjectParameters = this.createObjParamsFactory(null, false);

        // A SizeLimit of 0 means the default of 100. Any other value is capped at 1000; for
        // example 5000 becomes 1000 and 50 stays 50.
        searcher.SizeLimit = defaultSizeLimit;
        if (request.SizeLimit != 0)
        {
            searcher.SizeLimit = Math.Min(request.SizeLimit, maxSizeLimit);
        }

        var result = new List<ApprovalRequestDto>();
        using (var iterator = searcher.Execute())
        {
            try
            {
                DirectoryObjectDto[] objects = await iterator.GetNextPageAsync();
                // GetNextPageAsync returns null when there are no more pages.
                while (objects != null)
                {
                    foreach (var obj in objects)
                    {
                        // Only results that are approval request DTOs are kept; any other object
                        // type is skipped.
                        if (obj is ApprovalRequestDto dto)
                        {
                            result.Add(dto);
                        }
                    }

                    objects = await iterator.GetNextPageAsync();
                }
            }
            catch (SizeLimitExceededException)
            {
                // no problem, we already have what we can
            }

            // Newest requests first: y is compared with x, so the sort is by descending creation
            // date.
            result.Sort((x, y) => y.DateCreated.CompareTo(x.DateCreated));

            return result;
        }
    }

    /// <summary>
    /// Approves an approval request.
    /// </summary>
    /// <param name="request">The search arguments.</param>
    /// <param name="cancellationToken">The cancellation token (not used).</param>
    /// <returns>A task representing operation result.</returns>
    public async Task Handle(ApproveApprovalRequestRequest request, CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull(request, nameof(request));

        var approvalRequest = await this.objectProvider.GetBackendObjectAsync<IApprovalRequest>(new GuidDirectoryObjectKey(request.Id));
        try
        {
            approvalRequest.Approve(request.Reason);
        }
        catch (UnwillingToPerformException ex)
        {
            // When the request was already approved or denied, its processing details are attached
            // as the inner exception. Otherwise only the message of the original refusal is kept.
            var alreadyProcessedEx = await this.TryCreateAlreadyProcessedException(ex, approvalRequest);
            if (alreadyProcessedEx != null)
            {
                throw new InappropriateDirectoryObjectException(ex.Message, alreadyProcessedEx);
            }

            throw new InappropriateDirectoryObjectException(ex.Message);
        }
    }

    /// <summary>
    /// Denies an approval request.
    /// </summary>
    /// <param name="request">The search arguments.</param>
    /// <param name="cancellationToken">The cancellation token (not used).</param>
    /// <returns>A task representing operation result.</returns>
    public async Task Handle(DenyApprovalRequestRequest request, CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull(request, nameof(request));

        var approvalRequest = await this.objectProvider.GetBackendObjectAsync<IApprovalRequest>(new GuidDirectoryObjectKey(request.Id));
        try
        {
            approvalRequest.Deny(request.Reason);
        }
        catch (UnwillingToPerformException ex)
        {
            // Same handling as approve. The processing details are attached only when the request
            // is shown to be already processed.
            var alreadyProcessedEx = await this.TryCreateAlreadyProcessedException(ex, approvalRequest);
            if (alreadyProcessedEx != null)
            {
                throw new InappropriateDirectoryObjectException(ex.Message, alreadyProcessedEx);
            }

            throw new InappropriateDirectoryObjectException(ex.Message);
        }
    }

    /// <summary>
    /// Cancels an approval request.
    /// </summary>
    /// <param name="request">The search arguments.</param>
    /// <param name="cancellationToken">The cancellation token (not used).</param>
    /// <returns>A task representing operation result.</returns>
    public async Task Handle(CancelApprovalRequestRequest request, CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull(request, nameof(request));

        var approvalRequest = await this.objectProvider.GetBackendObjectAsync<IApprovalRequest>(new GuidDirectoryObjectKey(request.Id));
        try
        {
            approvalRequest.Cancel(request.Reason);
        }
        catch (UnwillingToPerformException ex)
        {
            // Cancel does not look up the processing details; every refusal is reported with its
            // message only.
            throw new InappropriateDirectoryObjectException(ex.Message);
        }
    }

    /// <summary>
    /// Applies modification to property of the object to look at after approval.
    /// </summary>
    /// <param name="request">The search arguments.</param>
    /// <param name="cancellationToken">The cancellation token (not used).</param>
    /// <returns>A task representing operation result.</returns>
    public async Task<ApprovalRequestDto> Handle(ModifyApprovalRequestActionRequest request, CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull(request, nameof(request));

        var approvalRequest = await this.objectProvider.GetBackendObjectAsync<IApprovalRequest>(new GuidDirectoryObjectKey(request.Id));
        // Only a non-null value is prepared before the change is applied. A null value is passed
        // through as it is.
        if (request.PropertyModification.Value != null)
        {
            request.PropertyModification.Value =
                await this.modificationPreparer.PrepareAsync(request.PropertyModification.Value);
        }

        approvalRequest.ModifyActionToApprove(request.PropertyModification);
        // The request is read back through a search so that the returned DTO reflects the modified
        // action. The result is null when the search finds no approval request with this id.
        return this.GetApprovalRequestDto(request.Id);
    }

    /// <summary>
    /// Determines if a given operation modification is allowed.
    /// </summary>
    /// <param name="request">The search arguments.</param>
    /// <param name="cancellationToken">The cancellation token (not used).</param>
    /// <returns>A task representing operation result.</returns>
    public async Task<bool> Handle(CanModifyApprovalRequestActionRequest request, CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull(request, nameof(request));

        var approvalRequest = await this.objectProvider.GetBackendObjectAsync<IApprovalRequest>(new GuidDirectoryObjectKey(request.Id));
        return approvalRequest.CanModifyActionToApprove(request.Property, request.Mask);
    }

    /// <summary>
    /// Resends notifications about approval request to approvers.
    /// </summary>
    /// <param name="request">The search arguments.</param>
    /// <param name="cancellationToken">The cancellation token (not used).</param>
    /// <returns>A task representing operation result.</returns>
    public async Task Handle(ResendNotificationRequest request, CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull(request, nameof(request));

        // Resending is refused up front when mail settings are not configured. The error message
        // names the service host so that administrators know where to configure it.
        if (await this.IsSmtpServerSpecified() == false)
        {
            throw new GenericException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorEmailSettingsNotConfiguredTemplate_srv, this.adaxesService.DnsHostName));
        }

        var approvalRequest = await this.objectProvider.GetBackendObjectAsync<IApprovalRequest>(new GuidDirectoryObjectKey(request.Id));

        approvalRequest.NotifyApprovers();
    }

    /// <summary>
    /// Get approvers of the approval request.
    /// </summary>
    /// <param name="request">The search arguments.</param>
    /// <param name="cancellationToken">The cancellation token (not used).</param>
    /// <returns>A task representing operation result.</returns>
    public async Task<ApprovalRequestApproversDto> Handle(GetApproversRequest request, CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull(request, nameof(request));

        var approvalRequest = await this.objectProvider.GetBackendObjectAsync<IApprovalRequest>(new GuidDirectoryObjectKey(request.Id));
        // A null Properties value passes null to the factory. The effect of that is decided by the
        // factory, not here.
        var objParams = this.createObjParamsFactory(request.Properties?.ToArray(), request.ThumbnailPhoto);
        var approvers = approvalRequest.GetApprovers();

        var explicitApprovers = approvers.GetExplicitApprovers(objParams);
        var result = new ApprovalRequestApproversDto
        {
            Approvers = Daldalio.Adaxes.Web.Core.Common.Settings.HostAppSettingsExtensions.ReadableOnly(hostAppSettings, explicitApprovers),
            InitiatorManager = approvers.ManagerOfInitiator,
            InitiatorOuOwners = approvers.OwnersOfInitiatorOU,
            ObjectOwnersOrManager = approvers.OwnersOrManagerOfObject,
            ObjectOuOwners = approvers.OwnersOfObjectOU,
        };

        return result;
    }

    /// <summary>
    /// Modifies approvers of the approval request.
    /// </summary>
    /// <param name="request">The search arguments.</param>
    /// <param name="cancellationToken">The cancellation token (not used).</param>
    /// <returns>A task representing operation result.</returns>
    public async Task<OperationResult> Handle(SetApproversRequest request, CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull(request, nameof(request));

        var approvalRequest = await this.objectProvider.GetBackendObjectAsync<IApprovalRequest>(new GuidDirectoryObjectKey(request.Id));
        var approvers = approvalRequest.GetApprovers();

        // Undo parameters are produced only when at least one approver setting actually changes.
        // If nothing changed, the request is neither written nor saved, and a success result
        // flagged NoChanges is returned.
        if (!this.ApplyApproversModifications(approvers, request.Parameters, out var undoParams))
        {
            return new OperationResult(OperationResultType.Success, null, null, approvalRequest.GetObjectDN()) { NoChanges = true };
        }

        try
        {
            approvalRequest.SetApprovers(approvers);

            var saveResult = await approvalRequest.SetInfoAsync();

            if (saveResult.ResultType == OperationResultType.Success)
            {
                // The undo parameters are attached only to a successful save. They hold the
                // inverse of each applied change, so the caller can revert the approvers later by
                // sending them back as a new SetApproversRequest.
                saveResult.ExtraData = undoParams;
            }

            return saveResult;
        }
        catch (Exception ex)
        {
            return new OperationResult(ex);
        }
    }

    /// <summary>
    /// Gets a DTO with approval requests data by its id.
    /// </summary>
    /// <param name="id">The id of approval requests.</param>
    /// <returns>The DTO with approval requests data.</returns>
    private ApprovalRequestDto GetApprovalRequestDto(Guid id)
    {
        var searcher = this.GetApprovalRequestsSearcher();

        // The search is narrowed to the single object with this GUID, so at most the first result
        // is used.
        searcher.Criteria = Criteria.Create(id);
        using (var iterator = searcher.Execute())
        {
            var results = iterator.GetAll();

            // Null is returned both when nothing is found and when the found object is not an
            // approval request DTO.
            if (results.Length == 0)
            {
                return null;
            }

            var approvalRequest = results[0] as ApprovalRequestDto;
            if (approvalRequest == null)
            {
                return null;
            }

            return approvalRequest;
        }
    }

    /// <summary>
    /// Creates a directory objects searcher that searches the approval requests
    /// container.
    /// </summary>
    /// <returns>A directory searcher.</returns>
    private IDirectorySearcher GetApprovalRequestsSearcher()
    {
        var approvalRequestsContainer = this.objectProvider.GetWellKnownObjectFast(WellKnownDirectoryObject.ApprovalRequests);
        var result = approvalRequestsContainer.FindChildObject(false);
        result.CreateObjectParameters = this.createObjParamsFactory(null, false);

        return result;
    }

    /// <summary>
    /// Builds <see cref="ApprovalRequestAlreadyProcessedException"/> instance trying to retrieve information about
    /// request processing.
    /// </summary>
    /// <param name="original">Original exception that is wrapped if retrieving information of process is possible.</param>
    /// <param name="approvalRequest">The request the exception was thrown while processing.</param>
    /// <returns>If failed to retrieve approval request state info, returns <c>null</c>; exception otherwise.</returns>
    private async Task<ApprovalRequestAlreadyProcessedException> TryCreateAlreadyProcessedException(UnwillingToPerformException original, IApprovalRequest approvalRequest)
    {
        try
        {
            // Approve or deny was refused, so the request's current state is read. This lets the
            // error tell the caller who processed the request and when.
            var requestInfo = await approvalRequest.GetApprovalRequestInfoAsync();

            // A request that is still pending, or that lacks processor or date information, is not
            // treated as already processed. In that case the caller throws the plain exception
            // without extra details.
            if (requestInfo.Status == ApprovalRequestState.Pending
                || requestInfo.ProcessedByGuid.HasValue == false
                || requestInfo.ProcessedDate.HasValue == false)
            {
                return null;
            }

            var processStatus = new ApprovalRequestProcessStatusDto
            {
                State = requestInfo.Status,
                By = await this.GetProcessByValue(requestInfo.ProcessedByGuid.Value),
                Date = requestInfo.ProcessedDate.Value,
                Reason = requestInfo.ProcessingReason
            };

            return new ApprovalRequestAlreadyProcessedException(original.Message, processStatus);
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Retrieves user who processed request or object id if failed to retrieve user.
    /// </summary>
    /// <param name="objectId">User <see cref="Guid"/> id.</param>
    /// <returns>User DTO if successfully retrieved; object id otherwise.</returns>
    private async Task<object> GetProcessByValue(Guid objectId)
    {
        // If the processor can no longer be loaded, for example because the account was deleted,
        // the raw GUID is returned instead. This lets the error still name who processed the
        // request.
        try
        {
            var user = await this.objectProvider.GetObjectAsync(new GuidDirectoryObjectKey(objectId));
            var dtoParams = this.createObjParamsFactory(null, true);
            return await user.ToDtoAsync(dtoParams);
        }
        catch (DirectoryObjectNotFoundException)
        {
            return objectId;
        }
        catch (Exception)
        {
            return objectId;
        }
    }

    /// <summary>
    /// Determines whether at least one mail setting (from, to, smtp-server) is specified in Adaxes Service settings.
    /// </summary>
    /// <returns><c>true</c>, if at least one mail setting is specified; otherwise <c>false</c>.</returns>
    private async Task<bool> IsSmtpServerSpecified()
    {
        // If the service settings cannot be read, mail is assumed to be configured. The resend is
        // then attempted instead of being blocked by a settings lookup failure.
        try
        {
            var serviceSettings = await this.objectProvider.GetWellKnownObjectAsync<IAdaxesServiceSettings>(WellKnownDirectoryObject.ServiceSettings);
            return serviceSettings.AreMailSettingsConfigured;
        }
        catch (Exception)
        {
            return true;
        }
    }

    /// <summary>
    /// Applies parameters of approvers modification to request and returns parameters that should be appliced to undo done modifications after potential save failure.
    /// </summary>
    /// <param name="approvers">Approvers of request.</param>
    /// <param name="parameters">Parameters that specify what to change and how.</param>
    /// <param name="undoParams">Parameters that should be applied to undo done modifications after potential save failure.</param>
    /// <returns>Return <c>true</c> if some changes were done; <c>false</c> otherwise.</returns>
    private bool ApplyApproversModifications(IApprovalRequestApprovers approvers, SetApprovalsParametersDto parameters, out SetApprovalsParametersDto undoParams)
    {
        // Every flag is compared with the current value before it is applied. A flag already equal
        // to the current value leaves no undo entry, so repeating the same request reports no
        // changes.
        undoParams = null;

        if (parameters.InitiatorManager.HasValue)
        {
            if (parameters.InitiatorManager.Value != approvers.ManagerOfInitiator)
            {
                if (undoParams == null)
                {
                    undoParams = new SetApprovalsParametersDto();
                }

                // For a boolean flag the undo value is the negation of the new value. For example,
                // turning InitiatorManager on records false, which turns it off again.
                undoParams.InitiatorManager = !parameters.InitiatorManager.Value;
                approvers.ManagerOfInitiator = parameters.InitiatorManager.Value;
            }
        }

        if (parameters.InitiatorOuOwners.HasValue)
        {
            if (parameters.InitiatorOuOwners.Value != approvers.OwnersOfInitiatorOU)
            {
                if (undoParams == null)
                {
                    undoParams = new SetApprovalsParametersDto();
                }

                undoParams.InitiatorOuOwners = !parameters.InitiatorOuOwners.Value;
                approvers.OwnersOfInitiatorOU = parameters.InitiatorOuOwners.Value;
            }
        }

        if (parameters.ObjectOwnersOrManager.HasValue)
        {
            if (parameters.ObjectOwnersOrManager.Value != approvers.OwnersOrManagerOfObject)
            {
                if (undoParams == null)
                {
                    undoParams = new SetApprovalsParametersDto();
                }

                undoParams.ObjectOwnersOrManager = !parameters.ObjectOwnersOrManager.Value;
                approvers.OwnersOrManagerOfObject = parameters.ObjectOwnersOrManager.Value;
            }
        }

        if (parameters.ObjectOuOwners.HasValue)
        {
            if (parameters.ObjectOuOwners.Value != approvers.OwnersOfObjectOU)
            {
                if (undoParams == null)
                {
                    undoParams = new SetApprovalsParametersDto();
                }

                undoParams.ObjectOuOwners = !parameters.ObjectOuOwners.Value;
                approvers.OwnersOfObjectOU = parameters.ObjectOuOwners.Value;
            }
        }

        // A null Approvers list means the explicit approvers are left unchanged. A non-null list
        // is passed on, and an undo entry is recorded only when SetExplicitApprovers reports an
        // undo value.
        if (parameters.Approvers != null)
        {
            approvers.SetExplicitApprovers(parameters.Approvers, out var undoExplicitApprovers);
            if (undoExplicitApprovers != null)
            {
                if (undoParams == null)
                {
                    undoParams = new SetApprovalsParametersDto();
                }

                undoParams.Approvers = undoExplicitApprovers;
            }
        }

        // The result is true exactly when at least one branch above created undoParams.
        return undoParams != null;
    }
}
