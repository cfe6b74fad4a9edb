/*
 * Status reply for a polled operation. Completed is derived from whether a result is present: null
 * means still running, and any non-null result, successful or failed, means finished.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Operations
{
    using Daldalio.Adaxes.Web.Common.Core;
    using Daldalio.Adaxes.Web.Core.OperationExecution;

    public class OperationExecutionStatus
    {
        private OperationResult operationResult;
        public OperationExecutionStatus(OperationResult operationResult)
        {
            this.operationResult = operationResult;
        }

        public bool Completed { get { return this.operationResult != null; } }
        public OperationResult OperationResult { get { return this.operationResult; } }
    }
}
