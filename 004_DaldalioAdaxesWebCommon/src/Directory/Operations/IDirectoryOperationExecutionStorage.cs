/*
 * Stores operation execution info under a string id. Add returns the id, which Get and Remove then
 * take.
 */
using System.Collections.Concurrent;

namespace Daldalio.Adaxes.Web.Common.Directory.Operations
{
    public interface IDirectoryOperationExecutionStorage
    {
        string Add(OperationExecutionInfo executionInfo);

        OperationExecutionInfo Get(string operationExecutionId);

        bool Remove(string operationExecutionId);
    }
}
