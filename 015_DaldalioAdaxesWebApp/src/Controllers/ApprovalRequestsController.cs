/*
 * Exposes approval-request operations under api/approvalRequests as thin HTTP endpoints. Each
 * action checks its bound request for null where it takes one, then calls EnsureApprovalsEnabled
 * against the injected host settings. It then hands the request unchanged to the inherited
 * Mediator and returns the handler's task as the response. No approval logic runs here, so results
 * and failures come from the handlers. ApprovalRequestDto here means the ServiceConfiguration
 * model, fixed by the using alias.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.ServiceConfiguration.ApprovalRequests;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.ApprovalRequests.Api;
using Daldalio.Adaxes.Web.App.Configuration;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests.Dto;
using ApprovalRequestDto = Daldalio.Adaxes.Models.ServiceConfiguration.ApprovalRequests.ApprovalRequestDto;
using Daldalio.Adaxes.Web.Core.ApprovalRequests.Api;
using Daldalio.Adaxes.Web.Core.ApprovalRequests.Dto;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.App.Controllers
{
    /// <summary>
    /// ApiController makes the complex parameters of the POST and PATCH actions bind from the
    /// request body, while the GET actions bind theirs from the query string through FromQuery.
    /// </summary>
    [ApiController]
    [Route("api/approvalRequests")]
    public class ApprovalRequestsController : MediatorApiController
    {
        /// <summary>
        /// Holds the ApprovalsEnabled switch, which is read at the start of each action rather than
        /// copied once at construction.
        /// </summary>
        private readonly IHostAppOperationsSettings hostAppSettings;

        public ApprovalRequestsController(IHostAppOperationsSettings hostAppSettings)
        {
            // Rejects a missing settings dependency up front, so EnsureApprovalsEnabled never
            // dereferences null.
            ExceptionHelper.ThrowIfNull(hostAppSettings, nameof(hostAppSettings));
            this.hostAppSettings = hostAppSettings;
        }

        #region Requests

        /// <summary>
        /// Every action in the Requests, Properties and Queries regions carries these same two
        /// attributes: an authenticated caller is required, and the filter limits the action to the
        /// WebInterface configuration type.
        /// </summary>
        [HttpGet("my/count")]
        [Authorize]
        [ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.WebInterface)]
        public Task<ApprovalCountDto> GetMyRequestsCount()
        {
            EnsureApprovalsEnabled();

            // No input comes from the client here; a parameterless request typed only by
            // ApprovalCountDto is sent, so the count is worked out entirely by its handler.
            return Mediator.Send(new GetEmptyRequest<ApprovalCountDto>());
        }

        [HttpGet("my")]
        [Authorize]
        [ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.WebInterface)]
        public Task<IList<ApprovalRequestDto>> GetMyRequests([FromQuery] GetMyApprovalRequestsRequest request)
        {
            // The null check runs before the enabled check, so a missing request is reported as an
            // argument error even when approvals are switched off. Every action below that takes a
            // request keeps this order.
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            EnsureApprovalsEnabled();

            return Mediator.Send(request);
        }

        [HttpPost("approve")]
        [Authorize]
        [ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.WebInterface)]
        public Task Approve(ApproveApprovalRequestRequest request)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            EnsureApprovalsEnabled();

            return Mediator.Send(request);
        }

        [HttpPost("deny")]
        [Authorize]
        [ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.WebInterface)]
        public Task Deny(DenyApprovalRequestRequest request)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            EnsureApprovalsEnabled();

            return Mediator.Send(request);
        }

        [HttpPost("cancel")]
        [Authorize]
        [ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.WebInterface)]
        public Task Cancel(CancelApprovalRequestRequest request)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            EnsureApprovalsEnabled();

            return Mediator.Send(request);
        }

        /// <summary>
        /// Unlike approve, deny and cancel, this returns the handler's ApprovalRequestDto rather
        /// than a bare Task.
        /// </summary>
        [HttpPost("modifyAction")]
        [Authorize]
        [ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.WebInterface)]
        public Task<ApprovalRequestDto> ModifyAction(ModifyApprovalRequestActionRequest request)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            EnsureApprovalsEnabled();

            return Mediator.Send(request);
        }

        [HttpPost("canModifyAction")]
        [Authorize]
        [ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.WebInterface)]
        public Task<bool> CanModifyAction(CanModifyApprovalRequestActionRequest request)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            EnsureApprovalsEnabled();

            return Mediator.Send(request);
        }

        [HttpPost("resendNotification")]
        [Authorize]
        [ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.WebInterface)]
        public Task ResendNotification(ResendNotificationRequest request)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            EnsureApprovalsEnabled();

            return Mediator.Send(request);
        }

        #endregion

        #region Properties

        [HttpGet("approvers")]
        [Authorize]
        [ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.WebInterface)]
        public Task<ApprovalRequestApproversDto> GetApprovers([FromQuery] GetApproversRequest request)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            EnsureApprovalsEnabled();

            return Mediator.Send(request);
        }

        [HttpPatch("approvers")]
        [Authorize]
        [ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.WebInterface)]
        public Task<OperationResult> SetApprovers(SetApproversRequest request)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            EnsureApprovalsEnabled();

            return Mediator.Send(request);
        }

        #endregion

        #region Queries
        
        /// <summary>
        /// Although grouped as queries, these use POST, so their request objects bind from the body
        /// instead of the query string.
        /// </summary>
        [HttpPost("queries/getInitiators")]
        [Authorize]
        [ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.WebInterface)]
        public Task<DirectoryObjectDto[]> GetInitiators(GetInitiatorsRequest request)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            EnsureApprovalsEnabled();

            return Mediator.Send(request);
        }

        [HttpPost("queries/getProcessedBy")]
        [Authorize]
        [ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.WebInterface)]
        public Task<DirectoryObjectDto[]> GetProcessedBy(GetProcessedByRequest request)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            EnsureApprovalsEnabled();

            return Mediator.Send(request);
        }

        #endregion

        #region By token

        /// <summary>
        /// Unlike the actions above, the byToken actions carry no Authorize or configuration filter
        /// attribute, and the class declares none. Nothing in this controller therefore requires an
        /// authenticated caller or the WebInterface configuration for them, yet they still pass
        /// through EnsureApprovalsEnabled.
        /// </summary>
        [HttpGet("byToken/status")]
        public Task<ApprovalRequestProcessStatusDto> GetProcessStatusByToken([FromQuery] GetApprovalRequestProcessStatusRequest request)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            EnsureApprovalsEnabled();

            return Mediator.Send(request);
        }

        [HttpPost("byToken/approve")]
        public Task ApproveByToken(ApproveApprovalRequestByTokenRequest request)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            EnsureApprovalsEnabled();

            return Mediator.Send(request);
        }

        [HttpPost("byToken/deny")]
        public Task DenyByToken(DenyApprovalRequestByTokenRequest request)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            EnsureApprovalsEnabled();

            return Mediator.Send(request);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Shared gate called by every action before Mediator.Send: when approvals are disabled it
        /// throws ActionNotAllowedException with no message, so no request reaches the mediator.
        /// </summary>
        private void EnsureApprovalsEnabled()
        {
            if (!hostAppSettings.ApprovalsEnabled)
            {
                throw new ActionNotAllowedException();
            }
        }

        #endregion
    }
}
