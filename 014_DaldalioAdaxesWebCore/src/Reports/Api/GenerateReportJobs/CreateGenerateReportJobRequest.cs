using System;
using MediatR;
using Daldalio.Adaxes.Models.WebApp;

namespace Daldalio.Adaxes.Web.Core.Reports.Api.GenerateReportJobs
{
    /// <summary>
    /// Starts a report generation job for a report with the given arguments.
    /// </summary>
    public class CreateGenerateReportJobRequest : IRequest<Guid>
    {
        public Guid ReportId { get; set; }

        public ReportArgumentsDto ReportArgs { get; set; }

        /// <summary>
        /// USN of the last known change according to client.
        /// </summary>
        public int? LastKnownUsnChanged { get; set; }
    }

}
