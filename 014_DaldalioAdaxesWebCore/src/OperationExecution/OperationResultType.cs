/*
 * Outcome of an operation; Success is 0 and the default.
 */
namespace Daldalio.Adaxes.Web.Core.OperationExecution
{
	public enum OperationResultType
	{
		Success,
		Error,
		Pending
	}
}
