using MediatR;

namespace Daldalio.Adaxes.Web.Core.ApprovalRequests.Api;

using System;
using System.ComponentModel.DataAnnotations;

/// <summary>
/// Represents a request to determine if a given operation needs to be approved.
/// </summary>
public class CanModifyApprovalRequestActionRequest : IRequest<bool>
{
    /// <summary>
    /// Gets or sets the id of the approval request.
    /// </summary>
    [Required]
    public Guid Id { get; set; }

    /// <summary>
    /// Gets or sets the relative (lDAPDisplayName) name of the directory property to modify.
    /// </summary>
    [Required]
    public string Property { get; set; }

    /// <summary>
    /// Gets or sets the modify operation mask.
    /// </summary>
    public int? Mask { get; set; }
}
