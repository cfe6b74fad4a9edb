/*
 * Applies one approval-state change (approve, deny or cancel) to each selected grid row that holds
 * a directory object and records an OperationResult for each such row. It then shows a summary and
 * clears the view's saved search. The constructor picks the row handler and the status and success
 * texts from the target state. The base class's Prepare creates the result list that ProcessRow
 * fills per row and that Finish reports on.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.ApprovalRequests.Controls;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.ApprovalRequests.UserControls
{
	public class ChangeApprovalRequestStateExecutor : GridViewSelectedRowOperationExecutor
	{
		/// <summary>
		/// Empty, because the executor reads only each row's key and name.
		/// </summary>
		private static readonly string[] requiredFieldNames = new string[0];

		private string reason;
		private ProcessRequestHandle processRequestHandle;
		private string statusMessage;
		private string singularSuccessString;
		private string pluralSuccessString;

		/// <summary>
		/// The reason goes to every handler, but ApproveRequest ignores it. Any state other than
		/// approved, denied or canceled throws ArgumentOutOfRangeException, so a constructed
		/// executor always has a handler and texts.
		/// </summary>
		public ChangeApprovalRequestStateExecutor(string reason, ADM_APPROVALSTATE_ENUM newState)
		{
			this.reason = reason;

			switch (newState)
			{
				case ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_APPROVED:
					processRequestHandle = ApproveRequest;
					statusMessage = Resources.Strings.ApprovingRequests;
					singularSuccessString = Resources.Strings.OneARApproved;
					pluralSuccessString = Resources.Strings.SomeARApprovedTemplate;
					break;
					
				case ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_DENIED:
					processRequestHandle = DenyRequest;
					statusMessage = Resources.Strings.DenyingRequests;
					singularSuccessString = Resources.Strings.OneARDenied;
					pluralSuccessString = Resources.Strings.SomeARDeniedTemplate;
					break;
				
				case ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_CANCELED:
					processRequestHandle = CancelRequest;
					statusMessage = Resources.Strings.CancellingRequests;
					singularSuccessString = Resources.Strings.OneARCancelled;
					pluralSuccessString = Resources.Strings.SomeARCancelledTemplate;
					break;

				default:
					throw new ArgumentOutOfRangeException("newState");
			}
		}

		public override bool ContinueIfOperationLeft
		{
			get { return true; }
		}

		public override string StatusMessage
		{
			get { return this.statusMessage; }
		}
		
		public override ICollection<string> GetRequiredFieldNames()
		{
			return requiredFieldNames;
		}

		public override void ProcessRow(GridViewRowDataItem rowDataItem)
		{
			if (rowDataItem == null)
			{
				throw new ArgumentNullException("rowDataItem");
			}

			DirectoryGridViewRowDataItem directoryRowItem = rowDataItem as DirectoryGridViewRowDataItem;
			// Rows without directory info are skipped without adding a result, so they don't count
			// toward the totals in DisplayOperationResults.
			if (directoryRowItem == null)
			{ // * In case no directory object information is available for this row
				return;
			}

			// The row name is the fallback description used in messages when the request can't be
			// bound or its own description can't be read.
			string operationDescription = directoryRowItem.Name;
			try
			{
				IAdmApprovalRequest request = AdmObjectFactory.GetObject<IAdmApprovalRequest>(directoryRowItem.Key, this.View.Context);

				try
				{
					operationDescription = request.DescriptionOfOperationToApprove;
				}
				catch (COMException comExc)
				{
					// One specific COM error code while reading the description is tolerated and
					// keeps the row name. Any other COM error reaches the outer catch and becomes
					// an Error result for this row.
					if (comExc.ErrorCode != unchecked((int)0x8000500D))
					{ // * Ignore only this error
						throw;
					}
				}

				// Runs the approve, deny or cancel handler chosen in the constructor.
				processRequestHandle(request, this.reason);
				string message = String.Format(
					CultureInfo.CurrentCulture,
					Resources.Strings.ApprovalRequestProcessedTemplate,
					operationDescription
				);
				message = FormattedMessageUtils.EnsureAccuracy(message);

				// The result's type comes from the last operation info, while its text is replaced
				// by the formatted message.
				OperationResult result = OperationResult.CreateSuccessOperationResult(AdsiHelper.GetLastOperationInfo(request));
				result.ResultMessage = message;
				this.OperationResults.Add(result);
			}
			catch (COMException comExc)
			{
				// A COMException from binding, reading the description or the handler lands here.
				// Other exception types are not caught and propagate out of ProcessRow.
				string message = String.Format(
					CultureInfo.CurrentCulture,
					Resources.Strings.FailedToProcessApprovalRequestTemplate,
					operationDescription
				);
				message = FormattedMessageUtils.EnsureAccuracy(message);
				OperationResult result = new OperationResult(null, message, OperationResultType.Error);
				result.InnerMessages.Add(new Message(comExc));
				this.OperationResults.Add(result);
			}
		}

		public override object Finish()
		{
			// base.Finish calls the overridden DisplayOperationResults below. The saved search
			// cookie and filter are cleared only after the results are shown.
			base.Finish();

			// Reset search data
			IApprovalRequestGridView view = (IApprovalRequestGridView)this.View;
			view.SaveSearchCookie(null);
			view.SaveSearchFilter(null);

			return null;
		}

		protected override void DisplayOperationResults()
		{
			if (this.OperationResults.Count == 0)
			{
				return;
			}

			// Counts every result whose type is not Success, not only the Error results built in
			// the catch branch.
			int failed = 0;
			foreach (OperationResult result in this.OperationResults)
			{
				if (result.ResultType != OperationResultType.Success)
				{
					failed++;
				}
			}

			// Show help message with success
			if (failed == 0)
			{
				// For example, three successful rows give pluralSuccessString formatted with 3,
				// while a single one uses the fixed singular text.
				string message;
				if (this.OperationResults.Count == 1)
				{
					message = this.singularSuccessString;
				}
				else
				{
					message = String.Format(
						CultureInfo.CurrentCulture,
						this.pluralSuccessString,
						this.OperationResults.Count
					);
				}
				OperationResult summary = new OperationResult(message, OperationResultType.Success);
				this.View.Page.DisplayResult(summary);
				return;
			}

			// Only one failed
			if (failed == 1)
			{
				if (this.OperationResults.Count == 1)
				{
					// When the only row failed, its message is replaced by a generic failure text,
					// and its inner messages stay attached.
					this.OperationResults[0].ResultMessage = Resources.Strings.FailedToProcessTheApprovalRequest;
					this.View.Page.DisplayResult(this.OperationResults[0]);
				}
				else
				{
					// With one failure among several rows, all results are shown as a batch under
					// a singular failure heading.
					BatchOperationResult singleResult = new BatchOperationResult(OperationResults);
					singleResult.Result = Resources.Strings.FailedToProcessApprovalRequest;
					this.View.Page.DisplayResult(singleResult);
				}

				return;
			}

			// With two or more failures, for example 2 of 5, the template is formatted with 2 and
			// the batch lists all five results.
			BatchOperationResult batchResult = new BatchOperationResult(OperationResults);
			batchResult.Result = String.Format(
				CultureInfo.CurrentCulture,
				Resources.Strings.FailedToProcessApprovalRequestsTemplate,
				failed
			);
			this.View.Page.DisplayResult(batchResult);
		}

		private static void ApproveRequest(IAdmApprovalRequest request, string argument)
		{
			request.Approve();
		}

		private static void DenyRequest(IAdmApprovalRequest request, string argument)
		{
			request.Deny(argument);
		}

		private static void CancelRequest(IAdmApprovalRequest request, string argument)
		{
			request.Cancel(argument);
		}

		private delegate void ProcessRequestHandle(IAdmApprovalRequest request, string argument);
	}
}
