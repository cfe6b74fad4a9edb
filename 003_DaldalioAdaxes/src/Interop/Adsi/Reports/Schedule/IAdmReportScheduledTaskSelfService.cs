namespace Daldalio.Adaxes.Interop.Adsi.Reports.Schedule
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Lets users schedule reports for themselves.
    /// </summary>
    [ComVisible(true)]
    [Guid("4BCEAFEA-FE99-4441-8C88-5234E52E50B2")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmReportScheduledTaskSelfService
    {
        bool IsReportScheduledForCurrentUser(IAdmReport reportArg);

        IAdmScheduledReportData[] GetReportsScheduledForCurrentUser();

        void ScheduleForCurrentUser(IAdmScheduledReportData scheduleDataArg);

        /// <summary>
        /// Removes the current user's schedules; returns how many were removed.
        /// </summary>
        int UnscheduleForCurrentUser(IAdmScheduledReportData scheduleDataArg);
    }
}
