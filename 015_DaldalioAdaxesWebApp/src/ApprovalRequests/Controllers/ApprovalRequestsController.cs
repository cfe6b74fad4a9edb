namespace Daldalio.Adaxes.Web.App.ApprovalRequests.Controllers
{
	using System.Threading.Tasks;
	using System.Web.Http;

	using Configuration.Restrictors;
	using Daldalio.Adaxes.Web.Core.Resources;
	using Daldalio.Adaxes.Web.Core.Utils;
	using Models.WebApp.WebInterfaceConfiguration;
	using Web.Core.OperationExecution;
	using Utils;
	using Web.Common.AccessControl.Http;
	using Web.Common.Utils;

	/// <summary>
	/// Provides AJAX methods for working with approval requests.
	/// </summary>
	[ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.AdaxesService, WebInterfaceConfigurationType.ObjectPicker)]
	public class ApprovalRequestsController : ApiController
	{
		/// <summary>
		/// Upper bound, in milliseconds, of the random pause added after a failed status check,
		/// approval or denial.
		/// </summary>
		internal const int MaxDelayMSec = 500;

		private readonly IApprovalRequestOpsWrapper approvalRequestOps;
		private readonly IDelayer delayer;
		private readonly IAppConfigurationRestrictor configurationRestrictor;

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="ApprovalRequestsController"/> class.
		/// </summary>
		/// <param name="approvalRequestOps">Provides approval request operations.</param>
		public ApprovalRequestsController(IApprovalRequestOpsWrapper approvalRequestOps, IDelayer delayer,
			IAppConfigurationRestrictor configurationRestrictor)
		{
			if (approvalRequestOps == null)
			{
				throw new System.ArgumentNullException(nameof(approvalRequestOps));
			}

			if (delayer == null)
			{
				throw new System.ArgumentNullException(nameof(delayer));
			}

			if (configurationRestrictor == null)
			{
				throw new System.ArgumentNullException(nameof(configurationRestrictor));
			}

			this.approvalRequestOps = approvalRequestOps;
			this.delayer = delayer;
			this.configurationRestrictor = configurationRestrictor;
		}

		/// <summary>
		/// Attempts to get the status of the approval request with specified
		/// request token.
		/// </summary>
		/// <param name="requestToken">The request token, a unique identifier of the request.</param>
		/// <returns>
		/// A <see cref="Task{ApprovalRequestStatus}"/> object that represents an
		/// asynchronous operation.
		/// </returns>
		[HttpGet]
		[ActionName("status")]
		public async Task<ApprovalRequestStatus> GetStatus(string requestToken)
		{
			// The token is checked before the component check, so an empty token fails with an
			// argument error even when approvals are disabled.
			ExceptionHelper.ThrowIfNullOrEmpty(requestToken, nameof(requestToken));

			// Throws an action-not-allowed error before any request lookup when approvals are
			// turned off in this configuration.
			this.EnsureApprovalRequestsComponentIsEnabled();

			try
			{
				return await this.approvalRequestOps.GetApprovalRequestStatusAsync(requestToken);
			}
			catch (System.Exception)
			{
				// The random pause runs before the exception is rethrown, so a failed lookup takes
				// a varying time; the original exception and stack are kept by the bare throw.
				await delayer.RandomDelay(MaxDelayMSec);
				throw;
			}
		}

		/// <summary>
		/// Attempts to approve the approval request with specified request token.
		/// </summary>
		/// <param name="requestToken">The request token, a unique identifier of the request.</param>
		/// <param name="model">The model, describing the approval request.</param>
		/// <returns>
		/// A <see cref="Task{OperationResult}"/> object that represents an
		/// asynchronous operation.
		/// </returns>
		[HttpPost]
		public async Task<OperationResult> Approve(string requestToken, ProcessApprovalRequestModel model)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(requestToken, nameof(requestToken));
			if (model == null)
			{
				throw new System.ArgumentNullException(nameof(model));
			}

			this.EnsureApprovalRequestsComponentIsEnabled();

			// A failed result is returned to the caller, not thrown, so the pause is applied only
			// on the failure result type.
			var result = await this.approvalRequestOps.ApproveRequestAsync(requestToken, model.Reason);

			if (result.ResultType == OperationResultType.Failure)
			{
				// Pause after a failure only; successful approvals return without delay.
				await delayer.RandomDelay(MaxDelayMSec);
			}

			return result;
		}

		/// <summary>
		/// Attempts to deny the approval request with specified request token.
		/// </summary>
		/// <param name="requestToken">The request token, a unique identifier of the request.</param>
		/// <param name="model">The model, describing the approval request.</param>
		/// <returns>
		/// A <see cref="Task{OperationResult}"/> object that represents an
		/// asynchronous operation.
		/// </returns>
		[HttpPost]
		public async Task<OperationResult> Deny(string requestToken, ProcessApprovalRequestModel model)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(requestToken, nameof(requestToken));
			if (model == null)
			{
				throw new System.ArgumentNullException(nameof(model));
			}

			this.EnsureApprovalRequestsComponentIsEnabled();

			var result = await this.approvalRequestOps.DenyRequestAsync(requestToken, model.Reason);

			if (result.ResultType == OperationResultType.Failure)
			{
				// Same failure-only pause as in approval, so denial failures take a varying time
				// too.
				await delayer.RandomDelay(MaxDelayMSec);
			}

			return result;
		}

		private void EnsureApprovalRequestsComponentIsEnabled()
		{
			// Read on every call, so a configuration change applies to the next request without
			// recreating the controller.
			if (!this.configurationRestrictor.ApprovalsEnabled)
			{
				throw ErrorUtils.CreateActionNotAllowedException(Strings.ErrorApprovalsNotAvailable);
			}
		}
	}
}
