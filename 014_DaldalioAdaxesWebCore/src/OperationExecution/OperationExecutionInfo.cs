/*
 * Record of an operation kept in execution storage: its result task, the operation itself, and the
 * starting principal's SID. Task and operation must not be null; a null SID marks an execution
 * with no owner.
 */
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.OperationExecution
{
    public sealed class OperationExecutionInfo
    {
        public Task<OperationResult> Task { get; }

        public Sid InitiatorSid { get; }

        public IDirectoryOperation Operation { get; }

        public OperationExecutionInfo(Task<OperationResult> task, Sid initiatorSid, IDirectoryOperation operation)
        {
            ExceptionHelper.ThrowIfNull(task, "task");
            ExceptionHelper.ThrowIfNull(operation, "operation");

            this.Task = task;
            this.InitiatorSid = initiatorSid;
            this.Operation = operation;
        }
    }
}
