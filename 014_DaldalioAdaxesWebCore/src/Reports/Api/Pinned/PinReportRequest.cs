/*
 * Pins a report, passing an optional display name and optional arguments unchanged to the report's
 * Pin call.
 */
using System;
using System.ComponentModel.DataAnnotations;
using MediatR;
using Daldalio.Adaxes.Models.WebApp;

namespace Daldalio.Adaxes.Web.Core.Reports.Api.Pinned
{
    public class PinReportRequest : IRequest
    {
        [Required]
        public Guid ReportId { get; set; }
        public string? DisplayName { get; set; }
        public ReportArgumentsDto? Arguments { get; set; }
    }
}
