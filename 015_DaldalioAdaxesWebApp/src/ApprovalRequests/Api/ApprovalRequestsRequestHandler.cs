/*
 * Handles approval-request operations for the signed-in user, registered as MediatR request
 * handlers: counting and listing their requests, approving, denying or cancelling one, editing or
 * checking the action awaiting approval, re-sending notifications, and reading or changing
 * approvers. Reads run a directory search over the well-known approval-requests container and turn
 * each result into an ApprovalRequestDto through the injected DTO factory. Writes first load the
 * backend IApprovalRequest by GUID and then call its methods. The class keeps no mutable state of
 * its own; every handler works only through the injected services, so handlers can run in any
 * order.
 */
using MediatR;
using Microsoft.Extensions.Primitives;
using Daldalio.Adaxes;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.DisplayData;
using Daldalio.Adaxes.Models.OperationExecution;
using Daldalio.Adaxes.Models.ServiceConfiguration.ApprovalRequests;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.ApprovalRequests.Dto;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests.Dto;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;


namespace Daldalio.Adaxes.Web.App.ApprovalRequests.Api
{
    /// <summary>
    /// Each attribute names one of the ten handler interfaces the class implements, so the list has
    /// to change whenever a handler is added or removed.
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
        // A request SizeLimit of 0 falls back to defaultSizeLimit, and any other value is capped
        // by maxSizeLimit: 0 gives 100, 250 stays 250, and 5000 becomes 1000.
        private const int defaultSizeLimit = 100;
        private const int maxSizeLimit = 1000;


        private readonly IAuthenticatedUserInfoProvider authUserInfoProvider;
        private readonly IDirectoryObjectProvider objectProvider;
        private readonly CreateDirectoryObjectDtoParametersFactory createObjParamsFactory;
        private readonly IDirectoryObjectDtoFactory dtoFactory;
        private readonly IAdaxesService adaxesService;
        private readonly IHostAppOperationsSettings hostAppSettings;
        // The listing handler adds every DTO it returns to this cache, so the objects related to
        // each listed request are recorded there.
        private readonly IApprovalRequestRelatedObjectsCache approvalRelatedObjects;
        // Used only by the modify-action handler, which passes a non-null property modification
        // value through it before applying it.
        private readonly IDirectoryPropertyModificationPreparer modificationPreparer;


        public ApprovalRequestsRequestHandler(
            IAuthenticatedUserInfoProvider authUserInfoProvider,
            IDirectoryObjectProvider objectProvider,
            CreateDirectoryObjectDtoParametersFactory createObjParamsFactory,
            IDirectoryObjectDtoFactory dtoFactory,
            IAdaxesService adaxesService,
            IHostAppOperationsSettings hostAppSettings,
            IApprovalRequestRelatedObjectsCache approvalRelatedObjects,
            IDirectoryPropertyModificationPreparer modificationPreparer
        )
        {
            this.authUserInfoProvider = authUserInfoProvider;
            this.objectProvider = objectProvider;
            this.createObjParamsFactory = createObjParamsFactory;
            this.dtoFactory = dtoFactory;
            this.adaxesService = adaxesService;
            this.hostAppSettings = hostAppSettings;
            this.approvalRelatedObjects = approvalRelatedObjects;
            this.modificationPreparer = modificationPreparer;
        }


