/*
 * Describes a configurable directory searcher. Settable properties hold the filter, page size,
 * size limit, tombstone and virtual-root switches, object-creation parameters and a result filter.
 * Three Execute methods run the search and return its results in different shapes: an iterator, a
 * list-item wrapper built with a remaining-items threshold, or raw search results limited to the
 * named properties. AddToAggregator hands the searcher to an aggregator, and GetRawSearcher
 * exposes the underlying interop searcher.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Common.Core.ListItems;
using Daldalio.Adaxes.Adsi.Search;

namespace Daldalio.Adaxes.Web.Common.Directory.Search
{
    public interface IDirectorySearcher
    {
        string SearchFilter { get; set; }
        int PageSize { get; set; }
        int SizeLimit { get; set; }
        CreateDirectoryObjectParameters CreateObjectParameters { get; set; }
        bool Tombstone { get; set; }
        bool VirtualRoot { get; set; }
        DirectorySearchResultFilter SearchResultFilter { get; set; }

        void AddToAggregator(IDirectorySearcherAggregator aggregator);
        IDirectorySearchResultIterator Execute();
        IAdmListItemsWrapper ExecuteAsItems(int remainingItemsThreshold);
        AdmSearchResult[] ExecuteAsSearchResults(string[] requiredProperties);
        IAdmDirectorySearcher2 GetRawSearcher();
    }
}
