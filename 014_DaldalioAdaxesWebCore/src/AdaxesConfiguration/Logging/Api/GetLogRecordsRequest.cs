using System;
using System.ComponentModel.DataAnnotations;
using MediatR;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Logging.Dto;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Logging.Api;

/// <summary>
/// Represents a request of multiple log records.
/// </summary>
public class GetLogRecordsRequest : IRequest<LogRecordDto[]>
{
    /// <summary>
    /// Gets or sets the GUIDs of the log records.
    /// </summary>
    [Required]
    public Guid[] Ids { get; set; }
}
