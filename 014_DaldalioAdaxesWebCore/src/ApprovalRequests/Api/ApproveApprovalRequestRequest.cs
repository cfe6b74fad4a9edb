using MediatR;

namespace Daldalio.Adaxes.Web.Core.ApprovalRequests.Api;

using System;

/// <summary>
/// Represents a request to approve an approval request.
/// </summary>
public class ApproveApprovalRequestRequest : IRequest
{
    /// <summary>
    /// Gets or sets the id of the request to approve.
    /// </summary>
    public Guid Id { get; set; }

    /// <summary>
    /// Gets or sets reason of approving.
    /// </summary>
    public string Reason { get; set; }
}
