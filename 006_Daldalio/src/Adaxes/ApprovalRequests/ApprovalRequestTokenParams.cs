/*
 * Immutable pair of approver GUID and request GUID. Build reads it to make a token, and Parse
 * returns it after decoding one.
 */
using System;

namespace Daldalio.Adaxes.ApprovalRequests
{
  /// <summary>
  /// Represents the approval request token parameters.
  /// </summary>
  internal class ApprovalRequestTokenParams
  {
    public ApprovalRequestTokenParams(Guid approverGuid, Guid requestGuid)
    {
      this.approverGuid = approverGuid;
      this.requestGuid = requestGuid;
    }

    public Guid ApproverGuid
    {
      get { return approverGuid; }
    }

    public Guid RequestGuid
    {
      get { return requestGuid; }
    }

    private readonly Guid approverGuid;
    private readonly Guid requestGuid;
  }
}