        // The count is built from a single search that fetches only the requestor GUID, because
        // that is all it needs to tell the user's own requests from the ones waiting on them.
        public Task<ApprovalCountDto> Handle(
            GetEmptyRequest<ApprovalCountDto> request, CancellationToken cancellationToken)
        {
            var userInfo = authUserInfoProvider.GetAuthUserInfo();

            // A user with no object GUID cannot match the approver or requestor criteria, so a
            // default ApprovalCountDto is returned without searching.
            if (!userInfo.ObjectGuid.HasValue)
            {
                return Task.FromResult(new ApprovalCountDto());
            }

            const string approvalRequestAttr = "adm-ApprovalRequest";
            const string approvalStateAttr = "adm-ApprovalState";
            const string approversGuidAttr = "adm-ApproversGuidStamped";
            const string requestorGuidAttr = "adm-ApprovalRequestorGuid";

            var searcher = GetApprovalRequestsSearcher();
            var criteria = new Criteria();
            criteria.AddType(approvalRequestAttr, new CompoundCriteriaItem
            {
                LogicalOperator = LogicalOperator.AND,
                Items =
                {
                    // We need only pending approval requests
                    SimpleCriteriaItem.CreateEqual(approvalStateAttr, (int)ApprovalRequestState.Pending),
                    // The current user is either an approver or a requestor of the action
                    new CompoundCriteriaItem
                    {
                        LogicalOperator = LogicalOperator.OR,
                        Items =
                        {
                            SimpleCriteriaItem.CreateEqual(approversGuidAttr, userInfo.ObjectGuid.Value),
                            SimpleCriteriaItem.CreateEqual(requestorGuidAttr, userInfo.ObjectGuid.Value)
                        }
                    }
                }
            });
            searcher.Criteria = criteria;

            // Only the requestor attribute is loaded, which keeps the search light, since the
            // state and approver filters were already applied by the criteria.
            var searchResults = searcher.ExecuteAsSearchResults(new[] { requestorGuidAttr });

            var result = new ApprovalCountDto();
            foreach (var sr in searchResults)
            {
                var requestorGuid = sr.GetGuidValue(requestorGuidAttr);

                // Just to be safe in the case that the action has been cancelled in the process
                if (!requestorGuid.HasValue)
                {
                    continue;
                }

                // A result counts as a request when the user is the requestor and as an approval
                // otherwise, so one where the user is both requestor and approver counts once, as
                // a request. Example: requestor GUIDs of user, someone else and null give Requests
                // 1, Approvals 1.
                if (requestorGuid == userInfo.ObjectGuid)
                {
                    result.Requests++;
                }
                else
                {
                    result.Approvals++;
                }
            }

            return Task.FromResult(result);
        }

        // Lists approval requests matching the requested state and query type, turns each into a
        // DTO, caches its related objects and returns them newest first.
        public Task<IList<ApprovalRequestDto>> Handle(
            GetMyApprovalRequestsRequest request,
            CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            var userInfo = authUserInfoProvider.GetAuthUserInfo();

            if (!userInfo.ObjectGuid.HasValue)
            {
                return Task.FromResult<IList<ApprovalRequestDto>>(Array.Empty<ApprovalRequestDto>());
            }

            var searcher = GetApprovalRequestsSearcher();

            // The criteria combine the requested state with a role filter on the current user's
            // GUID.
            searcher.Criteria = CreateCriteriaForMyApprovalRequests(
                request, userInfo.ObjectGuid.Value);

            searcher.SizeLimit = defaultSizeLimit;
            if (request.SizeLimit != 0)
            {
                searcher.SizeLimit = Math.Min(request.SizeLimit, maxSizeLimit);
            }

            // The fetch list comes from the same factory arguments (null, false) that
            // CreateApprovalRequest uses, so each result holds the attributes the DTO factory
            // reads.
            var attributes = createObjParamsFactory(null, false).BuildAllPropertiesToFetch();
            var searchResults = searcher.ExecuteAsSearchResults(attributes);

            var result = new List<ApprovalRequestDto>(searchResults.Length);

            foreach (var searchResult in searchResults)
            {
                var approvalRequest = CreateApprovalRequest(searchResult);

                // A result that yields no DTO is left out of both the returned list and the
                // related-objects cache.
                if (approvalRequest != null)
                {
                    approvalRelatedObjects.AddRelatedObjects(approvalRequest);
                    result.Add(approvalRequest);
                }
            }

            // It sorts in reverse order, we use DateCreated descending
            result.Sort((x, y) => y.DateCreated.CompareTo(x.DateCreated));

            return Task.FromResult((IList<ApprovalRequestDto>)result);
        }


