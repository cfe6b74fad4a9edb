/*
 * Operation run asynchronously to an OperationResult, which is then prepared for the client.
 */
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.Core.OperationExecution
{
	public interface IDirectoryOperation
	{
		Task<OperationResult> ExecuteAsync();
		void PrepareResultForClient(OperationResult result);
	}
}
