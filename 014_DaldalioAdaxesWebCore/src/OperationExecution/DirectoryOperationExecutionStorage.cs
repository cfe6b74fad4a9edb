/*
 * Keeps operation execution records under random string keys of length 24, each stored with a
 * five-minute lifetime, as one shared instance. Add stores a record with that lifetime and returns
 * the generated key. Get throws OperationExecutionNotFoundException when the key is not held, and
 * otherwise calls Renew on the key before returning the record.
 */
using System;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.Logging;

namespace Daldalio.Adaxes.Web.Core.OperationExecution
{
    [ServiceRegistration(typeof(IDirectoryOperationExecutionStorage), ServiceRegistrationScope.SingleInstance)]
    public class DirectoryOperationExecutionStorage
        : RandomKeySelfCleaningContainer<OperationExecutionInfo>, IDirectoryOperationExecutionStorage
    {
        private static readonly TimeSpan ItemLifeTime = TimeSpan.FromMinutes(5);
        private const int KeyLength = 24;

        public DirectoryOperationExecutionStorage(ITimerFactory timerFactory, ILogger logger)
            : base(timerFactory, ItemLifeTime, KeyLength, logger)
        {
        }

        public string Add(OperationExecutionInfo executionInfo)
        {
            // Null records are rejected so a lookup never finds a key that maps to nothing.
            if (executionInfo == null)
            {
                throw new ArgumentNullException("executionInfo");
            }

            return this.Add(executionInfo, ItemLifeTime);
        }

        public OperationExecutionInfo Get(string operationExecutionId)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(operationExecutionId, "operationExecutionId");

            OperationExecutionInfo result;
            if (!this.TryGetValue(operationExecutionId, out result))
            {
                throw new OperationExecutionNotFoundException();
            }

            // Renew runs only after a successful lookup; a missing key has already thrown above.
            this.Renew(operationExecutionId);
            return result;
        }
    }
}
