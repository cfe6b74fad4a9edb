/*
 * Keeps the tasks of operations that outlasted the synchronous time limit, under generated keys of
 * length 24, so their status can be fetched later. Entries are added with a five-minute lifetime.
 * Get throws OperationExecutionNotFoundException for an unknown key and renews the entry after
 * each successful read.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Operations
{
    using System;

    using Daldalio.Adaxes.Utils;
    using Daldalio.Adaxes.Web.Common.Utils;
    using Daldalio.Adaxes.Web.Core.Utils;
    using ILogger = Daldalio.Adaxes.Web.Core.Utils.Logging.ILogger;

    public class DirectoryOperationExecutionStorage : RandomKeySelfCleaningContainer<OperationExecutionInfo>, IDirectoryOperationExecutionStorage
    {
        private static readonly TimeSpan ItemLifeTime = TimeSpan.FromMinutes(5);
        private const int KeyLength = 24;

        public DirectoryOperationExecutionStorage(ITimerFactory timerFactory, ILogger logger)
            : base(timerFactory, ItemLifeTime, KeyLength, logger)
        {
        }

        public string Add(OperationExecutionInfo executionInfo)
        {
            if (executionInfo == null) throw new ArgumentNullException(nameof(executionInfo));

            // Returns the generated key, which DirectoryOperationExecutor hands back to the client
            // inside SyncExecutionLimitExceededException.
            return Add(executionInfo, ItemLifeTime);
        }

        public OperationExecutionInfo Get(string operationExecutionId)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(operationExecutionId, nameof(operationExecutionId));

            OperationExecutionInfo operationExecutionInfo;
            if (!TryGetValue(operationExecutionId, out operationExecutionInfo))
            {
                throw new OperationExecutionNotFoundException();
            }

            // Renew is called on every successful read, so each status poll touches the entry
            // again.
            Renew(operationExecutionId);

            return operationExecutionInfo;
        }
    }
}
