/*
 * Reports the status of a running directory operation by its execution id, mapping a blank id to
 * 400 and an unknown id to 404.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Controllers
{
    using System;
    using System.Threading.Tasks;
    using System.Web.Http;
    using Directory.Operations;

    public class RunningDirectoryOperationsController : ApiController
    {
        private IDirectoryOperationExecutor directoryOperationExecutor;

        public RunningDirectoryOperationsController(
            IDirectoryOperationExecutor directoryOperationExecutor)
        {
            if (directoryOperationExecutor == null)
            {
                throw new ArgumentNullException("directoryOperationExecutor");
            }

            this.directoryOperationExecutor = directoryOperationExecutor;
        }

        public async Task<IHttpActionResult> GetOperationExecutionInfo(string operationExecutionId)
        {
            // Null and empty are rejected before the executor is called; whitespace is passed
            // through.
            if (string.IsNullOrEmpty(operationExecutionId))
            {
                return this.BadRequest();
            }

            try
            {
                // Only OperationExecutionNotFoundException is translated; any other failure from
                // the executor propagates out of the action.
                return this.Ok(await this.directoryOperationExecutor.GetOperationExecutionStatusAsync(operationExecutionId));
            }
            catch (OperationExecutionNotFoundException)
            {
                return this.NotFound();
            }
        }
    }
}
