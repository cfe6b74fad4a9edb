namespace Daldalio.Adaxes.Web.Core.OperationExecution;

/// <summary>
/// Thrown when the limit of synchronous executions is exceeded.
/// </summary>
public class SyncExecutionLimitExceededException : Exception
{
    private readonly string asyncOperationExecutionId;

    /// <summary>
    /// Carries no message; callers tell this case apart by type and read the execution id.
    /// </summary>
    public SyncExecutionLimitExceededException(string asyncOperationExecutionId) : base()
    {
        this.asyncOperationExecutionId = asyncOperationExecutionId;
    }

    /// <summary>
    /// Gets the identifier of the execution that continued asynchronously.
    /// </summary>
    public string AsyncOperationExecutionId => this.asyncOperationExecutionId;
}
