using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Web.Core.Utils;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports
{
	/// <summary>
	/// Lookups of reports under the reports container.
	/// </summary>
	public interface IReportQueries
	{
		IDirectoryChangesTracker GetReportsChangesTracker();

		IDictionary<Guid, ReportInfoDto> GetReports(ICollection<Guid> reportIds, FetchReportInfoOptions fetchInfoOptions);

		/// <summary>
		/// The flags let callers hide reports the user may not open and ones that are disabled.
		/// </summary>
		ReportItemsGroup<ReportInfoDto> GetReportsTree(bool skipDenied, bool skipDisabled, FetchReportInfoOptions fetchInfoOptions);

		IReport GetReport(Guid reportId);
	}
}
