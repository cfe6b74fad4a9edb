/*
 * Carries the approval request identifier as list view data provider parameters for the approvers
 * list.
 */
using System;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders;

namespace Daldalio.Adaxes.Web.App.ApprovalRequests {

	public class ApprovalRequestApproversListViewDataProviderParams : ListViewDataProviderParams {

		public const string TypeName = "ApprovalRequestApprovers";

		/// <summary>
		/// Stays Guid.Empty until ApprovalRequestId is set.
		/// </summary>
		private Guid approvalRequestId;

		public Guid ApprovalRequestId {
			get => approvalRequestId;
			set => approvalRequestId = value;
		}
	}
}
