using System;
using Daldalio.Adaxes.Models.WebApp;

namespace Daldalio.Adaxes.Web.Core.Export.Dto
{
	/// <summary>
	/// Exports a report generated with the given arguments.
	/// </summary>
	public class ExportDataReportDto : ExportDataDto
	{
		public Guid ReportId { get; set; }

		public ReportArgumentsDto ReportArgs { get; set; }
	}
}
