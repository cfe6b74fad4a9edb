namespace Daldalio.Adaxes.Web.App.ApprovalRequests.Controllers
{
	/// <summary>
	/// Defines a model for Approval Request counters.
	/// </summary>
	public class ApprovalRequestsCounterModel
	{
		/// <summary>
		/// Pending requests counter.
		/// </summary>
		private readonly int pendingRequestsCount;

		/// <summary>
		/// Pending approval requests counter.
		/// </summary>
		private readonly int pendingApprovalsCount;

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="ApprovalRequestsCounterModel"/> class.
		/// </summary>
		/// <param name="pendingRequestsCount">
		/// Pending requests counter.
		/// </param>
		/// <param name="pendingApprovalsCount">
		/// Pending approval requests counter.
		/// </param>
		public ApprovalRequestsCounterModel(int pendingRequestsCount, int pendingApprovalsCount)
		{
			// Both counts are stored as given with no range check, so negative or zero values pass
			// through unchanged.
			this.pendingRequestsCount = pendingRequestsCount;
			// Pending approvals are kept separately from pending requests; the two counts are not
			// summed or compared here.
			this.pendingApprovalsCount = pendingApprovalsCount;
		}

		/// <summary>
		/// Gets a pending requests counter.
		/// </summary>
		public int PendingRequestsCount => this.pendingRequestsCount;

		/// <summary>
		/// Gets a pending approval requests counter.
		/// </summary>
		public int PendingApprovalsCount => this.pendingApprovalsCount;
	}
}
