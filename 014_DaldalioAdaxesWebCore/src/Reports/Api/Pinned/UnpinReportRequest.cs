/*
 * Unpins a report; replies with the removed pinned entry, or null when there was none.
 */
using System;
using System.ComponentModel.DataAnnotations;
using MediatR;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Dto;

namespace Daldalio.Adaxes.Web.Core.Reports.Api.Pinned
{
    public class UnpinReportRequest : IRequest<PinnedReportDto?>
    {
        [Required]
        public Guid ReportId { get; set; }
    }
}