        // Approves the request with the given reason; a refusal from the backend surfaces as
        // InappropriateDirectoryObjectException.
        public async Task Handle(
            ApproveApprovalRequestRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            IApprovalRequest ar = await objectProvider
                .GetBackendObjectAsync<IApprovalRequest>(new GuidDirectoryObjectKey(request.Id));

            try
            {
                ar.Approve(request.Reason);
            }
            catch (UnwillingToPerformException ex)
            {
                // When the refusal happened because the request was already processed, the inner
                // exception carries who processed it, when and why; otherwise only the backend
                // message is passed on.
                var aex = await TryCreateAlreadyProcessedException(ex, ar);
                if (aex != null)
                {
                    throw new InappropriateDirectoryObjectException(ex.Message, aex);
                }

                throw new InappropriateDirectoryObjectException(ex.Message);
            }
        }

        // Mirrors the approve handler, calling Deny and turning a refusal into the same
        // exceptions.
        public async Task Handle(
            DenyApprovalRequestRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            IApprovalRequest ar = await objectProvider
                .GetBackendObjectAsync<IApprovalRequest>(new GuidDirectoryObjectKey(request.Id));

            try
            {
                ar.Deny(request.Reason);
            }
            catch (UnwillingToPerformException ex)
            {
                var aex = await TryCreateAlreadyProcessedException(ex, ar);
                if (aex != null)
                {
                    throw new InappropriateDirectoryObjectException(ex.Message, aex);
                }

                throw new InappropriateDirectoryObjectException(ex.Message);
            }
        }

        // Unlike approve and deny, a refused cancel does not look up the processing status, so the
        // exception carries only the backend message.
        public async Task Handle(
            CancelApprovalRequestRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            IApprovalRequest ar = await objectProvider
                .GetBackendObjectAsync<IApprovalRequest>(new GuidDirectoryObjectKey(request.Id));

            try
            {
                ar.Cancel(request.Reason);
            }
            catch (UnwillingToPerformException ex)
            {
                throw new InappropriateDirectoryObjectException(ex.Message);
            }
        }


        // Applies a change to the action that awaits approval and then reads the request back
        // through a fresh search, so the returned DTO shows the stored result; it is null if that
        // search finds nothing.
        public async Task<ApprovalRequestDto> Handle(
            ModifyApprovalRequestActionRequest request,
            CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            IApprovalRequest approvalRequest = await objectProvider.GetBackendObjectAsync<IApprovalRequest>(new GuidDirectoryObjectKey(request.Id));

            // When the modification value is null it is passed on unprepared, and the preparer is
            // not called.
            if (request.PropertyModification.Value != null)
            {
                request.PropertyModification.Value =
                    await modificationPreparer.PrepareAsync(request.PropertyModification.Value);
            }

            approvalRequest.ModifyActionToApprove(request.PropertyModification);

            return GetApprovalRequestDto(request.Id);
        }

        // Loads the request and returns whether the backend allows the given property to be
        // changed with the given mask.
        public async Task<bool> Handle(
            CanModifyApprovalRequestActionRequest request,
            CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            IApprovalRequest approvalRequest = await objectProvider.GetBackendObjectAsync<IApprovalRequest>(new GuidDirectoryObjectKey(request.Id));

            return approvalRequest.CanModifyActionToApprove(request.Property, request.Mask);
        }

