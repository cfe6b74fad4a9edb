/*
 * Asks whether a report is pinned; the handler answers true or false.
 */
using System;
using System.ComponentModel.DataAnnotations;
using MediatR;

namespace Daldalio.Adaxes.Web.Core.Reports.Api.Pinned
{
    public class IsReportPinnedRequest : IRequest<bool>
    {
        [Required]
        public Guid ReportId { get; set; }
    }

}
