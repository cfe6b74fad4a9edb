/*
 * Stores execution info under the string ID that Add returns; Remove reports success as a bool.
 */
namespace Daldalio.Adaxes.Web.Core.OperationExecution
{
	public interface IDirectoryOperationExecutionStorage
	{
		string Add(OperationExecutionInfo executionInfo);
		OperationExecutionInfo Get(string operationExecutionId);
		bool Remove(string operationExecutionId);
	}
}