        // Asks the backend to notify the approvers again, but only after checking that mail
        // settings are configured.
        public async Task Handle(
            ResendNotificationRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            // The check runs before the request is loaded, so missing mail settings fail fast with
            // an error naming the service host. Because IsSmtpServerSpecified returns true when it
            // cannot read the settings, only settings that are readable and unconfigured block the
            // call.
            var smtpServerIsSpecified = await IsSmtpServerSpecified();

            if (!smtpServerIsSpecified)
            {
                var message = string.Format(
                    CultureInfo.CurrentCulture,
                    Resources.Strings.ErrorEmailSettingsNotConfiguredTemplate_srv,
                    adaxesService.DnsHostName);

                throw new GenericException(message);
            }

            var approvalRequest = await objectProvider
                .GetBackendObjectAsync<IApprovalRequest>(new GuidDirectoryObjectKey(request.Id));

            approvalRequest.NotifyApprovers();
        }


        // Returns the explicit approvers shaped by the requested properties and thumbnail flag,
        // together with the four flags for the role-based approver groups, copied as they stand.
        public async Task<ApprovalRequestApproversDto> Handle(
            GetApproversRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            var approvalRequest = await objectProvider.GetBackendObjectAsync<IApprovalRequest>(
                new GuidDirectoryObjectKey(request.Id));

            var objectParams = createObjParamsFactory(
                request.Properties?.ToArray(), request.ThumbnailPhoto);

            var approvers = approvalRequest.GetApprovers();

            var explicitApprovers = approvers.GetExplicitApprovers(objectParams);

            return new ApprovalRequestApproversDto()
            {
                Approvers = hostAppSettings.ReadableOnly(explicitApprovers),
                ManagerOfInitiator = approvers.ManagerOfInitiator,
                OwnersOfInitiatorOU = approvers.OwnersOfInitiatorOU,
                OwnersOrManagerOfObject = approvers.OwnersOrManagerOfObject,
                OwnersOfObjectOU = approvers.OwnersOfObjectOU,
            };
        }

        // Applies only the approver settings that differ from the current ones, saves them, and on
        // success returns what is needed to undo the change.
        public async Task<OperationResult> Handle(
            SetApproversRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            var approvalRequest = await objectProvider.GetBackendObjectAsync<IApprovalRequest>(
                new GuidDirectoryObjectKey(request.Id));

            var approvers = approvalRequest.GetApprovers();

            // When nothing differs, nothing is written and a Completed result marked NoChanges is
            // returned with the request's DN.
            if (!ApplyApproversModifications(approvers, request.Parameters, out var undoParams))
            {
                return new OperationResult(OperationResultType.Completed, null, null, approvalRequest.GetObjectDN())
                {
                    NoChanges = true,
                };
            }

            // Failures while loading the request or computing changes happen before this try and
            // propagate, while failures while saving are returned as an OperationResult.
            try
            {
                approvalRequest.SetApprovers(approvers);
                var result = await approvalRequest.SetInfoAsync();

                // Undo parameters are attached only to a Completed result, so a partial or failed
                // save returns no undo data.
                if (result.ResultType == OperationResultType.Completed)
                {
                    result.ExtraData = undoParams;
                }

                return result;
            }
            catch (Exception ex)
            {
                return new OperationResult(ex);
            }
        }


        // Finds a single approval request by GUID in the approval-requests container and returns
        // its DTO, or null when no result matches.
        private ApprovalRequestDto GetApprovalRequestDto(Guid id)
        {
            var searcher = GetApprovalRequestsSearcher();

            searcher.Criteria = Criteria.Create(id);

            var attributes = createObjParamsFactory(null, false).BuildAllPropertiesToFetch();
            var searchResults = searcher.ExecuteAsSearchResults(attributes);

            if (searchResults.Length == 0)
            {
                return null;
            }

            return CreateApprovalRequest(searchResults[0]);
        }

        // Gets the approval-requests container through the fast well-known-object lookup and
        // returns a searcher over its children; callers set Criteria and SizeLimit on it
        // themselves.
        private IDirectorySearcher GetApprovalRequestsSearcher()
        {
            var container = objectProvider.GetWellKnownObjectFast(WellKnownDirectoryObject.ApprovalRequests);

            var searcher = container.FindChildObject(false);

            return searcher;
        }

