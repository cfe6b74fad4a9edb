/*
 * Wraps an interop search aggregator and exposes it directly; GetResultSearcher returns an
 * IDirectorySearcher, and searchers join the aggregator through
 * IDirectorySearcher.AddToAggregator.
 */
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Search;

namespace Daldalio.Adaxes.Web.Common.Directory.Search
{
    public interface IDirectorySearcherAggregator
    {
        IAdmDirectorySearchAggregator WrappedAggregator { get; }
        IDirectorySearcher GetResultSearcher();
    }
}
