/*
 * Reports on and removes running directory operations by execution id, calling an injected
 * IDirectoryOperationExecutor directly instead of a mediator. Both actions first reject a null or
 * empty id. They then turn OperationExecutionNotFoundException into ItemNotFoundException, so
 * callers receive the web layer's common not-found error type.
 */
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Core.Controllers;

[Route("api/runningOperations")]
[ApiController]
public class RunningDirectoryOperationsController : ControllerBase
{
    public RunningDirectoryOperationsController(IDirectoryOperationExecutor directoryOperationExecutor)
    {
        // Fails at construction when no executor is supplied, so the actions can use the field
        // without checking it.
        if (directoryOperationExecutor is null)
        {
            throw new ArgumentNullException(nameof(directoryOperationExecutor));
        }

        this.directoryOperationExecutor = directoryOperationExecutor;
    }

    [HttpGet("{operationExecutionId}")]
    public async Task<OperationExecutionStatus> GetStatus(string operationExecutionId)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(operationExecutionId, nameof(operationExecutionId));
        try
        {
            return await directoryOperationExecutor.GetExecutionStatusAsync(operationExecutionId);
        }
        catch (OperationExecutionNotFoundException exception)
        {
            // Only the message and the inner exception carry over; the not-found exception itself
            // is not attached to the new one.
            throw new ItemNotFoundException(exception.Message, exception.InnerException);
        }
    }

    [HttpDelete("{operationExecutionId}")]
    public async Task Delete(string operationExecutionId)
    {
        // The same id check as GetStatus applies before the executor is asked to delete.
        ExceptionHelper.ThrowIfNullOrEmpty(operationExecutionId, nameof(operationExecutionId));
        try
        {
            await directoryOperationExecutor.DeleteAsync(operationExecutionId);
        }
        catch (OperationExecutionNotFoundException exception)
        {
            throw new ItemNotFoundException(exception.Message, exception.InnerException);
        }
    }

    private readonly IDirectoryOperationExecutor directoryOperationExecutor;
}
