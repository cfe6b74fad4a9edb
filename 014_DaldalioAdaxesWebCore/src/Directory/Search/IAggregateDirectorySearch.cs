/*
 * Creates an aggregator of searchers, with duplicate tracking chosen by the caller.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Search
{
    public interface IAggregateDirectorySearch
    {
        IDirectorySearcherAggregator CreateAggregator(bool trackDuplicates);
    }
}
