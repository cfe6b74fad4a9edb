/*
 * Serves the Self-Service Portal's approval requests for the signed-in user: it counts pending
 * items, returns one request's details, and lets the user approve, deny, cancel or notify
 * approvers. Every action first checks that approvals are enabled in the app configuration, then
 * resolves directory objects through the object provider. The count from GetApprovalsAsync is
 * cached per user, keyed by the user's SID string, in the approval requests storage.
 * PendingCounters fills that entry on a miss, and a successful Approve or Deny removes it so the
 * next call recounts. Cancel and Notify leave the cached entry unchanged.
 */
using System;
using System.Globalization;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Web.App.Configuration.Restrictors;
using Daldalio.Adaxes.Web.App.Resources;
using Daldalio.Adaxes.Web.Common.AccessControl.Http;
using Daldalio.Adaxes.Web.Common.Configuration;
using Daldalio.Adaxes.Web.Common.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AccessControl.Http;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Configuration;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Schema;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Resources;
using Strings = Daldalio.Adaxes.Web.App.Resources.Strings;

namespace Daldalio.Adaxes.Web.App.ApprovalRequests.Controllers
{
	/// <summary>
	/// Controller for managing approval requests of current user for 'Approval Requests' dialog box.
	/// </summary>
	[AdmAuthorize]
	[ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.SelfServicePortal)]
	[RoutePrefix("api/my/approvalRequests")]
	public class MyApprovalRequestsController : ApiController
	{
		private readonly IDirectoryObjectProvider admObjectProvider;
		private readonly IAuthenticatedUserInfoProvider authUserInfoProvider;
		/// <summary>
		/// Per-user cache of one integer count keyed by SID string, shared across requests; only
		/// PendingCounters writes it and only Approve and Deny in this controller remove it.
		/// </summary>
		private readonly IApprovalRequestsStorage approvalRequestsStorage;
		private readonly IAppConfigurationRestrictor configurationRestrictor;
		private readonly IAdaxesService adaxesService;
		private readonly IDirectorySchemaOps schemaOps;

		/// <summary>
		/// Initializes a new instance of the <see cref="MyApprovalRequestsController"/> class.
		/// </summary>
		/// <param name="admObjectProvider">To get directory objects.</param>
		/// <param name="authUserInfoProvider">Class for obtaining information about authenticated user.</param>
		/// <param name="approvalRequestsStorage">Class used to store approval requests for user.</param>
		/// <param name="configurationRestrictor">Class responsible for restricting access to AppConfiguration.</param>
		/// <param name="schemaOps">The directory schema operations provider.</param>
		/// <param name="lorverioService">Instance of <see cref="ILorverioService"/>.</param>
		/// <exception cref="ArgumentNullException">The specified parameter is <see langword="null"/>.</exception>
		public MyApprovalRequestsController(IDirectoryObjectProvider admObjectProvider, IAuthenticatedUserInfoProvider authUserInfoProvider,
			IApprovalRequestsStorage approvalRequestsStorage, IAppConfigurationRestrictor configurationRestrictor, IAdaxesService adaxesService,
			IDirectorySchemaOps schemaOps)
		{
			// Every dependency is required, so a missing registration fails at construction
			// instead of on a later request.
			if (admObjectProvider == null)
				throw new ArgumentNullException(nameof(admObjectProvider));

			if (authUserInfoProvider == null)
				throw new ArgumentNullException(nameof(authUserInfoProvider));

			if (approvalRequestsStorage == null)
				throw new ArgumentNullException(nameof(approvalRequestsStorage));

			if (configurationRestrictor == null)
				throw new ArgumentNullException(nameof(configurationRestrictor));

			if (adaxesService == null)
				throw new ArgumentNullException(nameof(adaxesService));

			if (schemaOps == null)
				throw new ArgumentNullException(nameof(schemaOps));

			this.admObjectProvider = admObjectProvider;
			this.authUserInfoProvider = authUserInfoProvider;
			this.approvalRequestsStorage = approvalRequestsStorage;
			this.configurationRestrictor = configurationRestrictor;
			this.adaxesService = adaxesService;
			this.schemaOps = schemaOps;
		}

		/// <summary>
		/// Gets count of my requests (requests of the user of authenticated user) and approvals (requests to approve by the authenticated user).
		/// </summary>
		[HttpGet]
		[Route("pendingCounters")]
		public async Task<ApprovalRequestsCounterModel> PendingCounters()
		{
			// Runs before any directory access, so a disabled feature never reaches the backend.
			EnsureApprovalsEnabled();

			var currentUser = authUserInfoProvider.GetAuthUser().As<IDirectoryUser>();
			// This count is fetched from the directory on every call and is never cached.
			var requestsForApproval = await currentUser.GetRequestsForApprovalAsync();
			int requestCount = requestsForApproval.Length;

			string cacheKey = GetCurrentCacheKey();
			// On a cache hit the stored count is returned without querying the directory; on a
			// miss the count is fetched and stored, so the next call for the same SID reuses it.
			if (!approvalRequestsStorage.TryGetValue(cacheKey, out int approvalCount))
			{
				var approvalRequests = await currentUser.GetApprovalsAsync();
				approvalCount = approvalRequests.Length;
				approvalRequestsStorage.AddOrUpdate(cacheKey, approvalCount);
			}

			return new ApprovalRequestsCounterModel(requestCount, approvalCount);
		}

		/// <summary>
		/// Gets information about approval request for given guid.
		/// </summary>
		/// <param name="approval">Id of approval request.</param>
		[HttpGet]
		[Route("{approval:guid}")]
		public async Task<ApprovalRequestModel> GetApprovalRequest(Guid approval)
		{
			EnsureApprovalsEnabled();
			// The guid route constraint still accepts an all-zero GUID, which is rejected here as
			// not found.
			EnsureIdIsNotEmpty(approval);

			var approvalContainer = await admObjectProvider.GetWellKnownObjectAsync<IApprovalRequestContainer>(WellKnownDirectoryObject.ApprovalRequestContainer);
			IApprovalRequest approvalRequest = approvalContainer.GetApprovalRequest(approval);
			ApprovalRequestInfo approvalRequestInfo = await approvalRequest.GetApprovalRequestInfoAsync();
			// Starts as a GUID key and is replaced with a DN key only when the requester can be
			// resolved; a deleted requester keeps the GUID key.
			DirectoryObjectKey requesterDn = new GuidDirectoryObjectKey(approvalRequestInfo.RequestorGuid);
			AuthenticatedUserAccountInfo currentUserInfo = authUserInfoProvider.GetAuthUserInfo();
			string requesterDisplayName = null;
			bool isRequesterScheduledTask = false;
			// A user without an ObjectGuid is never treated as the requester.
			bool isCurrentUserRequester = currentUserInfo.ObjectGuid.HasValue && currentUserInfo.ObjectGuid.Value.Equals(approvalRequestInfo.RequestorGuid);
			bool isCurrentUserApprover = false;

			// For the user's own request the requester is not looked up, so the display name stays
			// null and both the scheduled-task and approver flags stay false.
			if (!isCurrentUserRequester)
			{
				try
				{
					IDirectoryObject requester = await admObjectProvider.GetObjectAsync(requesterDn);
					requesterDn = new DNDirectoryObjectKey(requester.GetObjectDN());
					requesterDisplayName = requester.BuildDisplayName();
					// A requester whose class matches this name, ignoring case, is flagged as a
					// scheduled task rather than a person.
					isRequesterScheduledTask = StringComparer.OrdinalIgnoreCase.Equals("adm-ScheduledTask", requester.Class);
				}
				catch (DirectoryObjectNotFoundException)
				{
					// show request even if requester deleted
				}

				// Users outside a managed domain are never reported as approvers; the approver
				// query runs only for managed-domain users.
				if (currentUserInfo.IsFromManagedDomain)
					isCurrentUserApprover = await IsCurrentUserApprover(approvalRequest);
			}

			DirectoryObjectKey processedByGuid = null;
			if (approvalRequestInfo.ProcessedByGuid.HasValue)
				processedByGuid = new GuidDirectoryObjectKey(approvalRequestInfo.ProcessedByGuid.Value);

			DirectoryObjectDto targetObjectDto = null;
			if (approvalRequestInfo.TargetObjectGuid.HasValue)
			{
				// A target GUID that is present but empty is treated the same as no target,
				// leaving the DTO null.
				if (approvalRequestInfo.TargetObjectGuid.Value != Guid.Empty)
					targetObjectDto = await GetDirectoryObjectDto(approvalRequestInfo.TargetObjectGuid.Value);
			}

			ApprovalRequestExtraDescription actionInfo = null;

			// Extra description is built only when there is additional data or at least one image
			// attachment; otherwise actionInfo stays null.
			if (!string.IsNullOrEmpty(approvalRequestInfo.Description.DescriptionXml.AdditionalData)
				|| approvalRequestInfo.Description.ImageAttachments.Count > 0)
			{
				var imageAttachments = new System.Collections.Generic.List<ActionImageProperty>(approvalRequestInfo.Description.ImageAttachments.Count);

				foreach (System.Collections.Generic.KeyValuePair<string, byte[][]> attachment in approvalRequestInfo.Description.ImageAttachments)
				{
					var attachmentInfo = new ActionImageProperty(
						schemaOps.GetAttributeDisplayName(attachment.Key, targetObjectDto?.ObjectType),
						attachment.Value);
					imageAttachments.Add(attachmentInfo);
				}
				actionInfo = new ApprovalRequestExtraDescription(approvalRequestInfo.Description.DescriptionXml.AdditionalData, imageAttachments.ToArray());
			}

			// The XML main description is preferred and the plain-text description is used when it
			// is null.
			var approvalRequestModel = new ApprovalRequestModel(
				approvalRequestInfo.Id,
				approvalRequestInfo.Description.DescriptionXml.Main ?? approvalRequestInfo.Description.DescriptionText,
				approvalRequestInfo.Status,
				approvalRequestInfo.RequestDate,
				requesterDn,
				requesterDisplayName,
				isRequesterScheduledTask,
				processedByGuid,
				approvalRequestInfo.ProcessingReason,
				isCurrentUserRequester,
				isCurrentUserApprover,
				targetObjectDto,
				approvalRequestInfo.OperationTypeNames,
				actionInfo,
				approvalRequestInfo.ProcessedDate
				);

			return approvalRequestModel;
		}

		/// <summary>
		/// Approves approval request.
		/// </summary>
		/// <param name="approval">Guid of the approval request object.</param>
		/// <param name="parameters">Optional. Parameters, containing reason.</param>
		[HttpPost]
		[Route("{approval:guid}/approve")]
		public async Task<OperationResult> Approve(Guid approval, [FromBody] ApprovalRequestParameters parameters)
		{
			EnsureApprovalsEnabled();
			EnsureThatNotNull(approval, nameof(approval));

			IApprovalRequest approvalRequest = await admObjectProvider.GetBackendObjectAsync<IApprovalRequest>(new GuidDirectoryObjectKey(approval));
			// A missing request body gives null parameters, so the reason passed on is null.
			OperationResult result = approvalRequest.Approve(parameters?.Reason);

			// The cached count is dropped only on success, so a failed approval leaves the cached
			// count as it was.
			if (result.ResultType == OperationResultType.Success)
			{
				string cacheKey = GetCurrentCacheKey();
				approvalRequestsStorage.Remove(cacheKey);
			}

			return result;
		}

		/// <summary>
		/// Denies approval request.
		/// </summary>
		/// <param name="approval">Guid of the approval request object</param>
		/// <param name="parameters">Optional. Parameters, containing reason.</param>
		[HttpPost]
		[Route("{approval:guid}/deny")]
		public async Task<OperationResult> Deny(Guid approval, [FromBody] ApprovalRequestParameters parameters)
		{
			EnsureApprovalsEnabled();
			EnsureThatNotNull(approval, nameof(approval));

			IApprovalRequest approvalRequest = await admObjectProvider.GetBackendObjectAsync<IApprovalRequest>(new GuidDirectoryObjectKey(approval));
			OperationResult result = approvalRequest.Deny(parameters?.Reason);

			if (result.ResultType == OperationResultType.Success)
			{
				string cacheKey = GetCurrentCacheKey();
				approvalRequestsStorage.Remove(cacheKey);
			}

			return result;
		}

		/// <summary>
		/// Cancels approval request.
		/// </summary>
		/// <param name="approval">Guid of the approval request object.</param>
		/// <param name="parameters">Optional. Parameters, containing reason.</param>
		[HttpPost]
		[Route("{approval:guid}/cancel")]
		public async Task<OperationResult> Cancel(Guid approval, [FromBody] ApprovalRequestParameters parameters)
		{
			EnsureApprovalsEnabled();
			EnsureThatNotNull(approval, nameof(approval));

			IApprovalRequest approvalRequest = await admObjectProvider.GetBackendObjectAsync<IApprovalRequest>(new GuidDirectoryObjectKey(approval));

			// Unlike Approve and Deny, cancelling does not clear the cached count for the current
			// user.
			return approvalRequest.Cancel(parameters?.Reason);
		}

		/// <summary>
		/// Notifies approvers.
		/// </summary>
		/// <param name="approval">Guid of the approval request object.</param>
		[HttpPost]
		[Route("{approval:guid}/notify")]
		public async Task<OperationResult> Notify(Guid approval)
		{
			EnsureApprovalsEnabled();
			EnsureThatNotNull(approval, nameof(approval));

			// Missing mail settings produce a failed OperationResult carrying the service host
			// name instead of an HTTP error, and the approval request is never loaded.
			if (!await IsSmtpServerSpecified())
			{
				return new OperationResult(new UnwillingToPerformException(string.Format(
					CultureInfo.CurrentCulture, Strings.ErrorEmailSettingsNotConfiguredTemplate_srv, adaxesService.DnsHostName)));
			}

			IApprovalRequest approvalRequest = await admObjectProvider.GetBackendObjectAsync<IApprovalRequest>(new GuidDirectoryObjectKey(approval));

			return approvalRequest.NotifyApprovers();
		}

		/// <summary>
		/// Uses the authenticated user's SID string, so all sessions of the same account share one
		/// cache entry.
		/// </summary>
		private string GetCurrentCacheKey()
		{
			AuthenticatedUserAccountInfo authUserInfo = authUserInfoProvider.GetAuthUserInfo();

			return authUserInfo.ObjectSid.ToString();
		}

		private void EnsureApprovalsEnabled()
		{
			// Throws through ErrorUtils with the approvals-not-available message; callers rely on
			// this to stop before touching the directory.
			if (!configurationRestrictor.ApprovalsEnabled)
				throw ErrorUtils.CreateActionNotAllowedException(Daldalio.Adaxes.Web.Core.Resources.Strings.ErrorApprovalsNotAvailable, null);
		}

		private static void EnsureIdIsNotEmpty(Guid id)
		{
			// Produces a 404 whose message includes the GUID that was requested.
			if (id.Equals(Guid.Empty))
				throw new WebApiException(string.Format(CultureInfo.CurrentCulture, Strings.ApprovalRequestNotFound_srv, id), HttpStatusCode.NotFound);
		}

		/// <summary>
		/// Reports a null argument as HTTP 400, using the standard ArgumentNullException message
		/// for the given parameter name.
		/// </summary>
		private static void EnsureThatNotNull(object value, string name)
		{
			if (value == null)
				throw new WebApiException(new ArgumentNullException(name).Message, HttpStatusCode.BadRequest);
		}

		/// <summary>
		/// Any failure while reading the server settings returns true, so Notify goes ahead and
		/// lets NotifyApprovers report its own outcome.
		/// </summary>
		private async Task<bool> IsSmtpServerSpecified()
		{
			try
			{
				IAdaxesServiceSettings adaxesServiceSettings =
					await admObjectProvider.GetWellKnownObjectAsync<IAdaxesServiceSettings>(WellKnownDirectoryObject.AdaxesServer);
				return adaxesServiceSettings.AreMailSettingsConfigured;
			}
			catch (Exception)
			{
				return true;
			}
		}

		/// <summary>
		/// Returns a synchronous false when the authenticated user cannot be obtained because of
		/// UnauthorizedAccessException; otherwise defers to the request's own approver check.
		/// </summary>
		private Task<bool> IsCurrentUserApprover(IApprovalRequest approvalRequest)
		{
			IDirectoryObject user;

			try
			{
				user = authUserInfoProvider.GetAuthUser();
			}
			catch (System.UnauthorizedAccessException)
			{
				// if user isn't authorized return false
				return Task.FromResult(false);
			}

			return approvalRequest.IsApproverAsync(user.As<IDirectoryUser>());
		}

		/// <summary>
		/// Returns null when the object no longer exists, so a deleted target still lets the
		/// request be shown; other exceptions propagate to the caller.
		/// </summary>
		private async Task<DirectoryObjectDto> GetDirectoryObjectDto(Guid objectGuid)
		{
			try
			{
				IDirectoryObject obj = await admObjectProvider.GetObjectAsync(new GuidDirectoryObjectKey(objectGuid));

				// Default DTO creation parameters are used; the result carries the ObjectType
				// later used for attribute display names.
				var directoryObjectDtoParam = new CreateDirectoryObjectDtoParameters();
				return await obj.ToDtoAsync(directoryObjectDtoParam);
			}
			catch (DirectoryObjectNotFoundException)
			{
				return null;
			}
		}
	}
}
