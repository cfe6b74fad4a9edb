namespace Daldalio.Adaxes.Web.ApprovalRequests.UserControls {
	/// <summary>
	/// Represents the type of approval requests grid view.
	/// </summary>
	public enum ApprovalRequestGridType {
		/// <summary>
		/// Approval requests that can be processed by the authenticated user.
		/// </summary>
		Approvals,

		/// <summary>
		/// Approval requests that are requested by the authenticated user.
		/// </summary>
		Requests
	}
}
