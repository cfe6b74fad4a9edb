/*
 * Holds one report schedule entry: the report, a custom title, the output document and the
 * delivery settings. It round-trips through a schedule DTO. CreateDocument builds a document of
 * the requested type, separately from the settable Document property.
 */
using Microsoft.Extensions.Logging;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Documents;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Dto;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Export;
using Daldalio.Adaxes.Web.Core.Utils;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports
{
	public interface IScheduledReportData
	{
		string Id { get; }
		string CustomTitle { get; set; }
		IReport Report { get; set; }
		bool SelfScheduled { get; }

		IReportDocument Document { get; set; }
		ReportDeliveryDto Delivery { get; set; }

		void FromDto(ReportScheduleDataDto dto);
		ReportScheduleDataDto ToDto();

		IReportDocument CreateDocument(DocumentType docType);
	}
}
