/*
 * Defines the timing contract for scheduled tasks. A recurrence pattern holds a type, a start
 * time, a not-before time, an interval, a weekday mask and a day of month. A task reads that
 * pattern with GetRecurrencePattern and replaces it with SetRecurrencePattern, records when its
 * last run started and finished, and can be run at once or aborted. CalcNextRunTime turns a last
 * run time into the next one.
 */
namespace Daldalio.Adaxes.Interop.Adsi.ScheduledTasks
{
    using System;
    using System.Runtime.InteropServices;
    using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
    using Daldalio.Adaxes.Interop.Adsi.Logging;

    /// <summary>
    /// One bit per weekday, with Sunday lowest: MONDAY | WEDNESDAY | FRIDAY is 2 + 8 + 32 = 42, and
    /// all seven days together give 127.
    /// </summary>
    [Flags]
    [ComVisible(true)]
    public enum ADM_DAYSOFWEEK_ENUM
    {
        ADM_DAYSOFWEEK_SUNDAY = 1,
        ADM_DAYSOFWEEK_MONDAY = 2,
        ADM_DAYSOFWEEK_TUESDAY = 4,
        ADM_DAYSOFWEEK_WEDNESDAY = 8,
        ADM_DAYSOFWEEK_THURSDAY = 16, // 0x10
        ADM_DAYSOFWEEK_FRIDAY = 32, // 0x20
        ADM_DAYSOFWEEK_SATURDAY = 64, // 0x40
    }

    [ComVisible(true)]
    public enum ADM_RECURRENCEPATTERNTYPE_ENUM
    {
        ADM_RECURRENCEPATTERNTYPE_NONE,
        ADM_RECURRENCEPATTERNTYPE_ONCE,
        ADM_RECURRENCEPATTERNTYPE_HOURLY,
        ADM_RECURRENCEPATTERNTYPE_DAILY,
        ADM_RECURRENCEPATTERNTYPE_WEEKLY,
        ADM_RECURRENCEPATTERNTYPE_MONTHLY,
        ADM_RECURRENCEPATTERNTYPE_MINUTELY
    }

    [Guid("44E643E9-E63C-4817-A248-E8F7DA397E4B")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmRecurrencePattern
    {
        ADM_RECURRENCEPATTERNTYPE_ENUM RecurrenceType { get; set; }
        DateTime PatternStartDateTime { get; set; }
        DateTime NotBeforeDateTime { get; set; }
        int Interval { get; set; }
        ADM_DAYSOFWEEK_ENUM DayOfWeekMask { get; set; }
        int DayOfMonth { get; set; }

        /// <summary>
        /// Takes the previous run time as input, so the result depends on when the task last ran as
        /// well as on the pattern fields.
        /// </summary>
        DateTime CalcNextRunTime(DateTime lastRunTimeArg);
    }

    [ComVisible(true)]
    [Guid("5BFC32BC-B717-4908-ACB7-C936ED59F379")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmScheduledTask : IAdmBusinessRule, IAdmTop, IADs
    {
        string TaskName { get; }
        string TaskID { get; }
        bool DeleteTaskAfterExecution { get; set; }
        string OwnerServiceDnsHostName { get; set; }
        bool IsOwnerServicePermanent { get; set; }
        DateTime LastRunStartDateTime { get; }
        DateTime LastRunFinishDateTime { get; }

        IAdmActionLog GetActionLog();

        IAdmRecurrencePattern GetRecurrencePattern();
        void SetRecurrencePattern(IAdmRecurrencePattern recurrencePatternArg);

        void RunNow();

        void Abort();
    }
}
