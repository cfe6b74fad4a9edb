/*
 * Exposes one searcher over the results gathered by the aggregator.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Search
{
    public interface IDirectorySearcherAggregator
    {
        IDirectorySearcher GetResultSearcher();
    }
}
