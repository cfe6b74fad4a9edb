using MediatR;

namespace Daldalio.Adaxes.Web.Core.ApprovalRequests.Api;

using System;

/// <summary>
/// Represents a request to cancel an approval request.
/// </summary>
public class CancelApprovalRequestRequest : IRequest
{
    /// <summary>
    /// Gets or sets the id of the request to cancel.
    /// </summary>
    public Guid Id { get; set; }

    /// <summary>
    /// Gets or sets reason of cancelling.
    /// </summary>
    public string Reason { get; set; }
}
