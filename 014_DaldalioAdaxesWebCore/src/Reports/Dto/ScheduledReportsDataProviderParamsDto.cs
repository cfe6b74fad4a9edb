/*
 * Parameter type that selects the scheduled-reports list provider. It adds only a type-name
 * constant.
 */
using Daldalio.Adaxes.Web.Core.ListView.Api;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders.Dto;

namespace Daldalio.Adaxes.Web.Core.Reports.Dto
{
    public class ScheduledReportsDataProviderParamsDto : ListViewDataProviderParamsDto
    {
        public const string TypeName = "MyScheduledReports";
    }
}
