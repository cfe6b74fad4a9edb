/*
 * Runs a directory operation of type TOperation from TParam parameters and returns its result;
 * status lookup and deletion go by execution ID string.
 */
using System.Threading;
using System.Threading.Tasks;

using Daldalio.Adaxes.Utils;
namespace Daldalio.Adaxes.Web.Core.OperationExecution
{
	public interface IDirectoryOperationExecutor
	{
		/// <summary>
		/// The token defaults to CancellationToken.None, so callers may omit it.
		/// </summary>
		Task<OperationResult> ExecuteOperationAsync<TParam, TOperation>(TParam initParams, CancellationToken cancellationToken = default(CancellationToken))
			where TOperation : IDirectoryOperation;

		Task<OperationExecutionStatus> GetExecutionStatusAsync(string operationExecutionId);

		Task DeleteAsync(string operationExecutionId);
	}
}
