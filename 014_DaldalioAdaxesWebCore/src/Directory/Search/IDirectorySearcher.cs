using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;


namespace Daldalio.Adaxes.Web.Core.Directory.Search;

/// <summary>
/// Settings take effect on the next Execute call, so set them first.
/// </summary>
public interface IDirectorySearcher
{
    /// <summary>
    /// The criteria that decide which objects the search returns.
    /// </summary>
    Adaxes.Directory.Criteria.Criteria Criteria { get; set; }

    /// <summary>
    /// Gets or sets the page size to retrieve the results.
    /// </summary>
    int PageSize { get; set; }

    /// <summary>
    /// Gets or sets the maximum number of retrieved results.
    /// </summary>
    int SizeLimit { get; set; }

    /// <summary>
    /// Returns or set the sort parameters for the search results.
    /// </summary>
    SortParamsDto SortBy { get; set; }

    /// <summary>
    /// Gets or sets the create object parameters for the result objects.
    /// </summary>
    CreateDirectoryObjectDtoParameters CreateObjectParameters { get; set; }

    /// <summary>
    /// Determines if tombstoned objects should be included in results.
    /// </summary>
    bool Tombstone { get; set; }

    /// <summary>
    /// Registers this searcher so its results are merged by the aggregator.
    /// </summary>
    void AddToAggregator(IDirectorySearcherAggregator aggregator);

    /// <summary>
    /// Executes the search.
    /// </summary>
    /// <returns>An instance of iterator allowing to access search results.</returns>
    IDirectorySearchResultIterator Execute();

    /// <summary>
    /// Returns list items; the threshold sets how many items may remain before more are fetched.
    /// </summary>
    IListItems Execute2(int remainingItemsThreshold);

    /// <summary>
    /// Executes the custom search.
    /// </summary>
    /// <param name="requiredProperties">
    /// Specifies what properties should the search results contain.
    /// If not specified on purpose, the search results contain all the properties. You can specify <see cref="string.Empty"/>
    /// to get the search results with default properties only.</param>
    /// <returns>Found AD objects.</returns>
    AdmSearchResult[] ExecuteAsSearchResults(string[] requiredProperties = null);

    /// <summary>
    /// Gives the underlying searcher for settings this interface does not expose.
    /// </summary>
    IAdmDirectorySearcher GetRawSearcher();
    void AddResultModifier(IDirectorySearchResultModifier modifier);
}