        // The state filter is always applied. Requested adds a requestor match, Approval adds an
        // approver match for pending requests or a processed-by match for other states, and any
        // other query type leaves only the state filter. Example: Approval with Approved state
        // matches requests this user approved.
        private static Criteria CreateCriteriaForMyApprovalRequests(
            GetMyApprovalRequestsRequest request, Guid authUserId)
        {
            var criteriaItem = new CompoundCriteriaItem
            {
                LogicalOperator = LogicalOperator.AND,
                Items =
                {
                    SimpleCriteriaItem.CreateEqual("adm-ApprovalState", (int)request.State)
                }
            };

            if (request.RequestType == ApprovalRequestQueryType.Requested)
            {
                criteriaItem.Items.Add(
                    SimpleCriteriaItem.CreateEqual("adm-ApprovalRequestorGuid", authUserId));
            }
            else if (request.RequestType == ApprovalRequestQueryType.Approval)
            {
                // Pending requests are matched through the stamped approvers, because no one has
                // processed them yet; once processed, the processed-by GUID identifies the user
                // who acted.
                if (request.State == ApprovalRequestState.Pending)
                {
                    criteriaItem.Items.Add(
                        SimpleCriteriaItem.CreateEqual("adm-ApproversGuidStamped", authUserId));
                }
                else
                {
                    criteriaItem.Items.Add(
                        SimpleCriteriaItem.CreateEqual("adm-ProcessedByGuid", authUserId));
                }
            }

            // The criteria are limited to objects of the approval-request type.
            return new Criteria(criteriaItem, "adm-ApprovalRequest");
        }

        // The explicit cast throws InvalidCastException if the factory returns an object that is
        // not an ApprovalRequestDto.
        private ApprovalRequestDto CreateApprovalRequest(AdmSearchResult searchResult)
        {
            var createObjParams = createObjParamsFactory(null, false);
            return (ApprovalRequestDto)dtoFactory.CreateObject(
                searchResult, createObjParams);
        }

        // Re-reads the request's status after a refusal and builds an exception describing how it
        // was already processed. It returns null when the request is still pending, when the
        // processor or date is missing, or when anything fails, so the caller falls back to the
        // plain exception.
        private async Task<ApprovalRequestAlreadyProcessedException> TryCreateAlreadyProcessedException(
            UnwillingToPerformException original,
            IApprovalRequest approvalRequest)
        {
            try
            {
                var requestInfo = await approvalRequest.GetApprovalRequestInfoAsync();

                if (requestInfo.Status == ApprovalRequestState.Pending ||
                    requestInfo.ProcessedByGuid == null ||
                    requestInfo.ProcessedDate == null)
                {
                    return null;
                }

                // The processor is stored either as a directory object DTO or as the bare GUID,
                // depending on what GetProcessByValue can resolve.
                var processStatus = new ApprovalRequestProcessStatusDto()
                {
                    State = requestInfo.Status,
                    By = await GetProcessByValue(requestInfo.ProcessedByGuid.Value),
                    Date = requestInfo.ProcessedDate.Value,
                    Reason = requestInfo.ProcessingReason,
                };

                return new ApprovalRequestAlreadyProcessedException(original.Message, processStatus);
            }
            catch
            {
                return null;
            }
        }

        // Returns object because the result is either a DTO for the processing account or, when
        // that account cannot be loaded or converted, its GUID.
        private async Task<object> GetProcessByValue(Guid objectId)
        {
            try
            {
                var directoryObject = await objectProvider
                    .GetObjectAsync(new GuidDirectoryObjectKey(objectId));

                // Unlike the other factory calls here, true is passed as the second argument,
                // which is the argument the get-approvers handler fills from
                // request.ThumbnailPhoto.
                var createObjParams = createObjParamsFactory(null, true);

                return await directoryObject.ToDtoAsync(createObjParams);
            }
            catch (DirectoryObjectNotFoundException)
            {
                // A processor that has been deleted from the directory is still shown by its GUID.
                return objectId;
            }
            catch
            {
                return objectId;
            }
        }

