/*
 * Runs an IDirectoryOperation asynchronously and, separately, reports the execution status for a
 * given string execution id.
 */
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Common.Directory.Operations
{
    public interface IDirectoryOperationExecutor
    {
        Task<OperationResult> ExecuteOperationAsync(IDirectoryOperation operation);

        Task<OperationExecutionStatus> GetOperationExecutionStatusAsync(string operationExecutionId);
    }
}
