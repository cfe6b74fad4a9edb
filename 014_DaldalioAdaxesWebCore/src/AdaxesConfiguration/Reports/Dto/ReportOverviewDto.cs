using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Dto
{
    /// <summary>
    /// Represents a report overview.
    /// </summary>
    public class ReportOverviewDto : DirectoryObjectDto
    {
        /// <summary>
        /// Creates a new instance of the <see cref="ReportOverviewDto"/> class.
        /// </summary>
        public ReportOverviewDto(Guid guid, string dn)
            : base(guid, dn, "adm-ReportOverview", DirectoryObjectTypeCode.ReportOverview)
        {
        }
    }
}
