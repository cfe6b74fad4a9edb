/*
 * A result source that yields nothing: both fetch paths only mark the search as completed, and the
 * async one finishes synchronously, returning an already-completed task.
 */
using System.Threading;
using System.Threading.Tasks;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Adsi.Search
{
    internal class EmptySearchResultSource : SearchResultSource
    {
        public EmptySearchResultSource(ClientContext clientContext)
            : base(clientContext)
        {
        }

        protected override void Fetch(SearchFetchingResultBuilder resultBuilder)
        {
            resultBuilder.SetSearchIsCompleted();
        }

        protected override Task FetchAsync(SearchFetchingResultBuilder resultBuilder, CancellationToken cancellationToken)
        {
            Fetch(resultBuilder);
            return Task.FromResult<int>(0);
        }
    }
}
