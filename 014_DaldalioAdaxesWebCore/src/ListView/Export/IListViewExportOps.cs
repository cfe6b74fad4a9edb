using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Core.ListView.Export
{
    /// <summary>
    /// Provides methods to export list view data to the report file.
    /// </summary>
    public interface IListViewExportOps
    {
        /// <summary>
        /// Starts export of list view data to the report file asynchronously.
        /// </summary>
        /// <param name="parameters">
        /// Operation parameters to use.
        /// </param>
        void Start(ListViewExportParams parameters);

        /// <summary>
        /// Retrives operation result or returns null if operation is in progress.
        /// </summary>
        OperationResult GetResult();

        /// <summary>
        /// Requests that the operation be cancelled (see implementation-specific details).
        /// </summary>
        void Cancel();
    }
}
