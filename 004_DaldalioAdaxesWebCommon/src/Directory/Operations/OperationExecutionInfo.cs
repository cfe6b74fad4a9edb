/*
 * Storage entry for a running operation: its task, which must not be null, and the SID of whoever
 * started it. The SID is null when the executor had no principal, and DirectoryOperationExecutor
 * then skips its initiator check.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Operations
{
    using System;
    using System.Threading.Tasks;

    using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.Web.Common.Core;
    using Daldalio.Adaxes.Web.Core.OperationExecution;

    public class OperationExecutionInfo
    {
        private Task<OperationResult> task;
        private Sid initiatorSid;
        public OperationExecutionInfo(Task<OperationResult> task, Sid initiatorSid)
        {
            if (task == null) throw new ArgumentNullException(nameof(task));

            this.task = task;
            this.initiatorSid = initiatorSid;
        }

        public Task<OperationResult> Task { get { return this.task; } }
        public Sid InitiatorSid { get { return this.initiatorSid; } }
    }
}
