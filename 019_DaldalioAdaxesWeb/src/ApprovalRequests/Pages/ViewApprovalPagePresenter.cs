using System;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Authentication;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.ApprovalRequests.Pages
{
	/// <summary>
	/// Presenter class for <see cref="IViewApprovalPage"/> view.
	/// </summary>
	public class ViewApprovalPagePresenter : AuthenticatedUserPresenter<IViewApprovalPage>
	{
		/// <summary>
		/// Creates a new instance of <see cref="ViewApprovalPagePresenter"/> class.
		/// </summary>
		/// <param name="view"> The view to operate on. </param>
		/// <exception cref="ArgumentNullException"> <paramref name="view"/> is null. </exception>
		public ViewApprovalPagePresenter(IViewApprovalPage view)
			: base(view)
		{ }
		
		/// <summary>
		/// Loads approval request and updates the view.
		/// </summary>
		public void Load()
		{
			try
			{
				// Each Set step below reads from this object, so it must be bound and loaded
				// first; a failure here reaches the catch and hides the whole request panel.
				approvalRequest = GetApprovalRequest();

				SetOperationDescription();

				SetRequestor();

				SetRequestDate();

				SetProcessor();

				SetDenialCancellationReason();

				View.DisplayApprovalRequestPanel = true;

				// Must run after SetOperationDescription and SetRequestor, which fill
				// approvalRequestState and requestorAdmObj; if either read failed, that field
				// stays null and the checks below fall back.
				SetPanelsVisibility();

				ConfigureApproversViewer();
			}
			catch (COMException comException)
			{
				// Any COM failure not handled inside a Set step lands here, leaving the page with
				// only the error and no request or approvers panels.
				OperationResult operationResult = OperationResult.CreateErrorOperationResult(comException, null);
				View.Page.DisplayResult(operationResult);
				View.DisplayApprovalRequestPanel = false;
				View.RequestApproversViewer.Visible = false;
			}
		}

		/// <summary>
		/// Approves the request.
		/// </summary>
		public void ApproveRequest()
		{
			// Null when Load failed or was not run on this request, so the action silently does
			// nothing.
			if (approvalRequest == null)
			{
				return;
			}

			ApprovalRequestManager manager = new ApprovalRequestManager(View.Context);
			OperationResult result = manager.ApproveRequest(approvalRequest);

			if (result.ResultType == OperationResultType.Success)
			{
				// Redirecting to the same URL reloads the page with a fresh GET, so it shows the
				// new state and a browser refresh does not repeat the action.
				View.Context.Response.Redirect(View.Context.Request.RawUrl);
			}
			else
			{
				View.Page.DisplayResult(result);
			}
		}

		/// <summary>
		/// Denies the request with the specified reason.
		/// </summary>
		/// <param name="reason"> Reason of denial. </param>
		/// <exception cref="ArgumentNullException"> <paramref name="reason"/> is null. </exception>
		public void DenyRequest(string reason)
		{
			// The null check comes before the request check, so a null reason throws even when no
			// request is loaded.
			if (reason == null)
			{
				throw new ArgumentNullException("reason");
			}

			if (approvalRequest == null)
			{
				return;
			}

			ApprovalRequestManager manager = new ApprovalRequestManager(View.Context);
			OperationResult result = manager.DenyRequest(approvalRequest, reason);

			if (result.ResultType == OperationResultType.Success)
			{
				View.Context.Response.Redirect(View.Context.Request.RawUrl);
			}
			else
			{
				View.Page.DisplayResult(result);
			}
		}

		/// <summary>
		/// Cancels the request with the specified reason.
		/// </summary>
		/// <param name="reason"> Reason of cancellation. </param>
		/// <exception cref="ArgumentNullException"> <paramref name="reason"/> is null. </exception>
		public void CancelRequest(string reason)
		{
			if (reason == null)
			{
				throw new ArgumentNullException("reason");
			}

			if (approvalRequest == null)
			{
				return;
			}

			ApprovalRequestManager manager = new ApprovalRequestManager(View.Context);
			OperationResult result = manager.CancelRequest(approvalRequest, reason);

			if (result.ResultType == OperationResultType.Success)
			{
				View.Context.Response.Redirect(View.Context.Request.RawUrl);
			}
			else
			{
				View.Page.DisplayResult(result);
			}
		}

		/// <summary>
		/// Gets approval request from directory according to the value of
		/// 'guid' parameter of the query string.
		/// </summary>
		private IAdmApprovalRequest GetApprovalRequest()
		{
			string guidRepresentation = View.Context.Request.QueryString["guid"];

			// A missing guid parameter and an unparsable one both end in the same COM error, which
			// Load then shows as an ordinary error result.
			if (String.IsNullOrEmpty(guidRepresentation))
			{
				throw new ComExceptionBuilder(ComHresult.FromWin32(0x2030), null).CreateException();
			}

			Guid guid = Guid.Empty;
			try
			{
				guid = new Guid(guidRepresentation);
			}
			catch (FormatException) {}		// ignored
			catch (OverflowException) {}	// ignored

			if (guid.Equals(Guid.Empty))
			{
				throw new ComExceptionBuilder(ComHresult.FromWin32(0x2030), null).CreateException();
			}

			string host = BackendExtender.GetHostPort(NearestService.Backend);

			var path = new AdsPath(AdsPathService.Adaxes, host, guid);
			IAdmApprovalRequest request = (IAdmApprovalRequest)BindToDirectoryObject(path);
			// Only these attributes are loaded into the cache; the Set methods expect
			// E_ADS_PROPERTY_NOT_SET for any of them that are absent.
			request.GetInfoEx(new object[]
				{
					"adm-DescriptionOfOperationToApproveXml", 
					"adm-DescriptionOfOperationToApprove", 
					"adm-ApprovalState", 
					"adm-ApprovalRequestorGuid",
					"adm-ApprovalRequestCreationTime",
					"adm-ProcessedByGuid",
					"adm-DenialOrCancelingReason"
				}, 
				0);

			return request;
		}

		/// <summary>
		/// Obtains description of the operation to approve and sets it in the view.
		/// </summary>
		private void SetOperationDescription()
		{
			try
			{
				// Stored before the view call so SetPanelsVisibility can tell a pending request
				// from one with no readable state, which stays null.
				approvalRequestState = approvalRequest.ApprovalState;

				View.SetOperationDescription(
					approvalRequest.DescriptionOfOperationToApproveXml,
					approvalRequest.DescriptionOfOperationToApprove,
					approvalRequest.ApprovalState
				);
			}
			catch (COMException comException)
			{
				// Read only attribute is not loaded
				if (comException.ErrorCode != ComHresult.E_ADS_PROPERTY_NOT_SET)
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Obtains requestor and sets his/her reference in the view.
		/// </summary>
		private void SetRequestor()
		{
			try
			{
				// Kept apart from the wrapped info because IsCurrentUserApprover needs the raw
				// object; it stays null when this read fails.
				requestorAdmObj = approvalRequest.Requestor;
				requestor = ApprovalRequestUserInfo.Create(requestorAdmObj);

				View.SetRequestorInfo(requestor);
			}
			catch (COMException comException)
			{
				// Requestor has been deleted or read-only attribute is not loaded
				if (comException.ErrorCode == ComHresult.E_ADS_PROPERTY_NOT_SET)
				{
					// Not set leaves the requestor empty, while any other COM error marks it as
					// not available.
					View.SetRequestorInfo(null);
				}
				else
				{
					View.SetRequestorInfo(ApprovalRequestUserInfo.NotAvailableUserInfo);
				}
			}
		}

		/// <summary>
		/// Obtains request date and sets it in the view.
		/// </summary>
		private void SetRequestDate()
		{
			try
			{
				View.SetRequestDate(approvalRequest.CreationDate);
			}
			catch (COMException comException)
			{
				// Read only attribute is not loaded
				if (comException.ErrorCode != ComHresult.E_ADS_PROPERTY_NOT_SET)
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Obtains processor and sets his/her reference in the view.
		/// </summary>
		private void SetProcessor()
		{
			try
			{
				processor = ApprovalRequestUserInfo.Create(approvalRequest.ProcessedBy);

				View.SetRequestProcessorInfo(processor);
			}
			catch (COMException comException)
			{
				// Processor has been deleted or read-only attribute is not loaded
				if (comException.ErrorCode == ComHresult.E_ADS_PROPERTY_NOT_SET)
				{
					View.SetRequestProcessorInfo(null);
				}
				else
				{
					View.SetRequestProcessorInfo(ApprovalRequestUserInfo.NotAvailableUserInfo);
				}
			}
		}

		/// <summary>
		/// Obtains denial/cancellation reason and sets it in the view.
		/// </summary>
		private void SetDenialCancellationReason()
		{
			try
			{
				View.SetDenialCancellationReason(approvalRequest.DenialOrCancelingReason);
			}
			catch (COMException comException)
			{
				// Read only attribute is not loaded
				if (comException.ErrorCode != ComHresult.E_ADS_PROPERTY_NOT_SET)
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Sets approve/deny and cancel panels visibility according to the
		/// state of approval request and rights of the current user.
		/// </summary>
		private void SetPanelsVisibility()
		{
			if (approvalRequestState.HasValue)
			{
				// Check if current user cannot read adm-Approvals attribute.
				// IsApprover method call will throw exception, if we don't check here.
				if (CurrentUserInfo.AdmObject == null)
				{
					OperationResult operationResult = new OperationResult(Strings.NotAllowedToReadProperties, OperationResultType.Error);
					View.Page.DisplayResult(operationResult);
					View.DisplayApproveDenyPanel = false;
					View.DisplayCancelPanel = false;

					return;
				}

				if (approvalRequestState.Value == ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING)
				{
					byte[] guid = AdsiHelper.GetSinglePropertyValue<byte[]>(CurrentUserInfo.AdmObject, AttributeNames.ObjectGuid);
					byte[] requestor = AdsiHelper.GetSinglePropertyValue<byte[]>(approvalRequest, "adm-ApprovalRequestorGuid");

					// current user is the requestor => display cancel panel
					if (requestor != null && guid != null && ByteArrayComparer.Default.Compare(requestor, guid) == 0)
					{
						View.DisplayCancelPanel = true;
						View.DisplayApproveDenyPanel = false;
					}
					// display approve / deny controls only if the current user is in the approvers list
					else
					{
						View.DisplayCancelPanel = false;
						View.DisplayApproveDenyPanel = IsCurrentUserApprover();
					}
				}
				else
				{
					View.DisplayApproveDenyPanel = false;
					View.DisplayCancelPanel = false;

					// Display information message for not approvers (even if 
					// requestor or not) in non-pending state.
					if (!View.Page.IsPostBack)
					{
						// Any state other than approved or denied is reported as cancelled.
						string approvedMessage;
						if (approvalRequestState.Value == ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_APPROVED)
						{
							approvedMessage = Strings.ApprovalRequestApproved;
						}
						else if (approvalRequestState.Value == ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_DENIED)
						{
							approvedMessage = Strings.ApprovalRequestDenied;
						}
						else
						{
							approvedMessage = Strings.ApprovalRequestCancelled;
						}

						OperationResult operationResult = new OperationResult(approvedMessage, OperationResultType.Success);
						View.Page.DisplayResult(operationResult);
					}
				}
			}
			else
			{
				View.DisplayApproveDenyPanel = false;
				View.DisplayCancelPanel = false;
			}
		}
		
		/// <summary>
		/// Configures the <see cref="RequestApproversViewer"/> in the view.
		/// </summary>
		private void ConfigureApproversViewer()
		{
			View.RequestApproversViewer.ApprovalRequestId = approvalRequest.ADsPath;
			// Do not allow to send notification for request in non-pending state
			View.RequestApproversViewer.ShowSendNotificationLink =
				approvalRequest.ApprovalState == ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING;
			View.RequestApproversViewer.ShowSendMailLinks =
				!ConfigurationHelper.IsOperationDisabled(Configuration.OperationNames.SendMail, WebInterfaceSection.ReadOnlyInstance);
		}

		/// <summary>
		/// Determines whether current user is an approver of the request.
		/// </summary>
		/// <returns> 
		/// True if the current user is approver and false otherwise.
		/// </returns>
		private bool IsCurrentUserApprover()
		{
			// Without the requestor object the cheaper backend checks cannot run, so the user's
			// own pending approvals list is scanned.
			if (requestorAdmObj == null)
			{
				return IsCurrentUserApproverHeavy();
			}

			IAdmRequestApproversInfo approvers = approvalRequest.GetApproversInfo();
			IAdmRequestApproversInfo2 approvers2;

			try
			{
				approvers2 = (IAdmRequestApproversInfo2)approvers;
				// The ping tells whether the backend really implements the second interface; a
				// cast alone may succeed while the method is not implemented.
				approvers2.PingIAdmRequestApproversInfo2();
			}
			catch (Exception) // If there is no such method (InvalidCastException) or not implemented (E_NOTIMPL)
			{
				approvers2 = null;
			}

			if (approvers2 == null)
			{
				// No backend interface IAdmRequestApproversInfo2
				return approvalRequest.GetApproversInfo().IsApprover((IAdmTop)CurrentUserInfo.AdmObject, requestorAdmObj);
			}

			IAdmTop target;
			try
			{
				target = approvalRequest.TargetObject;
			}
			catch (COMException)
			{
				// TargetObject could not be loaded
				return IsCurrentUserApproverHeavy();
			}

			// target is ok
			return approvers2.IsApproverEx((IAdmTop)CurrentUserInfo.AdmObject, requestorAdmObj, target);
		}

		/// <summary>
		/// Heavy IsApprover check via GetApprovals.
		/// </summary>
		private bool IsCurrentUserApproverHeavy()
		{
			// Lists every pending request the user can approve; the result is true only when this
			// request's objectGUID is among them.
			object[] approvals = (object[])CurrentUserInfo.AdmObject.GetApprovals(ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING);
			byte[] currentApprovalRequestGuid = AdsiHelper.GetSinglePropertyValue<byte[]>(approvalRequest, AttributeNames.ObjectGuid);

			foreach (byte[] requestGuid in approvals)
			{
				if (ByteArrayComparer.Default.Equals(requestGuid, currentApprovalRequestGuid))
				{
					return true;
				}
			}

			return false;
		}

		private ADM_APPROVALSTATE_ENUM? approvalRequestState;
		private ApprovalRequestUserInfo requestor;
		private IAdmTop requestorAdmObj;
		private ApprovalRequestUserInfo processor;
		private IAdmApprovalRequest approvalRequest;
	}
}
