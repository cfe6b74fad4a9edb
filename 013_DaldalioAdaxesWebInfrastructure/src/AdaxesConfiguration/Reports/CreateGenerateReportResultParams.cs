/*
 * Holds the report ID, raw arguments, list-items holder and optional chart that
 * GenerateReportResult copies in its constructor.
 */
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Infrastructure.ListItems;
using System;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.Reports;

public class CreateGenerateReportResultParams
{
    private readonly Guid reportId;
    private readonly IAdmReportArguments reportArguments;
    private readonly AdmListItemsSyncHolder listItemsHolder;
    private readonly IReportChart chart;

    /// <summary>
    /// Only the arguments and the holder are checked: reportId may be Guid.Empty, and chart may be
    /// null, which GenerateReportResult.GetChartData treats as "no chart, count items only".
    /// </summary>
    public CreateGenerateReportResultParams(Guid reportId, IAdmReportArguments reportArguments,
        AdmListItemsSyncHolder listItemsHolder, IReportChart chart)
    {
        // These checks fail here, before any result object is built.
        if (reportArguments == null) throw new ArgumentNullException(nameof(reportArguments));
        if (listItemsHolder == null) throw new ArgumentNullException(nameof(listItemsHolder));

        this.reportId = reportId;
        this.reportArguments = reportArguments;
        this.listItemsHolder = listItemsHolder;
        this.chart = chart;
    }

    public Guid ReportId => reportId;
    public IAdmReportArguments ReportArguments => reportArguments;
    public AdmListItemsSyncHolder ListItemsHolder => listItemsHolder;
    public IReportChart Chart => chart;
}
