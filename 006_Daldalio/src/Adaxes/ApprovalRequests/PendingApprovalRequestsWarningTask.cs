/*
 * Runs on the thread pool, counting approval requests that are not yet processed and keeping a
 * service notice-board alert in step with that count. The threshold comes from the
 * Approvals.PendingRequestsWarningThreshold configuration parameter, and a value of zero or less
 * turns the warning off. When the count reaches the threshold, an alert with a fixed notice ID is
 * published and the count is logged; otherwise the alert is removed. Any failure also removes the
 * alert and logs the exception, so no warning is left standing after an error.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.ApprovalRequests
{
    using System.Globalization;
    using Task = Daldalio.Adaxes.Utils.Task;

    internal class PendingApprovalRequestsWarningTask : Task
    {
        const string taskName = "PendingApprovalRequestsWarningTask";
        /// <summary>
        /// The manager client checks this same ID to decide whether to poll again soon.
        /// </summary>
        internal const string PendingRequestsWarningNoticeId = "D4E7C32C-DF93-458A-A39C-5718347C831C";
        const int pendingCountWarningEventId = 1601;
        const int taskExecutionFailedEventId = 1602;

        #region ITask Members

        public override TaskExecutionMode ExecutionMode
        {
            get { return TaskExecutionMode.ThreadPool; }
        }

        public override void Execute()
        {
            try
            {
                ExecuteCore();
            }
            catch (Exception e)
            {
                // The exception is logged rather than rethrown, so a failed run ends the task
                // quietly.
                RemoveWarning();
                Logger.Log(taskExecutionFailedEventId,
                    new LogMessageOptions { Exception = e });
            }
        }

        #endregion


        public override string ToString()
        {
            return taskName;
        }

        private static void ExecuteCore() 
        {
            int threshold = (int)ConfigurationParameterCache.Instance.GetParameter("Approvals.PendingRequestsWarningThreshold");
            if (threshold <= 0)
            {
                RemoveWarning();
                return;
            }

            int requestCount;
            // Searches the ApprovalRequests container for adm-ApprovalRequest objects whose
            // adm-RequestProcessed is not true, loading a single property.
            using (ISearchResultIterator resultIterator = DirectorySearcherBuilder.Default(BackendInfo.GetContainerPath("ApprovalRequests"))
                .AddPropertiesToLoad(new string[] { "adm-ApprovalRequestProcessingTime" })
                .Criteria(Criteria.CreateNot<bool>("adm-RequestProcessed", new bool[] { true }, "adm-ApprovalRequest"))
                .Build()
                .ExecuteSearch())
            {
                // Every result is fetched only so that the results can be counted.
                requestCount = resultIterator.FetchAll().Length;
            }

            // Reaching the threshold exactly counts: with a threshold of 50, 50 pending requests
            // publish the alert and 49 remove it.
            if (requestCount >= threshold)
            {
                IssueWarning(requestCount);
            }
            else
            {
                RemoveWarning();
            }
        }

        private static void IssueWarning(int requestCount)
        {
            string message = String.Format(
                CultureInfo.CurrentCulture, 
				Strings.ApprovalRequestMaintenancePendingWarningTemplate, 
                requestCount);

            IServiceNoticeBoardPublisher publisher = AdmServiceNoticeBoardManager.GetInstance();
            publisher.PublishNotice(message,
                ADM_SERVICENOTICETYPE_ENUM.ADM_SERVICENOTICETYPE_ALERT,
                PendingRequestsWarningNoticeId,
                string.Empty);

            Logger.Log(
                pendingCountWarningEventId,
                requestCount);
        }

        private static void RemoveWarning()
        {
            AdmServiceNoticeBoardManager manager = AdmServiceNoticeBoardManager.GetInstance();
            // The notice is deleted only when it is on the board.
            if (manager.GetNoticeIndex(PendingRequestsWarningNoticeId) >= 0)
            {
                manager.DeleteNotice(PendingRequestsWarningNoticeId);
            }
        }
    }
}
