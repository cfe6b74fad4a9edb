/*
 * Report list-view parameters. ReportListViewDataProviderFactory uses GenerationId first, and only
 * when it is absent does it generate a new result from ReportId and ReportArgs.
 */
using System;

using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders.Dto;

namespace Daldalio.Adaxes.Web.Core.Reports.Dto
{
    public class ReportDataProviderParamsDto : ListViewDataProviderParamsDto
    {
        public const string TypeName = "Report";


        public Guid? GenerationId { get; set; }


        public Guid? ReportId { get; set; }


        public ReportArgumentsDto ReportArgs { get; set; }
    }
}
