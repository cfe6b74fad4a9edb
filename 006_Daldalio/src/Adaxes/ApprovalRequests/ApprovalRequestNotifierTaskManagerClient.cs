/*
 * Polls for approval request notification work every five minutes, starting one minute after the
 * first poll is scheduled. The task search uses base scope with no criteria on the approval
 * requests container, so the container object alone drives the task. The task then searches
 * beneath that object itself. A new task takes over the sync root when its current owner is no
 * longer alive.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.ApprovalRequests
{
    public class ApprovalRequestNotifierTaskManagerClient : CrossServiceSyncTaskManagerClient
    {
        private const int intervalInMinutes = 5;

        public ApprovalRequestNotifierTaskManagerClient()
            : base(TimeSpan.FromMinutes(intervalInMinutes))
        {
        }

        public override DateTime FirstPollDateTime => DateTime.Now + TimeSpan.FromMinutes(1);

        protected override AdsPath SearchTasksBaseObjectPath
        {
            // Reads the container's path from ApprovalRequestsCommandProcessor.RequestsContainer
            // on every access.
            get { return ((IAdmObject)ApprovalRequestsCommandProcessor.RequestsContainer).ObjectInfo.Path; }
        }

        protected override Criteria TaskSearchCriteria => null;

        protected override ADS_SCOPEENUM SearchTasksScope => ADS_SCOPEENUM.ADS_SCOPE_BASE;

        protected override CrossServiceSyncTask CreateTask(IAdmObject admObject)
        {
            var task = new ApprovalRequestNotifierTask(admObject);
            // Seizes the task only when its sync root's current owner is not alive; otherwise the
            // task is returned as it is.
            if (!task.CrossServiceSyncRoot.IsOwnerAlive())
            {
                SeizeTask(task);
            }

            return task;
        }

        /// <summary>
        /// Nothing is done after a task runs.
        /// </summary>
        protected override void NotifyTaskIsExecuted(CrossServiceSyncTask task)
        {
        }
    }
}
