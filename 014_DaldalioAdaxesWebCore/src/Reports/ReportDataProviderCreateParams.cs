using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Models.Common;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.Export.Dto;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders;

namespace Daldalio.Adaxes.Web.Core.Reports;

/// <summary>
/// Contains parameters for the instance of the <see cref="ReportListViewDataProvider"/> class.
/// </summary>
public class ReportDataProviderCreateParams : ListViewDataProviderCreateParams
{
    /// <summary>
    /// Gets the configuration item for the report for "generate" command.
    /// </summary>
    public IGenerateReportResult GenerateReportResult { get; }

    /// <summary>
    /// Gets the report data overrides.
    /// </summary>
    public ReportColumns ReportColumns { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="ReportDataProviderCreateParams"/> class.
    /// </summary>
    /// <param name="generateReportResult">The configuration item for the report for "generate" command.</param>
    /// <param name="reportColumns">The report data overrides.</param>
    public ReportDataProviderCreateParams(IGenerateReportResult generateReportResult, ReportColumns reportColumns)
    {
        ExceptionHelper.ThrowIfNull(generateReportResult, nameof(generateReportResult));
        ExceptionHelper.ThrowIfNull(reportColumns, nameof(reportColumns));

        GenerateReportResult = generateReportResult;
        ReportColumns = reportColumns;
    }

    // <inheritdoc/>
    [SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily",
        Justification = "Prevent using of implicit ReportListViewDataProviderContext conversion."
    )]
    public override IListItems GetListItems(ListViewDataProviderContext context)
    {
        ExceptionHelper.ThrowIfNull(context, nameof(context));
        var reportDataProviderContext = (ReportListViewDataProviderContext)context;
        return reportDataProviderContext.ListItemsCreator(GenerateReportResult);
    }
}
