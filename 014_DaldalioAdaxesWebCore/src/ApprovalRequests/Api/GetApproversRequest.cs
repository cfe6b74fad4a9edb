using MediatR;
using Daldalio.Adaxes.Web.Core.ApprovalRequests.Dto;
using Daldalio.Adaxes.Web.Core.Directory;
using System;
using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Web.Core.ApprovalRequests.Api;

/// <summary>
/// Represents a request for approval requests approvers.
/// </summary>
public class GetApproversRequest : IRequest<ApprovalRequestApproversDto>
{
    /// <summary>
    /// Gets or sets the object guid.
    /// </summary>
    [Required]
    public Guid Id { get; set; }

    /// <summary>
    /// Gets or sets the list of directory object properties to retrieve.
    /// </summary>
    public CommaSeparatedStringCollection Properties { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether to retrieve photo thumbnails.
    /// </summary>
    public bool ThumbnailPhoto { get; set; }
}
