namespace Daldalio.Adaxes.Web.Core.ApprovalRequests.Dto
{
  /// <summary>
  /// Number of pending approval requests and approvals of current user.
  /// </summary>
  public class ApprovalCountDto
  {
    /// <summary>
    /// <para>
    /// Gets or sets the number of pending requests.
    /// </para>
    /// </summary>
    public int Requests { get; set; }

    /// <summary>
    /// <para>
    /// Gets or sets the number of pending approvals.
    /// </para>
    /// </summary>
    public int Approvals { get; set; }
  }
}
