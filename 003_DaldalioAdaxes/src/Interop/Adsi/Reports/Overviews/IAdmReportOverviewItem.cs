/*
 * One entry on an overview page: which report to run, with what arguments and custom title,
 * whether to show it as a chart or a total count, and which reports are linked from it.
 */
namespace Daldalio.Adaxes.Interop.Adsi.Reports.Overviews
{
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    [Guid("0EFB1F35-BBCE-48B0-9437-6140048FEAE5")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmReportOverviewItem
    {
        IAdmReport Report { get; set; }
        string CustomTitle { get; set; }
        ADM_REPORTOVERVIEWITEMTYPE_ENUM Type { get; set; }
        IAdmReportArguments ReportArguments { get; set; }
        IAdmReport[] RelatedReports { get; set; }
    }
}
