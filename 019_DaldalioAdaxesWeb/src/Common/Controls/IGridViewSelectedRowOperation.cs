using System.Collections.Generic;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.Common.Controls
{
    /// <summary>
    /// Represents a batch operation that is performed to grid view rows with selected check boxes.
    /// </summary>
    public interface IGridViewSelectedRowOperation
    {
        /// <summary>
        /// Indicates if the current operation must be performed.
        /// </summary>
        bool MustBeExecuted { get; }
        /// <summary>
        /// Accepts the operation's result.
        /// </summary>
        void AcceptExecutionResult(object result);
        /// <summary>
        /// Creates an operation's executor.
        /// </summary>
        IGridViewSelectedRowOperationExecutor CreateExecutor();
        /// <summary>
        /// Configures the operation by the corresponding configuration element.
        /// </summary>
        void Configure(GridViewSelectedRowOperationElement configElement);
    }

    /// <summary>
    /// Represents the operation's executor.
    /// </summary>
    public interface IGridViewSelectedRowOperationExecutor
    {
        /// <summary>
        /// Indicates if the operation is possible to be continued if it left un processed rows on the current attempt.
        /// </summary>
        bool ContinueIfOperationLeft { get; }
        /// <summary>
        /// Gets the current status of operation.
        /// </summary>
        string StatusMessage { get; }
        /// <summary>
        /// Gets the value indicating if the operation is completed successfully without processing all active rows.
        /// </summary>
        bool StopExecuting { get; }
        /// <summary>
        /// Gets the collection of the rows' fields required for the executed operation. These fields are loaded along with an object which row is processed.
        /// </summary>
        ICollection<string> GetRequiredFieldNames();
        /// <summary>
        /// Prepares the operation for execution.
        /// </summary>
        void Prepare(IGridView gridView);
        /// <summary>
        /// Completes the operation.
        /// </summary>
        object Finish();
        /// <summary>
        /// Process the current row.
        /// </summary>
        void ProcessRow(GridViewRowDataItem rowDataItem);
    }
}
