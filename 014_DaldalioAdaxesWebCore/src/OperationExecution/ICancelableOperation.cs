/*
 * Operation that can be cancelled with one call.
 */
namespace Daldalio.Adaxes.Web.Core.OperationExecution
{
	public interface ICancelableOperation
	{
		void Cancel();
	}
}
