/*
 * Runs two cleanup subtasks in turn on a separate thread: the first deletes processed approval
 * requests and the second deletes unprocessed ones, each once it is older than its own retention
 * period. Each subtask's exception is caught and stored as that subtask's result text, so the
 * second subtask still runs when the first fails. All results are then written as one summary log
 * entry, marked as an error if either subtask threw. CleanupSubtaskBase holds the shared flow:
 * read the retention days, compute a UTC threshold, search the ApprovalRequests container with
 * subclass criteria, delete every match and report the count.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;
using Task = Daldalio.Adaxes.Utils.Task;

namespace Daldalio.Adaxes.ApprovalRequests
{
    internal class ApprovalRequestMaintenanceTask : Task
    {
        private const string taskName = "ApprovalRequestMaintenanceTask";

        public override TaskExecutionMode ExecutionMode => TaskExecutionMode.SeparateThread;

        public override void Execute()
        {
            // Logged once, before any subtask runs.
            Logger.Log(2600);

            // Array order is execution order, so completed requests are cleaned before pending
            // ones.
            SubtaskBase[] subtasks = new SubtaskBase[]
            {
                new CleanupCompletedSubtask(),
                new CleanupPendingSubtask(),
            };

            // Each pair holds a subtask's Name and its result text, in execution order, for the
            // summary log.
            List<Tuple<string, string>> subtaskResults = new List<Tuple<string, string>>(subtasks.Length);
            bool anyErrors = false;
            foreach (var subtask in subtasks)
            {
                string subtaskResult;
                try
                {
                    // A result is either the subtask's own text (Disabled or the deleted count)
                    // or, below, the localized Error label followed on a new line by the
                    // exception's full text.
                    subtaskResult = subtask.Execute();
                }
                catch (Exception e)
                {
                    subtaskResult = Resources.LoggingStrings.Error + Environment.NewLine + e;
                    anyErrors = true;
                }

                subtaskResults.Add(new Tuple<string, string>(subtask.Name, subtaskResult));
            }

            var log = LogDetailsBuilder.Summary();
            foreach (var (name, value) in subtaskResults)
            {
                log.AddItem(name, value);
            }
                
            // A Disabled result counts as success; only a thrown exception sets anyErrors and
            // makes this an Error entry.
            Logger.Log(2601, new LogMessageOptions
            {
                AdditionalInfo = log,
                MessageType = anyErrors ? MessageType.Error : MessageType.Information,
            });
        }

        public override string ToString()
        {
            return taskName;
        }

        /// <summary>
        /// Name labels a subtask's line in the summary; Execute returns the text shown there or
        /// throws.
        /// </summary>
        private abstract class SubtaskBase
        {
            public abstract string Name { get; }

            public abstract string Execute();
        }

        /// <summary>
        /// Subclasses supply only the retention setting and the search criteria; search, deletion
        /// and counting are shared.
        /// </summary>
        private abstract class CleanupSubtaskBase : SubtaskBase
        {
            protected abstract int GetRetentionPeriod();

            protected abstract Criteria CreateCriteria(DateTime threshold);

            public override string Execute()
            {
                int retentionPeriodInDays = GetRetentionPeriod();
                // A retention of zero or less turns the subtask off: no search runs and nothing is
                // deleted.
                if (retentionPeriodInDays <= 0)
                {
                    return Resources.Strings.Disabled;
                }

                TimeSpan retentionPeriod = TimeSpan.FromDays(retentionPeriodInDays);
                // With a retention of 30, a run at 01:00 UTC gives a threshold of 01:00 UTC thirty
                // days earlier; the subclass criteria keep only requests whose time is before it.
                DateTime calculatedThreshold = DateTime.UtcNow - retentionPeriod;
                DirectorySearcher searcher = CreateSearcher(calculatedThreshold);

                int count = 0;

                foreach (var searchResult in searcher)
                {
                    // The fast-bind flag is OR-ed into the clone, not into ServiceClientContext
                    // itself, so the shared context is not modified.
                    ClientContext clientContext = PipelineProcessor.ServiceClientContext.Clone();
                    clientContext.AuthOptions |= Interop.Adsi.ADS_AUTHENTICATION_ENUM.ADS_FAST_BIND;

                    Interop.Adsi.Utils.IADsDeleteOps deleteOps = (Interop.Adsi.Utils.IADsDeleteOps)AdmObjectBinder.BindToObject(searchResult.AdsPath, clientContext, false, null);
                    // The subtree flag deletes the request object together with any child objects.
                    deleteOps.DeleteObject(Interop.Adsi.ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_SUBTREE);

                    // Counts only deletions that returned; if a bind or delete throws, Execute
                    // ends, the count so far is lost, and the outer loop logs the exception
                    // instead.
                    count++;
                }

                return string.Format(CultureInfo.CurrentCulture, Resources.Strings.ApprovalRequestMaintenanceLogMessageDeletedTemplate, count);
            }

            private DirectorySearcher CreateSearcher(DateTime threshold)
            {
                // Searches the container the backend reports for "ApprovalRequests", using the
                // subclass criteria for the given threshold.
                var containerObject = BackendInfo.GetContainerPath("ApprovalRequests");

                DirectorySearcher searcher = DirectorySearcherBuilder.Default(containerObject)
                    .Criteria(CreateCriteria(threshold))
                    .AddPropertiesToLoad("adm-ApprovalRequestProcessingTime")
                    .Build();

                return searcher;
            }
        }

        /// <summary>
        /// Matches requests whose adm-RequestProcessed is true and whose processing time is present
        /// and earlier than the threshold. The "empty false" item excludes processed requests that
        /// have no processing time.
        /// </summary>
        private class CleanupCompletedSubtask : CleanupSubtaskBase
        {
            public override string Name => Resources.Strings.ApprovalRequestMaintenanceSubtaskNameCleanupCompleted;

            protected override int GetRetentionPeriod()
            {
                return ApprovalRequestsCommandProcessor.ProcessedApprovalRetentionPeriod;
            }

            protected override Criteria CreateCriteria(DateTime threshold)
            {
                return new Criteria(new Dictionary<string, CompoundCriteriaItem>
                {
                    {
                        "adm-ApprovalRequest",
                        new CompoundCriteriaItem
                        {
                            LogicalOperator = LogicalOperator.And,
                            Items =
                            {
                                new SimpleCriteriaItem
                                {
                                    // All three items are joined with And under the
                                    // adm-ApprovalRequest object type.
                                    Property = "adm-RequestProcessed",
                                    Operator = "eq",
                                    Values =
                                    {
                                        true
                                    }
                                },
                                new SimpleCriteriaItem
                                {
                                    Property = "adm-ApprovalRequestProcessingTime",
                                    Operator = "empty",
                                    Values =
                                    {
                                        false
                                    }
                                },
                                new SimpleCriteriaItem
                                {
                                    Property = "adm-ApprovalRequestProcessingTime",
                                    Operator = "lt",
                                    Values =
                                    {
                                        threshold
                                    }
                                }
                            }
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Matches requests whose adm-RequestProcessed is not true and whose creation time is
        /// before the threshold. Here age is measured from creation, not from processing.
        /// </summary>
        private class CleanupPendingSubtask : CleanupSubtaskBase
        {
            public override string Name => Resources.Strings.ApprovalRequestMaintenanceSubtaskNameCleanupPending;
            protected override int GetRetentionPeriod()
            {
                return ApprovalRequestsCommandProcessor.PendingApprovalRetentionPeriod;
            }

            protected override Criteria CreateCriteria(DateTime threshold)
            {
                return new Criteria(new Dictionary<string, CompoundCriteriaItem>
                {
                    {
                        "adm-ApprovalRequest",
                        new CompoundCriteriaItem
                        {
                            LogicalOperator = LogicalOperator.And,
                            Items =
                            {
                                new SimpleCriteriaItem
                                {
                                    Property = "adm-RequestProcessed",
                                    Operator = "ne",
                                    Values =
                                    {
                                        true
                                    }
                                },
                                new SimpleCriteriaItem
                                {
                                    Property = "adm-ApprovalRequestCreationTime",
                                    Operator = "lt",
                                    Values =
                                    {
                                        threshold
                                    }
                                }
                            }
                        }
                    }
                });
            }
        }
    }
}
