using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Dto
{
    /// <summary>
    /// Represents a report.
    /// </summary>
    public class ReportDto : DirectoryObjectDto
    {
        /// <summary>
        /// Creates a new instance of the <see cref="ReportDto"/> class.
        /// </summary>
        public ReportDto(Guid guid, string dn)
            : base(guid, dn, "adm-Report", DirectoryObjectTypeCode.Report)
        {
        }
    }
}
