/*
 * Abstracts where ExecutionContext.Current is read from and written to.
 */
namespace Daldalio.Adaxes.SpmlWebService.Common
{
	internal interface IExecutionContextStorage
	{
		ExecutionContext GetExecutionContext();
		void SetExecutionContext(ExecutionContext executionContext);
	}
}
