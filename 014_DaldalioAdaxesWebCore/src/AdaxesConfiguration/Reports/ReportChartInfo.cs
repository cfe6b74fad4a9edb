/*
 * Describes how a report chart is drawn. The base type holds the chart type, an integer color and
 * whether to show the total count. One subclass adds per-item settings, and another adds settings
 * for a top-records chart. All values are set in constructors and read only through getters. The
 * JsonDerivedType attributes let System.Text.Json serialize an instance held in a ReportChartInfo
 * reference with its runtime type's properties and a type discriminator.
 */
using System.Text.Json.Serialization;
using Sft = Daldalio.Adaxes.Interop.Adsi.Reports;
using Soft = Daldalio.Adaxes.Models.WebApp;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;

/// <summary>
/// Each registered type, the base included, writes its quoted string as the discriminator. For
/// example, a ReportChartTopRecordsInfo serialized as ReportChartInfo carries
/// "ReportChartTopRecordsInfo" along with its column and record-count properties. Without these
/// attributes, only the base properties would be written.
/// </summary>
[JsonDerivedType(typeof(ReportChartInfo), "ReportChartInfo")]
[JsonDerivedType(typeof(ReportChartMultiItemInfo), "ReportChartMultiItemInfo")]
[JsonDerivedType(typeof(ReportChartTopRecordsInfo), "ReportChartTopRecordsInfo")]
public class ReportChartInfo
{
    private readonly Sft.ADM_REPORTCHARTTYPE_ENUM type;
    private readonly int color;
    private readonly bool displayTotalCount;

    public ReportChartInfo(Sft.ADM_REPORTCHARTTYPE_ENUM type, int color, bool displayTotalCount)
    {
        this.type = type;
        this.color = color;
        this.displayTotalCount = displayTotalCount;
    }

    public Sft.ADM_REPORTCHARTTYPE_ENUM Type
    {
        get { return this.type; }
    }

    public int Color
    {
        get { return this.color; }
    }

    public bool DisplayTotalCount
    {
        get { return this.displayTotalCount; }
    }
}

/// <summary>
/// Settings for one item of a multi-item chart: its label, tooltip and color, plus a linked report
/// and the arguments for it.
/// </summary>
public class ReportChartItemInfo
{
    private readonly string label;
    private readonly string tooltip;
    private readonly int color;
    private readonly Soft.ReportInfoDto linkedReport;
    private readonly Soft.ReportArgumentsDto linkedReportArguments;

    public ReportChartItemInfo(string label, string tooltip, int color, Soft.ReportInfoDto linkedReport, Soft.ReportArgumentsDto linkedReportArguments)
    {
        this.label = label;
        this.tooltip = tooltip;
        this.color = color;
        this.linkedReport = linkedReport;
        this.linkedReportArguments = linkedReportArguments;
    }

    public string Label
    {
        get { return this.label; }
    }

    public string Tooltip
    {
        get { return this.tooltip; }
    }

    public int Color
    {
        get { return this.color; }
    }

    public Soft.ReportInfoDto LinkedReport
    {
        get { return this.linkedReport; }
    }

    public Soft.ReportArgumentsDto LinkedReportArguments
    {
        get { return this.linkedReportArguments; }
    }
}

/// <summary>
/// Chart whose items are listed in the Items array in the order given. The array is stored as
/// passed, so changes to it show through Items.
/// </summary>
public class ReportChartMultiItemInfo : ReportChartInfo
{
    private readonly ReportChartItemInfo[] items;

    public ReportChartMultiItemInfo(
        Sft.ADM_REPORTCHARTTYPE_ENUM type,
        int color,
        bool displayTotalCount,
        ReportChartItemInfo[] items)
        : base(type, color, displayTotalCount)
    {
        this.items = items;
    }

    public ReportChartItemInfo[] Items
    {
        get { return this.items; }
    }
}

public class ReportChartTopRecordsInfo : ReportChartInfo
{
    private readonly ReportTopRecordsColumnInfo firstColumn;
    private readonly ReportTopRecordsColumnInfo sortByColumn;
    /// <summary>
    /// Record count for the chart, stored as given with no range check.
    /// </summary>
    private readonly int numberOfRecords;

    public ReportChartTopRecordsInfo(
        Sft.ADM_REPORTCHARTTYPE_ENUM type,
        int color,
        bool displayTotalCount,
        ReportTopRecordsColumnInfo firstColumn,
        ReportTopRecordsColumnInfo sortByColumn,
        int numberOfRecords)
        : base(type, color, displayTotalCount)
    {
        this.firstColumn = firstColumn;
        this.sortByColumn = sortByColumn;

        this.numberOfRecords = numberOfRecords;
    }

    public ReportTopRecordsColumnInfo FirstColumn
    {
        get { return this.firstColumn; }
    }

    public ReportTopRecordsColumnInfo SortByColumn
    {
        get { return this.sortByColumn; }
    }

    public int NumberOfRecords
    {
        get { return this.numberOfRecords; }
    }
}
