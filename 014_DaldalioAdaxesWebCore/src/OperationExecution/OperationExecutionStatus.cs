/*
 * Poll result for an operation execution: a null result means it is still running, so Completed is
 * derived from whether a result is present.
 */
namespace Daldalio.Adaxes.Web.Core.OperationExecution
{
    public class OperationExecutionStatus
    {
        private readonly OperationResult operationResult;

        public OperationExecutionStatus(OperationResult operationResult)
        {
            this.operationResult = operationResult;
        }

        public bool Completed
        {
            get
            {
                return this.operationResult != null;
            }
        }

        public OperationResult OperationResult
        {
            get
            {
                return this.operationResult;
            }
        }
    }
}
