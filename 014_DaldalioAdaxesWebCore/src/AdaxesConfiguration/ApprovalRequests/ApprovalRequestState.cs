namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests
{
    /// <summary>
    /// Represents the approval request state.
    /// </summary>
    public enum ApprovalRequestState
    {
        /// <summary>
        /// Pending approval.
        /// </summary>
        Pending = 0,

        /// <summary>
        /// Approved.
        /// </summary>
        Approved = 1,

        /// <summary>
        /// Declined.
        /// </summary>
        Denied = 2,

        /// <summary>
        /// Canceled.
        /// </summary>
        Cancelled = 3
    }
}
