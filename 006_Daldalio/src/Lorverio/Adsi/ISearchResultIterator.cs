using System.Threading;
using System.Threading.Tasks;

using Daldalio.Lorverio.Adsi.Search;
using Daldalio.Lorverio.Interop.Adsi;

namespace Daldalio.Lorverio.Adsi
{
	public interface ISearchResultIterator : IAdmSearchResultIterator
	{
		ClientContext ClientContext { get; }
		bool Pipelined { get; }
		/// <summary>
		/// With useCacheOnly set, advancing is limited to cached results.
		/// </summary>
		bool MoveNext(bool useCacheOnly);
		Task<bool> MoveNextAsync(CancellationToken cancellationToken = default);
	}
}
