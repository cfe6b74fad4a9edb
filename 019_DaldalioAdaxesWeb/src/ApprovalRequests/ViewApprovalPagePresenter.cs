/*
 * Shows one approval request, found by a GUID taken from the view, and lets the current user
 * approve, deny or cancel it. Load binds the request from the nearest service and preloads its
 * properties in one call. It then fills the view part by part, and each part tolerates a property
 * that is not set. Any other COM error hides the request panel and shows the error. The fields
 * filled during Load are read by SetPanelsVisibility and by the command handlers, which do nothing
 * when no request was bound. After a successful action the page reloads to show the new state.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

using OperationResult = Daldalio.Adaxes.Web.Common.OperationResult;
using OperationResultType = Daldalio.Adaxes.Web.Common.OperationResultType;

namespace Daldalio.Adaxes.Web.ApprovalRequests
{
    /// <summary>
    /// A presenter of a "view approval request page" functionality.
    /// </summary>
    public class ViewApprovalPagePresenter : SkeletonPresenter<IViewApprovalPage>
    {
        /// <summary>
        /// Wrapped through FromWin32 into an HRESULT. It is raised for a missing or invalid request
        /// id, and recognized when a requestor or processor object no longer exists.
        /// </summary>
        private const int ErrorDsNoSuchObject = 8240;

        IAdmApprovalRequest approvalRequest;
        /// <summary>
        /// Stays null when the approval state could not be read, which hides both action panels.
        /// </summary>
        ADM_APPROVALSTATE_ENUM? approvalRequestState;
        /// <summary>
        /// Compared by GUID with the current user to decide whether the cancel panel is offered.
        /// </summary>
        ApprovalRequestUserInfo requestor;
        /// <summary>
        /// The raw requestor object, passed to the approver check.
        /// </summary>
        IAdmTop requestorAdmObj;
        ApprovalRequestUserInfo processor;

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewApprovalPagePresenter"/> class.
        /// </summary>
        /// <param name="view"></param>
        public ViewApprovalPagePresenter(IViewApprovalPage view)
            : base(view)
        {
        }

        /// <summary>
        /// Initializes a view on which a presenter is working.
        /// </summary>
        public override void Load()
        {
            base.Load();

            // Need to get approval request
            try
            {
                // The request must be bound first. SetOperationDescription sets the state and
                // SetRequestor sets the requestor fields, and SetPanelsVisibility reads both, so
                // it runs last.
                approvalRequest = GetApprovalRequest();
                SetOperationDescription();
                SetRequestor();
                SetRequestDate();
                SetProcessor();
                SetDenialCancellationReason();

                View.DisplayApprovalRequestPanel = true;

                SetPanelsVisibility();
            }
            catch (COMException ex)
            {
                // Covers an invalid or missing id as well as any unexpected COM error from the
                // setters.
                OperationResult operationResult = new OperationResult(ex, null);
                View.DisplayResult(operationResult);

                View.DisplayApprovalRequestPanel = false;
            }
        }

        #region Command Handlers

        /// <summary>
        /// Handles request approval
        /// </summary>
        public void ApproveRequest()
        {
            // Nothing to do when Load could not bind the request.
            if (approvalRequest == null)
            {
                return;
            }

            try
            {
                // Approve request
                approvalRequest.Approve();
                // The outcome comes from the request's last operation info. A success reloads the
                // page to show the new state; anything else shows the returned messages.
                OperationResult operationResult = new OperationResult(null, AdsiHelper.GetLastOperationInfo(approvalRequest));

                // If no errors - update page
                // else - display message about errors that occured
                if (operationResult.ResultType == OperationResultType.Success)
                {
                    View.Reload();
                }
                else
                {
                    View.DisplayResult(operationResult);
                }
            }
            catch (COMException ex)
            {
                OperationResult operationResult = new OperationResult(ex, null);
                View.DisplayResult(operationResult);
            }
        }

        /// <summary>
        /// Handles request denial
        /// </summary>
        /// <param name="reason">Denial reason provided by user.</param>
        public void DenyRequest(string reason)
        {
            // Null is rejected before the bound-request check; an empty reason is passed on.
            if (reason == null)
            {
                throw new ArgumentNullException("reason");
            }

            if (approvalRequest == null)
            {
                return;
            }

            try
            {
                // Deny request
                approvalRequest.Deny(reason);
                // Same handling as ApproveRequest: reload on success, otherwise show the result.
                OperationResult operationResult = new OperationResult(null, AdsiHelper.GetLastOperationInfo(approvalRequest));

                // If no errors - update page
                // else - display message about errors that occured
                if (operationResult.ResultType == OperationResultType.Success)
                {
                    View.Reload();
                }
                else
                {
                    View.DisplayResult(operationResult);
                }
            }
            catch (COMException ex)
            {
                OperationResult operationResult = new OperationResult(ex, null);
                View.DisplayResult(operationResult);
            }
        }

        /// <summary>
        /// Handles request cancelation
        /// </summary>
        /// <param name="reason">Cancelation reason provided by user.</param>
        public void CancelRequest(string reason)
        {
            // Null is rejected before the bound-request check; an empty reason is passed on.
            if (reason == null)
            {
                throw new ArgumentNullException("reason");
            }

            if (approvalRequest == null)
            {
                return;
            }

            try
            {
                // Cancel request
                approvalRequest.Cancel(reason);
                // Same handling as ApproveRequest: reload on success, otherwise show the result.
                OperationResult operationResult = new OperationResult(null, AdsiHelper.GetLastOperationInfo(approvalRequest));

                // If no errors - update page
                // else - display message about errors that occured
                if (operationResult.ResultType == OperationResultType.Success)
                {
                    View.Reload();
                }
                else
                {
                    View.DisplayResult(operationResult);
                }
            }
            catch (COMException ex)
            {
                OperationResult operationResult = new OperationResult(ex, null);
                View.DisplayResult(operationResult);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Gets an approval request.
        /// </summary>
        /// <returns></returns>
        private IAdmApprovalRequest GetApprovalRequest()
        {
            // Get approval request id from query string
            string approvalRequestId = View.ApprovalRequestId;
            // A missing id is reported with the no-such-object code, so Load shows it like any
            // other COM error.
            if (string.IsNullOrEmpty(approvalRequestId))
            {
                // Internal error
                throw new ComExceptionBuilder(ComHresult.FromWin32(ErrorDsNoSuchObject), null).CreateException();
            }

            // Convert into guid
            Guid guid = Guid.Empty;
            // Parse failures are swallowed and leave the empty GUID. A bad format and the empty
            // GUID then get the same no-such-object error below.
            try
            {
                guid = new Guid(approvalRequestId);
            }
            catch (FormatException)
            {
                // Given string is not valid guid.
            }
            catch (OverflowException)
            {
                // Given string is not valid guid.
            }

            // Check if guid has been parsed correctly
            if (guid.Equals(Guid.Empty))
            {
                // Internal error
                throw new ComExceptionBuilder(ComHresult.FromWin32(ErrorDsNoSuchObject), null).CreateException();
            }

            // Ok to do things now
            string dnsHostName = View.ExecutionContext.NearestService.Backend.DnsHostName + ":" + View.ExecutionContext.NearestService.Backend.PortNumber.ToString(CultureInfo.InvariantCulture);
            // The host part is the backend DNS name and port joined with a colon; the port is
            // formatted with the invariant culture.
            AdsPath path = new AdsPath("Adaxes", dnsHostName, guid);
            IAdmApprovalRequest request;

            // Bound with the current user's credentials and secure authentication. The GetInfoEx
            // call that follows loads the listed properties into the property cache in one round
            // trip.
            request = AdmObjectFactory.GetObject<IAdmApprovalRequest>(path, View.ExecutionContext.CurrentUser.Identity.Credential, Interop.Adsi.ADS_AUTHENTICATION_ENUM.ADS_SECURE_AUTHENTICATION);
            // Preload all props
            request.GetInfoEx(
                new object[] {
                         "adm-DescriptionOfOperationToApproveXml",
                         "adm-DescriptionOfOperationToApprove",
                         "adm-ApprovalState",
                         "adm-ApprovalRequestorGuid",
                         "adm-ApprovalRequestCreationTime",
                         "adm-ProcessedByGuid",
                         "adm-DenialOrCancelingReason",
                 }
                , 0
            );

            return request;
        }

        /// <summary>
        /// The state is assigned before the descriptions are read. If the state is set but a
        /// description is not, the state is kept and the view is left unchanged. If the state
        /// itself is not set, approvalRequestState stays null.
        /// </summary>
        private void SetOperationDescription()
        {
            try
            {
                approvalRequestState = (ADM_APPROVALSTATE_ENUM?)approvalRequest.ApprovalState;
                View.SetOperationDescription(approvalRequest.DescriptionOfOperationToApproveXml, approvalRequest.DescriptionOfOperationToApprove, approvalRequest.ApprovalState);
            }
            catch (COMException ex)
            {
                if (ex.ErrorCode != ComHresult.E_ADS_PROPERTY_NOT_SET)
                {
                    throw;
                }
            }
        }


        /// <summary>
        /// An unset requestor shows no info. A requestor object that no longer exists shows a
        /// not-available placeholder. Any other error goes up to Load. In both tolerated cases the
        /// requestor field stays null, so the cancel panel is never offered.
        /// </summary>
        private void SetRequestor()
        {
            try
            {
                requestorAdmObj = approvalRequest.Requestor;
                requestor = ApprovalRequestUserInfo.Create(requestorAdmObj);
                View.SetRequestorInfo(requestor);
            }
            catch (COMException ex)
            {
                if (ex.ErrorCode == ComHresult.E_ADS_PROPERTY_NOT_SET)
                {
                    View.SetRequestorInfo(null);
                }
                else if (ex.ErrorCode == ComHresult.FromWin32(ErrorDsNoSuchObject))
                {
                    View.SetRequestorInfo(ApprovalRequestUserInfo.NotAvailableUserInfo);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// An unset creation date leaves the view's date untouched.
        /// </summary>
        private void SetRequestDate()
        {
            try
            {
                View.SetRequestDate(approvalRequest.CreationDate);
            }
            catch (COMException ex)
            {
                if (ex.ErrorCode != ComHresult.E_ADS_PROPERTY_NOT_SET)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Same pattern as SetRequestor: unset gives null info, a missing object gives the
        /// placeholder, and other errors are rethrown.
        /// </summary>
        private void SetProcessor()
        {
            try
            {
                processor = ApprovalRequestUserInfo.Create(approvalRequest.ProcessedBy);
                View.SetRequestProcessorInfo(processor);
            }
            catch (COMException ex)
            {
                if (ex.ErrorCode == ComHresult.E_ADS_PROPERTY_NOT_SET)
                {
                    View.SetRequestProcessorInfo(null);
                }
                else if (ex.ErrorCode == ComHresult.FromWin32(ErrorDsNoSuchObject))
                {
                    View.SetRequestProcessorInfo(ApprovalRequestUserInfo.NotAvailableUserInfo);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// An unset reason leaves the view's reason untouched.
        /// </summary>
        private void SetDenialCancellationReason()
        {
            try
            {
                View.SetDenialCancellationReason(approvalRequest.DenialOrCancelingReason);
            }
            catch (COMException ex)
            {
                if (ex.ErrorCode != ComHresult.E_ADS_PROPERTY_NOT_SET)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Defines available operations basing on user privileges and request state
        /// </summary>
        private void SetPanelsVisibility()
        {
            // An unknown state offers no actions.
            if (approvalRequestState == null)
            {
                View.DisplayApproveDenyPanel = false;
                View.DisplayCancelPanel = false;
                return;
            }

            // Without a bound user object the user cannot be compared or checked as an approver,
            // so an error is shown and no actions are offered.
            if (View.ExecutionContext.CurrentUser.AdmObject == null)
            {
                OperationResult operationResult = new OperationResult(Strings.NotAllowedToReadProperties, OperationResultType.Error);
                View.DisplayResult(operationResult);

                View.DisplayApproveDenyPanel = false;
                View.DisplayCancelPanel = false;
                return;
            }

            if (approvalRequestState == ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING)
            {
                // The current user's GUID is compared byte by byte with the requestor's GUID.
                byte[] currentUserGuid = AdsiHelper.GetSinglePropertyValue<byte[]>(
                    View.ExecutionContext.CurrentUser.AdmObject,
                    "objectGuid"
                );

                // The requestor of a pending request gets only cancel, never approve or deny, even
                // if they are also an approver.
                if (requestor != null && currentUserGuid != null && ByteArrayComparer.Default.Compare(requestor.UserGuid, currentUserGuid) == 0)
                {
                    View.DisplayCancelPanel = true;
                    View.DisplayApproveDenyPanel = false;
                }
                else
                {
                    View.DisplayCancelPanel = false;

                    // Anyone else gets approve and deny only if the request's approver info
                    // accepts the current user for this requestor.
                    View.DisplayApproveDenyPanel = approvalRequest.GetApproversInfo().IsApprover(
                        // Current User
                        View.ExecutionContext.CurrentUser.AdmObject,
                        requestorAdmObj
                    );
                }
            }
            else
            {
                View.DisplayApproveDenyPanel = false;
                View.DisplayCancelPanel = false;

                // The state message appears only on the first request, not on postbacks. Any state
                // other than approved or denied is reported as cancelled.
                if (!View.IsPostBack)
                {
                    string operationResult;
                    if (approvalRequestState == ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_APPROVED)
                    {
                        operationResult = ApprovalRequestsStrings.ApprovalRequestApproved;
                    }
                    else if (approvalRequestState == ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_DENIED)
                    {
                        operationResult = ApprovalRequestsStrings.ApprovalRequestDenied;
                    }
                    else
                    {
                        operationResult = ApprovalRequestsStrings.ApprovalRequestCancelled;
                    }
                    OperationResult result = new OperationResult(operationResult, null);
                    View.DisplayResult(result);
                }
            }
        }

        #endregion
    }
}