        /// <summary>
        /// Checks if mail settings have been configured for the service
        /// </summary>
        private async Task<bool> IsSmtpServerSpecified()
        {
            try
            {
                var settings = await objectProvider.GetWellKnownObjectAsync<IAdaxesServiceSettings>(
                    WellKnownDirectoryObject.AdaxesService);

                // Any failure while loading the service settings is treated as configured, as the
                // catch below explains.
                return settings.AreMailSettingsConfigured;
            }
            catch
            {
                // Let's not block some actions if we cannot confirm that settings exist
                return true;
            }
        }

        // For each of the four nullable flags, a value that is given and differs from the current
        // one is applied, and its opposite, which is the old value, is recorded for undo. Example:
        // current ManagerOfInitiator false, requested true gives undo false and sets true. Null or
        // unchanged flags are left alone. Returns true only when some change was recorded;
        // parameters must not be null.
        private bool ApplyApproversModifications(
            IApprovalRequestApprovers approvers, SetApprovalsParametersDto parameters, out SetApprovalsParametersDto undoParams)
        {
            undoParams = null;

            if (parameters.ManagerOfInitiator.HasValue)
            {
                if (parameters.ManagerOfInitiator.Value != approvers.ManagerOfInitiator)
                {
                    // The undo object is created on the first actual change, so a null undoParams
                    // means nothing changed.
                    undoParams ??= new SetApprovalsParametersDto();
                    undoParams.ManagerOfInitiator = !parameters.ManagerOfInitiator.Value;
                    approvers.ManagerOfInitiator = parameters.ManagerOfInitiator.Value;
                }
            }

            if (parameters.OwnersOfInitiatorOU.HasValue)
            {
                if (parameters.OwnersOfInitiatorOU.Value != approvers.OwnersOfInitiatorOU)
                {
                    undoParams ??= new SetApprovalsParametersDto();
                    undoParams.OwnersOfInitiatorOU = !parameters.OwnersOfInitiatorOU.Value;
                    approvers.OwnersOfInitiatorOU = parameters.OwnersOfInitiatorOU.Value;
                }
            }

            if (parameters.OwnersOrManagerOfObject.HasValue)
            {
                if (parameters.OwnersOrManagerOfObject.Value != approvers.OwnersOrManagerOfObject)
                {
                    undoParams ??= new SetApprovalsParametersDto();
                    undoParams.OwnersOrManagerOfObject = !parameters.OwnersOrManagerOfObject.Value;
                    approvers.OwnersOrManagerOfObject = parameters.OwnersOrManagerOfObject.Value;
                }
            }

            if (parameters.OwnersOfObjectOU.HasValue)
            {
                if (parameters.OwnersOfObjectOU.Value != approvers.OwnersOfObjectOU)
                {
                    undoParams ??= new SetApprovalsParametersDto();
                    undoParams.OwnersOfObjectOU = !parameters.OwnersOfObjectOU.Value;
                    approvers.OwnersOfObjectOU = parameters.OwnersOfObjectOU.Value;
                }
            }

            // A non-null approvers list, even an empty one, is passed to SetExplicitApprovers. It
            // counts as a change only when that call reports undo modifications.
            if (parameters.Approvers != null)
            {
                approvers.SetExplicitApprovers(parameters.Approvers, out var undoModifications);

                if (undoModifications != null)
                {
                    undoParams ??= new SetApprovalsParametersDto();
                    undoParams.Approvers = undoModifications;
                }
            }

            // Whether any change happened decides whether the caller saves or returns a NoChanges
            // result.
            return undoParams != null;
        }
    }
}
