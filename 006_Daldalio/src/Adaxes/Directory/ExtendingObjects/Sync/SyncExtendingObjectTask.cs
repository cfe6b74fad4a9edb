/*
 * Runs one synchronization pass on the thread pool, starting from the state it was given. On
 * success its state is replaced by the result's state, which the manager client reads through
 * State once the task is reported done. A summary is logged only when objects were updated. Abort
 * also cancels the token passed to the synchronizer. A cancelled run returns quietly and any other
 * exception is logged, so in both cases the previous state is kept.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.Directory.ExtendingObjects.Sync
{
    internal class SyncExtendingObjectTask : Utils.Task
    {
        private ExtendingObjectSynchronizerState state;
        private readonly CancellationTokenSource cts = new();

        public SyncExtendingObjectTask(ExtendingObjectSynchronizerState state)
        {
            this.state = state;
        }

        public override TaskExecutionMode ExecutionMode => TaskExecutionMode.ThreadPool;

        public override void Abort()
        {
            base.Abort();
            cts.Cancel();
        }

        public override void Execute()
        {
            var sync = new ExtendingObjectSynchronizer(null);

            try
            {
                var result = sync.Sync(state, cts.Token);

                // Replaced before logging, so an exception thrown while logging still leaves the
                // new state in place.
                state = result.State;

                if (result.SyncedObjectsCount != 0)
                {
                    var additionalInfo = LogDetailsBuilder.Summary();
                    foreach (var item in new List<Tuple<string, string>>
                    {
                        Tuple.Create(DirectoryStrings.UpdatedObjects, result.SyncedObjectsCount.ToString(System.Globalization.CultureInfo.CurrentCulture)),
                        Tuple.Create(Strings.Duration, result.Duration.ToString()),
                    })
                    {
                        var (name, value) = item;
                        additionalInfo.AddItem(name, value);
                    }

                    Logger.Log(LogMessagesService.ExtendingPropsSyncCompleted, new LogMessageOptions
                    {
                        AdditionalInfo = additionalInfo,
                    });
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation comes from Abort; it is not logged, and the previous state stays.
                return;
            }
            catch (Exception ex)
            {
                Logger.Log(LogMessagesService.ExtendingPropsSyncFailed, new LogMessageOptions
                {
                    Exception = ex
                });
            }
        }

        public ExtendingObjectSynchronizerState State => state;
    }
}
