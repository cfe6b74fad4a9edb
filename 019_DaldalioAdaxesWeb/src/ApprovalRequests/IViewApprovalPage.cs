/*
 * View contract for a page showing one approval request, identified by ApprovalRequestId. It
 * toggles its approve/deny, request and cancel panels, can reload, and receives the requestor,
 * processor, request date, operation description and denial or cancellation reason from its
 * caller.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;

namespace Daldalio.Adaxes.Web.ApprovalRequests
{
	public interface IViewApprovalPage : ISkeletonView
	{
		string ApprovalRequestId { get; }

		bool DisplayApproveDenyPanel { get; set; }
		bool DisplayApprovalRequestPanel { get; set; }
		bool DisplayCancelPanel { get; set; }

		void Reload();
		void SetDenialCancellationReason(string reason);
		void SetRequestorInfo(ApprovalRequestUserInfo userInfo);
		void SetOperationDescription(string descriptionXml,
			string description, ADM_APPROVALSTATE_ENUM state);
		void SetRequestProcessorInfo(ApprovalRequestUserInfo userInfo);
		void SetRequestDate(DateTime date);
	}
}
