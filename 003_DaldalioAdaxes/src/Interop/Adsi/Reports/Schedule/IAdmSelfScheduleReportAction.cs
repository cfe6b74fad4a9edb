namespace Daldalio.Adaxes.Interop.Adsi.Reports.Schedule
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Represents the action that schedules a report for the current user, or unschedules it.
    /// </summary>
    [ComVisible(true)]
    [Guid("EA2F6092-6A59-4148-B98D-2609768B60D9")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmSelfScheduleReportAction : IAdmAction
    {
        /// <summary>
        /// True: the action removes the schedule instead of adding it.
        /// </summary>
        bool Unschedule { get; set; }

        IAdmScheduledReportData ScheduleData { get; set; }
    }
}
