/*
 * Describes a report overview page: a named set of items in main, sidebar and related groups that
 * can be disabled, plus the categories it belongs to. Category data is exposed three ways: as
 * objects, IDs and GUIDs. Building goes through CreateBuilder, and item builders report progress
 * with the status enum declared here. Each item is shown either as a chart or as a total count.
 */
namespace Daldalio.Adaxes.Interop.Adsi.Reports.Overviews
{
    using System;
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    public enum ADM_BUILDREPORTOVERVIEWITEMSTATUS_ENUM
    {
        ADM_BUILDREPORTOVERVIEWITEMSTATUS_NOTSTARTED,
        ADM_BUILDREPORTOVERVIEWITEMSTATUS_PENDING,
        ADM_BUILDREPORTOVERVIEWITEMSTATUS_COMPLETED,
        ADM_BUILDREPORTOVERVIEWITEMSTATUS_CANCELLED
    }

    [ComVisible(true)]
    public enum ADM_REPORTOVERVIEWITEMTYPE_ENUM
    {
        ADM_REPORTOVERVIEWITEMTYPE_CHART,
        ADM_REPORTOVERVIEWITEMTYPE_TOTALCOUNT
    }

    [ComVisible(true)]
    [Guid("908E4EA4-D215-4745-823B-2B88034AAADB")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmReportOverview : IAdmTop, IADs
    {
        string OverviewName { get; set; }
        string OverviewId { get; }
        IAdmReportOverviewItem[] MainReports { get; set; }
        IAdmReportOverviewItem[] SidebarReports { get; set; }
        IAdmReportOverviewItem[] RelatedReports { get; set; }
        bool Disabled { get; set; }
        IAdmReportCategory[] Categories { get; }
        string[] CategoryIDs { get; }
        string[] CategoryGuids { get; }

        /// <summary>
        /// Returns a separate builder object, so running a build is kept apart from the overview's
        /// stored definition.
        /// </summary>
        IAdmReportOverviewBuilder CreateBuilder();
    }
}
