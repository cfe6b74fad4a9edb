/*
 * Extends the search result iterator with a client context, a pipelined flag, a cache-only
 * synchronous step, and an async step whose token defaults to none.
 */
using System.Threading;
using System.Threading.Tasks;

using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Adsi
{
	public interface ISearchResultIterator : IAdmSearchResultIterator
	{
		ClientContext ClientContext { get; }
		bool Pipelined { get; }
		bool MoveNext(bool useCacheOnly);
		Task<bool> MoveNextAsync(CancellationToken cancellationToken = default);
	}
}
