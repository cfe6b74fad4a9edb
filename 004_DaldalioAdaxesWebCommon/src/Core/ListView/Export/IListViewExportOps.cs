/*
 * Declares an export that is started with parameters, polled for its OperationResult, and can be
 * cancelled.
 */
using Daldalio.Adaxes.Web.Core.OperationExecution;
namespace Daldalio.Adaxes.Web.Common.Core.ListView.Export
{
    public interface IListViewExportOps
    {
        void Start(ListViewExportParams parameters);

        OperationResult GetResult();

        void Cancel();
    }
}
