namespace Daldalio.Adaxes.Web.App.ApprovalRequests
{
    /// <summary>
    /// <see cref="ApprovalRequestsListView"/> has two types:
    /// Approvals (<see cref="Approvals"/>), Requests (<see cref="Requests"/>).
    /// </summary>
    public enum ApprovalRequestsListViewType
    {
        /// <summary>
        /// Approvals type of <see cref="ApprovalRequestsListView"/>.
        /// </summary>
        Approvals,

        /// <summary>
        /// Requests type of <see cref="ApprovalRequestsListView"/>.
        /// </summary>
        Requests,
    }
}
