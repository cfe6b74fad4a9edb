/*
 * Drives a grid of approval requests. On load it finds the approval request container and builds
 * an objectGuid filter. The filter lists the requests that the current user can approve, or has
 * submitted, depending on View.Type, in the state chosen in View.State. Approve, deny and cancel
 * all run one shared loop over the selected rows through a delegate, which collects one
 * OperationResult per request. Each command then may step back a page, shows a summary, and
 * rebuilds the filter. The filter and the button visibility both depend on View.State and
 * View.Type, so ChangeStatus recomputes them together.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

using Adsi = Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.Profile;

using OperationResult = Daldalio.Adaxes.Web.Common.OperationResult;
using OperationResultType = Daldalio.Adaxes.Web.Common.OperationResultType;
using BatchOperationResult = Daldalio.Adaxes.Web.Common.BatchOperationResult;

namespace Daldalio.Adaxes.Web.ApprovalRequests
{
    /// <summary>
    /// A presenter of control that is used for displaying approval requests as the result of search form submition.
    /// </summary>
    public class ApprovalRequestGridPresenter : GridControlPresenter<IApprovalRequestGrid>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ApprovalRequestGridPresenter"/> class.
        /// </summary>
        /// <param name="view"></param>
        public ApprovalRequestGridPresenter(IApprovalRequestGrid view)
            : base(view)
        {
        }

        /// <summary>
        /// Initializes a control on which a presenter is working.
        /// </summary>
        public override void Load()
        {
            base.Load();

            // With no directory object bound for the current user, neither request list can be
            // queried, because GetSearchFilter casts this object. So an error is shown, the type
            // drop-down is hidden, and the search base and filter are never set.
            if (View.ExecutionContext.CurrentUser.AdmObject == null)
            {
                OperationResult operationResult = new OperationResult(Strings.NotAllowedToReadProperties, OperationResultType.Error);
                View.DisplayResult(operationResult);

                View.DisplayRequestTypeDropDownList = false;
                return;
            }

            // get the path of the container that stores approval requests
            string searchPath = View.ExecutionContext.NearestService.Backend.GetConfigurationContainerPath("ApprovalRequests");

            // Build the filter to get approval requests for which current user is a valid approver
            // or requestor. Then define filter by request status in the view
            string searchFilter = this.GetSearchFilter();

            // Set the context in the view
            View.SearchBaseObjectPath = searchPath;
            View.SearchFilter = searchFilter;

            // Buttons depend on View.State, so they are set after the filter for the same state.
            SetViewParameters();
        }

        #region Table view

        /// <summary>
        /// Changes 'status' filter of search
        /// </summary>
        public void ChangeStatus()
        {
            // The filter is rebuilt for the newly chosen state. The page index goes back to 0
            // because the old index may lie beyond the pages of the new result.
            View.SearchFilter = this.GetSearchFilter();
            View.CurrentPageIndex = 0;

            // Only the pending state allows actions, so the checkboxes and buttons must follow the
            // new state.
            this.SetViewParameters();
        }

        /// <summary>
        /// Approves selected requests
        /// </summary>
        public void ApproveSelectedObjects()
        {
            // ProcessSelectedObjects returns null when nothing is selected; both null and an empty
            // list end the command without any message.
            List<OperationResult> results = this.ProcessSelectedObjects(ApproveRequest, null);

            if (results == null || results.Count == 0)
            {
                return;
            }

            // Steps back one page when every row shown on the current page succeeded and this is
            // not the first page. For example, page index 2 showing 4 rows with 4 successes moves
            // to index 1. One failure among them keeps the index.
            if (GetSuccessfulResultCount(results) == View.DataRowCount && View.PageIndex > 0)
            {
                View.PageIndex--;
            }

            // The singular text is used only when all results succeeded and there was exactly one.
            this.DisplayResults(results, ApprovalRequestsStrings.OneARApproved, ApprovalRequestsStrings.SomeARApprovedTemplate);

            // The filter is rebuilt from the user's request lists after processing, so the grid is
            // re-queried with lists read after the change.
            View.SearchFilter = this.GetSearchFilter();
        }

        /// <summary>
        /// Cancels selected requests
        /// </summary>
        /// <param name="cancellationReason">The cancellation reason.</param>
        public void CancelSelectedObjects(string cancellationReason)
        {
            // Null is rejected, but an empty string is accepted and passed to Cancel as is.
            if (cancellationReason == null)
            {
                throw new System.ArgumentNullException("cancellationReason");
            }

            // Same flow as ApproveSelectedObjects, with the reason passed through the delegate to
            // each request.
            List<OperationResult> results = this.ProcessSelectedObjects(CancelRequest, cancellationReason);

            if (results == null || results.Count == 0)
            {
                return;
            }

            if (GetSuccessfulResultCount(results) == View.DataRowCount && View.PageIndex > 0)
            {
                View.PageIndex--;
            }

            this.DisplayResults(results, ApprovalRequestsStrings.OneARCancelled, ApprovalRequestsStrings.SomeARCancelledTemplate);

            View.SearchFilter = this.GetSearchFilter();
        }

        /// <summary>
        /// Denies selected requests
        /// </summary>
        /// <param name="denialReason">The denial reason.</param>
        public void DenySelectedObjects(string denialReason)
        {
            // Null is rejected; an empty reason is passed to Deny unchanged.
            if (denialReason == null)
            {
                throw new System.ArgumentNullException("denialReason");
            }

            // Same flow as ApproveSelectedObjects, with the reason passed through the delegate to
            // each request.
            List<OperationResult> results = this.ProcessSelectedObjects(DenyRequest, denialReason);

            if (results == null || results.Count == 0)
            {
                return;
            }

            if (GetSuccessfulResultCount(results) == View.DataRowCount && View.PageIndex > 0)
            {
                View.PageIndex--;
            }

            this.DisplayResults(results, ApprovalRequestsStrings.OneARDenied, ApprovalRequestsStrings.SomeARDeniedTemplate);

            View.SearchFilter = this.GetSearchFilter();
        }

        #endregion

        /// <summary>
        /// Displays results for operations made with approval requests
        /// </summary>
        /// <param name="results">Operations' results.</param>
        /// <param name="singularSuccessString">Sucessful singular string for approval requests.</param>
        /// <param name="pluralSuccessString">Sucessful plural string for approval requests.</param>
        private void DisplayResults(List<OperationResult> results, string singularSuccessString, string pluralSuccessString)
        {
            // Find if at least one error occured
            int errorCount = 0;
            // Any result type other than Success counts as an error.
            foreach (OperationResult result in results)
            {
                if (result.ResultType != OperationResultType.Success)
                {
                    errorCount++;
                }
            }

            // All succeeded: exactly one result uses the fixed singular text. Otherwise the plural
            // template gets the count; with 3 results it is formatted with 3.
            if (errorCount == 0)
            {
                string successString;
                if (results.Count == 1)
                {
                    successString = singularSuccessString;
                }
                else
                {
                    successString = string.Format(
                        CultureInfo.CurrentCulture, pluralSuccessString, results.Count);
                }

                // This result is built with null as its first argument and the summary as its
                // text.
                OperationResult successResult = new OperationResult(null, successString, null);
                View.DisplayResult(successResult);
            }
            else if (errorCount == 1)
            {
                // A single failure that was also the only request shows that result itself. Its
                // text is replaced by a generic failure message, while its attached messages are
                // kept.
                if (results.Count == 1)
                {
                    results[0].Result = ApprovalRequestsStrings.FailedToProcessTheApprovalRequest;
                    View.DisplayResult(results[0]);
                }
                else
                {
                    // One failure among several results: all of them are wrapped in a batch result
                    // with a singular failure headline.
                    BatchOperationResult failureResult = new BatchOperationResult(results);
                    failureResult.Result = ApprovalRequestsStrings.FailedToProcessApprovalRequest;

                    View.DisplayResult(failureResult);
                }
            }
            else
            {
                // Two or more failures: the headline template gets the failure count. For example,
                // 5 selected with 2 failed is formatted with 2.
                BatchOperationResult failureResult = new BatchOperationResult(results);
                failureResult.Result = string.Format(
                    CultureInfo.CurrentCulture, ApprovalRequestsStrings.FailedToProcessApprovalRequestsTemplate, errorCount);

                View.DisplayResult(failureResult);
            }

        }

        /// <summary>
        /// Gets filter that defines both approver and requestor of request
        /// </summary>
        /// <returns></returns>
        private string GetSearchFilter()
        {
            // The cast assumes AdmObject is set and is a user object; Load checks only for null
            // before this first call.
            IAdmUser user = (IAdmUser)this.View.ExecutionContext.CurrentUser.AdmObject;

            object[] objGuids;
            // ForApprover lists the requests the user may approve; any other type lists the
            // requests the user submitted. Both are limited to View.State.
            if (View.Type == ApprovalRequestViewType.ForApprover)
            {
                objGuids = (object[])user.GetApprovals(View.State);
            }
            else
            {
                objGuids = (object[])user.GetRequestsForApproval(View.State);
            }

            // No matching requests yields a filter that matches no object instead of an OR with
            // no terms.
            if (objGuids.Length == 0)
            {
                // A filter that matches nothing, so the grid shows no rows instead of getting an
                // OR with no terms.
                return "(!(objectClass=*))";
            }

            // Each returned element is a byte array holding one GUID; all of them are OR-ed on
            // objectGuid.
            List<byte[]> guidValues = new List<byte[]>(objGuids.Length);
            for (int i = 0; i < objGuids.Length; i++)
            {
                guidValues.Add((byte[])objGuids[i]);
            }

            return FilterBuilder.CombineWithOr("objectGuid", guidValues);
        }

        /// <summary>
        /// Processes selected requests using specifed delegate with optional argument
        /// </summary>
        /// <param name="processRequestHandle">A delegate that should process request</param>
        /// <param name="argument">Optional argument</param>
        /// <returns></returns>
        private List<OperationResult> ProcessSelectedObjects(ProcessRequestHandle processRequestHandle, string argument)
        {
            // Returns null, not an empty list, when no row is selected; callers treat both alike.
            ICollection<DirectoryObjectInfo> selectedObjects = this.View.SelectedObjects;
            if (selectedObjects.Count == 0)
            {
                return null;
            }

            // One result per selected row, in the order of the selection.
            List<OperationResult> results = new List<OperationResult>(selectedObjects.Count);

            foreach (DirectoryObjectInfo objectInfo in selectedObjects)
            {
                // The row name is the fallback label used when the request has no operation
                // description.
                string requestName = objectInfo.Name;

                try
                {
                    // Bound with the current user's credentials and secure authentication, so the
                    // action runs under that user's identity.
                    IAdmApprovalRequest request = AdmObjectFactory.GetObject<IAdmApprovalRequest>(objectInfo.Path, this.View.ExecutionContext.CurrentUser.Identity.Credential, Adsi.ADS_AUTHENTICATION_ENUM.ADS_SECURE_AUTHENTICATION);
                    try
                    {
                        // The description is preferred as the label. Only "property not set" is
                        // tolerated here. Any other COM error reaches the outer catch and counts
                        // as a failure for this request.
                        requestName = request.DescriptionOfOperationToApprove;
                    }
                    catch (COMException ex)
                    {
                        if (ex.ErrorCode != ComHresult.E_ADS_PROPERTY_NOT_SET)
                        {
                            throw;
                        }
                    }

                    // Process request
                    processRequestHandle(request, argument);

                    // The formatted text goes through EnsureAccuracy before it is stored.
                    string result = string.Format(
                        CultureInfo.CurrentCulture, ApprovalRequestsStrings.ApprovalRequestProcessedTemplate, requestName);
                    result = FormattedMessageUtils.EnsureAccuracy(result);

                    // The request's last operation info is attached, so the outcome can carry
                    // messages from the operation itself.
                    OperationResult successResult = new OperationResult(
                        null, result, AdsiHelper.GetLastOperationInfo(request));
                    results.Add(successResult);
                }
                catch (COMException ex)
                {
                    // A COM failure is recorded for this request and the loop goes on, so one bad
                    // request does not stop the others. Exceptions of other types are not caught
                    // here.
                    string result = string.Format(
                        CultureInfo.CurrentCulture, ApprovalRequestsStrings.FailedToProcessApprovalRequestTemplate, requestName);
                    result = FormattedMessageUtils.EnsureAccuracy(result);

                    OperationResult failureResult = new OperationResult(null, result, OperationResultType.Error);
                    // The exception itself is kept as a message of the failed result.
                    failureResult.Messages.Add(new OperationMessage(ex));
                    results.Add(failureResult);
                }
            }

            return results;
        }

        /// <summary>
        /// Sets "Process"/"(Un)Select all" buttons visibility properties in view
        /// </summary>
        private void SetViewParameters()
        {
            // Only pending requests can be acted on. Approvers get approve and deny, requestors
            // get cancel, and every other state hides all selection and action controls.
            if (View.State == ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING)
            {
                View.DisplaySelectObjectCheckBoxes = true;

                if (View.Type == ApprovalRequestViewType.ForApprover)
                {
                    View.DisplayApproveDenyButtons = true;
                    View.DisplayCancelButton = false;
                }
                else
                {
                    View.DisplayApproveDenyButtons = false;
                    View.DisplayCancelButton = true;
                }
            }
            else
            {
                View.DisplaySelectObjectCheckBoxes = false;
                View.DisplayApproveDenyButtons = false;
                View.DisplayCancelButton = false;
            }
        }

        /// <summary>
        /// Counts amount of results that indicate that operation was successful.
        /// </summary>
        private static int GetSuccessfulResultCount(System.Collections.Generic.ICollection<OperationResult> operationResults)
        {
            // Only results of type Success are counted; any other type counts as not successful.
            int count = 0;

            foreach (OperationResult operationResult in operationResults)
            {
                if (operationResult.ResultType == OperationResultType.Success)
                {
                    count++;
                }
            }

            return count;
        }

        #region Inner Types

        /// <summary>
        /// Delegate that is used for processing approval requests with an optional argument.
        /// </summary>
        private delegate void ProcessRequestHandle(IAdmApprovalRequest request, string argument);

        #endregion

        #region Process handlers

        /// <summary>
        /// Ignores the argument; the parameter exists only to match the delegate signature.
        /// </summary>
        private static void ApproveRequest(IAdmApprovalRequest request, string argument)
        {
            request.Approve();
        }

        /// <summary>
        /// The argument is the denial reason.
        /// </summary>
        private static void DenyRequest(IAdmApprovalRequest request, string argument)
        {
            request.Deny(argument);
        }

        /// <summary>
        /// The argument is the cancellation reason.
        /// </summary>
        private static void CancelRequest(IAdmApprovalRequest request, string argument)
        {
            request.Cancel(argument);
        }

        #endregion
    }
}
