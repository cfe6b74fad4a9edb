/*
 * Returns a directory searcher for the given query parameters rather than results; the caller
 * executes it.
 */
using Daldalio.Adaxes.Adsi.Search;

namespace Daldalio.Adaxes.ApprovalRequests
{
    public interface IApprovalRequestQueries
    {
        IAdmDirectorySearcher   FindApprovalRequests(
            ApprovalRequestQueryParams  parameters
        );
    }
}
