namespace Daldalio.Adaxes.Web.Common.ScheduledReports
{
    using Daldalio.Adaxes.Interop.Adsi.ScheduledTasks;

    /// <summary>
    /// Represents a scheduled task for report generation.
    /// </summary>
    public class ReportScheduledTask : ScheduledTask
    {
        /// <summary>
        /// Every value is set once in the constructor and only exposed through read-only
        /// properties.
        /// </summary>
        private bool isScheduled;
        /// <summary>
        /// IsSelfScheduled tells whether the report is scheduled for the calling user, while
        /// IsScheduled covers scheduling in general; the constructor does not check that the two
        /// flags agree.
        /// </summary>
        private bool isSelfScheduled;
        /// <summary>
        /// Tells whether the calling user may schedule this report for themselves, apart from
        /// whether it is scheduled now.
        /// </summary>
        private bool allowForSelfScheduling;
        /// <summary>
        /// Identifies the report data this task generates; it is stored as given, even when null.
        /// </summary>
        private string reportDataId;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportScheduledTask"/> class.
        /// </summary>
        /// <param name="id">The scheduled task ID.</param>
        /// <param name="displayName">The displayName name.</param>
        /// <param name="recurrence">Recurrence type for the task</param>
        /// <param name="isScheduled">Indicates whether report is scheduled</param>
        /// <param name="isSelfScheduled">Indicates whether report is scheduled for calling user</param>
        /// <param name="allowForSelfScheduling">Indicates whether report can be scheduled for calling user</param>
        /// <param name="reportDataId">Report data Id</param>
        public ReportScheduledTask(
            string id,
            string displayName,
            ADM_RECURRENCEPATTERNTYPE_ENUM recurrence,
            bool isScheduled,
            bool isSelfScheduled,
            bool allowForSelfScheduling,
            string reportDataId)
            : base(id, displayName, recurrence)
        {
            // Id, display name and recurrence go to the base ScheduledTask, and only the
            // report-specific values are stored here.
            this.isScheduled = isScheduled;
            this.isSelfScheduled = isSelfScheduled;
            this.allowForSelfScheduling = allowForSelfScheduling;
            this.reportDataId = reportDataId;
        }

        /// <summary>
        /// Gets the value indicating whether report is scheduled.
        /// </summary>
        public bool IsScheduled => this.isScheduled;

        /// <summary>
        /// Gets the value indicating whether report is scheduled for calling user.
        /// </summary>
        public bool IsSelfScheduled => this.isSelfScheduled;

        /// <summary>
        /// Gets the value indicating whether report can be scheduled for calling user.
        /// </summary>
        public bool AllowForSelfScheduling => this.allowForSelfScheduling;

        /// <summary>
        /// Gets the report data Id.
        /// </summary>
        public string ReportDataId => this.reportDataId;
    }
}
