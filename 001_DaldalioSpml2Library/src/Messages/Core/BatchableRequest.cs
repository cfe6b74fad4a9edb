namespace Daldalio.Spml2Library.Messages.Core
{
    /// <summary>
    /// Represents the base class for all requests, which can be batched (all requests related to PSO, except BulkModifyRequest).
    /// </summary>
    public abstract class BatchableRequest : Request
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BatchableRequest"/> class.
        /// </summary>
        protected BatchableRequest() : base() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="BatchableRequest"/> class.
        /// </summary>
        /// <param name="executionMode">The <see cref="ExecutionMode"/>.</param>
        protected BatchableRequest(ExecutionMode executionMode) : base(null, executionMode) { }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="BatchableRequest"/> class.
        /// </summary>
        /// <param name="requestId">The request ID.</param>
        /// <param name="executionMode">The <see cref="ExecutionMode"/>.</param>
        protected BatchableRequest(string requestId, ExecutionMode executionMode) : base(requestId, executionMode) { }
    }
}
