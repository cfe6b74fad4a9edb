using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;

/// <summary>
/// Represents an individual report overview item.
/// </summary>
public class ReportOverviewItemInfo
{
    private readonly int itemIndex;
    private readonly ReportInfoDto reportInfo;
    private readonly string customTitle;
    private readonly ReportChartInfo chartInfo;
    private readonly ReportArgumentsDto reportArguments;
    private readonly ReportInfoDto[] relatedReports;

    /// <summary>
    /// Initializes a new instance of the <see cref="ReportOverviewItemInfo"/> class.
    /// </summary>
    /// <param name="itemIndex">The zero-based index of the current item.</param>
    /// <param name="reportInfo">The report that the item refers to.</param>
    /// <param name="customTitle">Custom title of the report overview item. Can be null.</param>
    /// <param name="chartInfo">Chart configuration of the report overview item. Can be null.</param>
    /// <param name="reportArguments">The report configuration of the parameters, the item will be generated with.</param>
    /// <param name="relatedReports">Information about related reports. Can be null.</param>
    public ReportOverviewItemInfo(int itemIndex, ReportInfoDto reportInfo, string customTitle,
        ReportChartInfo chartInfo, ReportArgumentsDto reportArguments, ReportInfoDto[] relatedReports)
    {
        // The index is zero-based, so 0 is valid and only negative values are rejected.
        if (itemIndex < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(itemIndex));
        }

        // Only reportInfo is required. Title, chart and arguments may be null, and the item falls
        // back to the report name and a top-records list.
        ExceptionHelper.ThrowIfNull(reportInfo, nameof(reportInfo));

        this.itemIndex = itemIndex;
        this.reportInfo = reportInfo;
        this.customTitle = customTitle;
        this.chartInfo = chartInfo;
        this.reportArguments = reportArguments;
        // Null related reports become an empty array, so RelatedReports never returns null and
        // callers can enumerate it without a check.
        this.relatedReports = relatedReports ?? Array.Empty<ReportInfoDto>();
    }

    /// <summary>
    /// Gets the zero-based index of the current item.
    /// </summary>
    public int ItemIndex
    {
        get { return itemIndex; }
    }

    /// <summary>
    /// Gets the report that the item refers to.
    /// </summary>
    public ReportInfoDto ReportInfo
    {
        get { return reportInfo; }
    }

    /// <summary>
    /// Gets custom title of the report overview item. Can be <see langword="null"/>.
    /// </summary>
    /// <remarks>
    /// If <see cref="CustomTitle"/> is <see langword="null"/>, the name of the report is used as the item title.
    /// </remarks>
    public string CustomTitle
    {
        get { return customTitle; }
    }

    /// <summary>
    /// Gets chart configuration of the report overview item. Can be <see langword="null"/>.
    /// <para>
    /// If <see cref="ChartInfo"/> is <see langword="null"/>, the item is shown as a list of  top 10 records.
    /// </para>
    /// </summary>
    public ReportChartInfo ChartInfo
    {
        get { return chartInfo; }
    }

    /// <summary>
    /// Gets the report configuration of the parameters, the item will be generated with.
    /// </summary>
    public ReportArgumentsDto ReportArguments
    {
        get { return reportArguments; }
    }

    /// <summary>
    /// Gets the information about related reports. Can be empty.
    /// </summary>
    public IReadOnlyList<ReportInfoDto> RelatedReports
    {
        // The array is exposed as IReadOnlyList, but a caller can still cast it back and change
        // the shared array.
        get { return relatedReports; }
    }
}
