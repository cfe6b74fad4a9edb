/*
 * Pairs a generated report's chart data with the operation log messages produced during
 * generation.
 */
using Daldalio.Adaxes.Models.OperationExecution;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using System;

namespace Daldalio.Adaxes.Web.Core.Reports.Dto
{
    public class GenerateReportResultDto
    {
        public GenerateReportResultDto(ReportChartData chartData, OperationResultMessageDto[] log)
        {
            this.ChartData = chartData;
            // A null log becomes an empty array, so readers can enumerate Log right after
            // construction.
            this.Log = log ?? Array.Empty<OperationResultMessageDto>();
        }

        
        public ReportChartData ChartData { get; set; }


        public OperationResultMessageDto[] Log { get; set; }
    }
}
