/*
 * Schedules rebuilding of the enrollment and inactive-users self-service reports through the task
 * manager. Each poll asks the report cache about both types and picks those whose report is
 * missing or older than 24 hours. It then drops types already in beingBuiltReportTypes and adds
 * the rest to that set before creating one BuildPssReportTask per type. NotifyTaskIsExecuted
 * removes a finished type, so a type can be scheduled again only after its earlier task reports
 * completion. EnsureReportIsBeingBuilt asks for an immediate poll unless the type is already in
 * progress, and every path locks the set before reading or changing it.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.PasswordSelfService
{
    /// <summary>
    /// Task manager client that builds some custom PSS reports.
    /// </summary>
    class BuildPssReportTaskManagerClient : TaskManagerClient
    {
        /// <summary>
        /// Shared instance; the private constructor prevents other code from creating one, so the
        /// task manager and EnsureReportIsBeingBuilt callers all see the same in-progress set.
        /// </summary>
        static readonly BuildPssReportTaskManagerClient instance = new BuildPssReportTaskManagerClient();

        /// <summary>
        /// Poll interval, and the age after which a cached report counts as stale: a report last
        /// modified at 09:00 is rebuilt by the first poll after 09:00 the next day.
        /// </summary>
        static readonly TimeSpan nextPollTimeSpanValue = TimeSpan.FromHours(4);
        static readonly TimeSpan reportLifeTimeValue = TimeSpan.FromHours(24);

        /// <summary>
        /// Report types that have a task handed out but not yet reported as executed; keeps two
        /// tasks for one type from running at once.
        /// </summary>
        readonly HashSet<ADM_PSSREPORTTYPE_ENUM> beingBuiltReportTypes = new HashSet<ADM_PSSREPORTTYPE_ENUM>();



        BuildPssReportTaskManagerClient()
        {
        }



        public override DateTime FirstPollDateTime
        {
            // Asks for the first poll at the current moment.
            get { return DateTime.Now; }
        }



        public override IList<ITask> GetTasksForExecuting(out TimeSpan nextPollTimeSpan)
        {
            var types = new ADM_PSSREPORTTYPE_ENUM[]
			{
				ADM_PSSREPORTTYPE_ENUM.ADM_PSSREPORTTYPE_ENROLLMENT,
				ADM_PSSREPORTTYPE_ENUM.ADM_PSSREPORTTYPE_INACTIVEUSERS
			};

            var toBeBuiltReportTypes = new List<ADM_PSSREPORTTYPE_ENUM>(types.Length);
            PssReportsCache reportsCache = new PssReportsCache();

            for (int index = 0; index < types.Length; index++)
            {
                ADM_PSSREPORTTYPE_ENUM reportType = types[index];
                ObjectsCacheItemInfo itemInfo = reportsCache.GetItemInfo(reportType);
                // A missing report is always scheduled; an existing one only when LastModifiedTime
                // plus 24 hours is already in the past.
                if (!itemInfo.Exists)
                {
                    toBeBuiltReportTypes.Add(reportType);
                }
                else if (itemInfo.LastModifiedTime.Add(reportLifeTimeValue) < DateTime.Now)
                {
                    toBeBuiltReportTypes.Add(reportType);
                }
            }

            var tasks = new List<ITask>(toBeBuiltReportTypes.Count);
            if (toBeBuiltReportTypes.Count > 0)
            {
                lock (beingBuiltReportTypes)
                {
                    // Walks backwards so RemoveAt does not shift the indices still to be visited.
                    for (int index = toBeBuiltReportTypes.Count - 1; index >= 0; index--)
                    {
                        ADM_PSSREPORTTYPE_ENUM reportType = toBeBuiltReportTypes[index];
                        if (beingBuiltReportTypes.Contains(reportType))
                        {
                            toBeBuiltReportTypes.RemoveAt(index);
                        }
                    }
                    // Claims the remaining types inside the same lock, so a concurrent poll cannot
                    // schedule them a second time.
                    beingBuiltReportTypes.UnionWith(toBeBuiltReportTypes);
                }


                foreach (ADM_PSSREPORTTYPE_ENUM type in toBeBuiltReportTypes)
                {
                    BuildPssReportTask task = new BuildPssReportTask(type);
                    tasks.Add(task);
                }
            }

            // The interval is 4 hours whether or not any task was returned.
            nextPollTimeSpan = nextPollTimeSpanValue;
            return tasks;
        }



        public override void NotifyTaskIsExecuted(ITask task)
        {
            if (task == null)
            {
                throw new ArgumentNullException("task");
            }

            BuildPssReportTask pssReportTask = task as BuildPssReportTask;
            // Tasks of other types are ignored, because only report tasks are tracked in the set.
            if (pssReportTask == null)
            {
                return;
            }

            lock (beingBuiltReportTypes)
            {
                beingBuiltReportTypes.Remove(pssReportTask.ReportType);
            }
        }



        public static BuildPssReportTaskManagerClient Instance
        {
            get { return instance; }
        }



        public void EnsureReportIsBeingBuilt(ADM_PSSREPORTTYPE_ENUM reportType)
        {
            lock (beingBuiltReportTypes)
            {
                if (beingBuiltReportTypes.Contains(reportType))
                {
                    return;
                }
            }

            // The poll itself filters against the set and the cache again, so it yields no
            // duplicate task, and nothing at all if the report is still fresh.
            InitiateUnexpectedPoll(TimeSpan.Zero);
        }
    }
}
