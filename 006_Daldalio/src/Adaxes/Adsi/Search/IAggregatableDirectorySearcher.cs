/*
 * Lets a directory searcher add itself to an AdmDirectorySearchAggregator.
 */
namespace Daldalio.Adaxes.Adsi.Search;

internal interface IAggregatableDirectorySearcher
{
	void AddTo(AdmDirectorySearchAggregator aggregator);
}
