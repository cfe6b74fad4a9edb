using System;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;

/// <summary>
/// Represents general information about a report overview.
/// </summary>
public class ReportOverviewInfo
{
    /// <summary>
    /// Fields are readonly, so an instance cannot change after construction.
    /// </summary>
    private readonly Guid id;
    private readonly string name;
    private readonly int mainReportsCount;
    private readonly int sidebarReportsCount;
    private readonly int relatedReportsCount;

    /// <summary>
    /// Initializes a new instance of the <see cref="ReportOverviewInfo"/> class.
    /// </summary>
    /// <param name="id">ID of the report overview.</param>
    /// <param name="name">Name of the report overview.</param>
    /// <param name="mainReportsCount">The number of main reports.</param>
    /// <param name="sidebarReportsCount">The number of sidebar reports.</param>
    /// <param name="relatedReportsCount">The number of related reports.</param>
    public ReportOverviewInfo(Guid id, string name, int mainReportsCount, int sidebarReportsCount,
        int relatedReportsCount)
    {
        // Nothing here checks the counts or name, so negative counts and a null name are stored as
        // given.
        this.id = id;
        this.name = name;
        this.mainReportsCount = mainReportsCount;
        this.sidebarReportsCount = sidebarReportsCount;
        this.relatedReportsCount = relatedReportsCount;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ReportOverviewInfo"/> class.
    /// </summary>
    /// <param name="id">ID of the report overview.</param>
    /// <param name="name">Name of the report overview.</param>
    public ReportOverviewInfo(Guid id, string name)
    {
        // With this constructor all three counts stay 0, so callers cannot tell an overview with
        // no reports from one whose counts were not loaded.
        this.id = id;
        this.name = name;
    }

    /// <summary>
    /// Gets ID of the report overview.
    /// </summary>
    public Guid Id
    {
        get { return id; }
    }

    /// <summary>
    /// Gets name of the report overview.
    /// </summary>
    public string Name
    {
        get { return name; }
    }

    /// <summary>
    /// Gets the number of main reports.
    /// </summary>
    public int MainReportsCount
    {
        get { return mainReportsCount; }
    }

    /// <summary>
    /// Gets the number of sidebar reports.
    /// </summary>
    public int SidebarReportsCount
    {
        get { return sidebarReportsCount; }
    }

    /// <summary>
    /// Gets the number of related reports.
    /// </summary>
    public int RelatedReportsCount
    {
        get { return relatedReportsCount; }
    }
}
