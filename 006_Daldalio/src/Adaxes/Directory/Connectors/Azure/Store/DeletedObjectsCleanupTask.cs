/*
 * Recurring background job that purges deleted Azure AD objects older than 31 days from each Azure
 * AD managed domain's backend store. Execute walks every managed domain, skips those that are not
 * Azure AD, and runs CleanupDeletedObjects on a new AzureADObjectBackendStore. Objects that fail
 * to clean up are gathered per domain into a single text block, and one error log entry is written
 * only when at least one domain reported failures.
 */
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;
using System;
using System.Text;
using System.Threading;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Store
{
    internal class DeletedObjectsCleanupTask : Utils.Task
    {
        const string taskName = "AzureADDeletedObjectsCleanupTask";
        static readonly TimeSpan storagePeriod = TimeSpan.FromDays(31);
        public override TaskExecutionMode ExecutionMode => TaskExecutionMode.ThreadPool;

        public override void Execute()
        {
            // Stays null until the first failure, so a run with no failures builds no text and
            // writes no log entry.
            StringBuilder failedDomains = null;
            foreach (ManagedDomain managedDomain in ManagedDomainServices.AllManagedDomains)
            {
                if (managedDomain.DirectoryType != DirectoryType.AzureAD)
                    continue;

                var store = new AzureADObjectBackendStore((AzureADManagedDomain)managedDomain);
                // Each domain gets its own store instance; failedObjects comes back null or empty
                // when cleanup succeeded.
                store.CleanupDeletedObjects(storagePeriod, out string[] failedObjects);
                if (failedObjects.IsNullOrEmpty())
                    continue;

                if (failedDomains == null)
                    failedDomains = new StringBuilder();
                // Each failing domain adds a blank line, "Name:", then one "- object" line per
                // failure, for example "\ncontoso:\n- obj1\n- obj2".
                failedDomains.AppendLine();
                failedDomains.AppendLine($"{managedDomain.Name}:");
                foreach (var failedObject in failedObjects)
                    failedDomains.AppendLine($"- {failedObject}");
            }

            if (failedDomains != null)
            {
                Logger.Log(LogMessagesService.DeletedObjectsCleanupLogMessageErrors,
                    new LogMessageOptions() { AdditionalInfo = failedDomains },
                    sender: null);
            }
        }

        public override string ToString()
        {
            return taskName;
        }
    }
}
