using MediatR;

namespace Daldalio.Adaxes.Web.Core.ApprovalRequests.Api;

using System;

/// <summary>
/// Represents a request to deny an approval request.
/// </summary>
public class DenyApprovalRequestRequest : IRequest
{
    /// <summary>
    /// Gets or sets the id of the request to deny.
    /// </summary>
    public Guid Id { get; set; }

    /// <summary>
    /// Gets or sets reason of denying.
    /// </summary>
    public string Reason { get; set; }
}
