/*
 * A scheduled task that runs reports. It adds the collection of scheduled reports and a
 * self-scheduling switch to the general scheduled-task contract. CreateReportData makes the
 * entries that describe each report to deliver.
 */
namespace Daldalio.Adaxes.Interop.Adsi.Reports.Schedule
{
    using System.Runtime.InteropServices;
    using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
    using Daldalio.Adaxes.Interop.Adsi.ScheduledTasks;

    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("C1D7BEBF-3581-4421-820B-299DE726E797")]
    public interface IAdmReportScheduledTask : IAdmScheduledTask, IAdmBusinessRule, IAdmTop, IADs
    {
        IAdmCollection ScheduledReports { get; }

        bool AllowForSelfScheduling { get; set; }

        IAdmScheduledReportData CreateReportData();
    }
}
