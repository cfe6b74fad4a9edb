/*
 * Task that builds one password self-service report of a fixed type on its own thread and saves it
 * to the reports cache. The report type is set at construction and is exposed through ReportType.
 * The builder is given a callback that reads this task's Aborted flag, so it can check for
 * cancellation while it works. A null result from the builder is not saved. ToString puts a
 * readable report name into a localized template, and GetReportName maps each known report type to
 * its display string, falling back to a not-available text.
 */
namespace Daldalio.Adaxes.PasswordSelfService
{
    using System.Globalization;
    using Daldalio.Adaxes.Adsi.PasswordSelfService;
    using Daldalio.Adaxes.Resources;
    using Daldalio.Adaxes.Utils;
    using Interop = Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;

    class BuildPssReportTask : Task
    {
        public BuildPssReportTask(Interop.ADM_PSSREPORTTYPE_ENUM reportType)
        {
            this.reportType = reportType;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentCulture,
                PasswordSelfServiceStrings.BuildReportTaskNameTemplate, GetReportName(reportType));
        }

        #region Public constants

        public override TaskExecutionMode ExecutionMode
        {
            get { return TaskExecutionMode.SeparateThread; }
        }

        #endregion

        #region Public methods

        public override void Execute()
        {
            // IsAborted is passed as a delegate so that the builder can poll the Aborted flag
            // while it works.
            AdmPasswordSelfServiceReport report =
                PssReportBuilder.CreateReportBuilder(reportType, IsAborted).BuildReport();
            if (report != null)
            {
                // A new cache object is made for each save.
                var cache = new PssReportsCache();
                cache.Save(report);
            }
        }

        #endregion

        public Interop.ADM_PSSREPORTTYPE_ENUM ReportType
        {
            get { return reportType; }
        }

        private bool IsAborted()
        {
            return Aborted;
        }

        /// <summary>
        /// Shared with other code in the assembly; any report type without a case of its own gets
        /// the not-available text.
        /// </summary>
        internal static string GetReportName(Interop.ADM_PSSREPORTTYPE_ENUM reportType)
        {
            switch (reportType)
            {
                case Interop.ADM_PSSREPORTTYPE_ENUM.ADM_PSSREPORTTYPE_ENROLLMENT:
                    return PasswordSelfServiceStrings.EnrollmentReportName;
                case Interop.ADM_PSSREPORTTYPE_ENUM.ADM_PSSREPORTTYPE_RESETPWD:
                    return PasswordSelfServiceStrings.PasswordResetsReportName;
                case Interop.ADM_PSSREPORTTYPE_ENUM.ADM_PSSREPORTTYPE_BLOCKEDUSERS:
                    return PasswordSelfServiceStrings.BlockedUsersReportName;
                default:
                    return Resources.Strings.NotAvailable;
            }
        }

        private readonly Interop.ADM_PSSREPORTTYPE_ENUM reportType;
    }
}
