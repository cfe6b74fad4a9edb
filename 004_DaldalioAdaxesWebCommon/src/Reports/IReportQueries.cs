/*
 * Reads reports: a tree with switches to skip denied or disabled entries, a dictionary of report
 * info keyed by the requested Guids, a single report wrapper, and a changes tracker for reports.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Common.Directory;

namespace Daldalio.Adaxes.Web.Common.Reports
{
    public interface IReportQueries
    {
        IDirectoryChangesTracker GetReportsChangesTracker();

        IDictionary<Guid, ReportInfo> GetReports(
            ICollection<Guid> reportIds,
            FetchReportInfoOptions fetchInfoOptions);

        ReportItemsGroup<ReportInfo> GetReportsTree(
            bool skipDenied,
            bool skipDisabled,
            FetchReportInfoOptions fetchInfoOptions);

        IAdmReportWrapper GetReport(Guid reportId);
    }
}
