/*
 * Exports search results. Each found object gets only the properties its columns need, and the
 * search of the given scope is run synchronously, with the result handed back as a completed task.
 */
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Utils.Binary;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Export;

/// <summary>
/// Exports the objects that the search scope finds.
/// </summary>
[ServiceRegistration]
public class SearchExportOperation : ExportOperation
{
    public SearchExportOperation(SearchExportOperationParams parameters,
                                 IDirectoryObjectProvider objectProvider,
                                 IDirectorySearcherFactory searcherFactory,
                                 ILocalizationContextInitializer localizationContextInitializer,
                                 IBlobPublisher blobPublisher) :
        base(parameters, objectProvider, searcherFactory, localizationContextInitializer, blobPublisher)
    {
    }

    /// <summary>
    /// Searches the scope, fetching only the properties behind the visible, sort and group
    /// columns, with page size 100.
    /// </summary>
    protected override Task<IListItems> GetListItems()
    {
        // Parameters must be of this type; any other type throws InvalidCastException.
        var operationParams = (SearchExportOperationParams)Parameters;

        var createObjectParameters = new CreateDirectoryObjectDtoParameters();
        // This is a set union, so a property needed by several columns is listed only once.
        createObjectParameters.PropertiesToCopy.UnionWith(GetPropertiesToFetch(GetAllColumns()));
        var searcher = SearcherFactory.CreateSearcher(operationParams.SearchScope, createObjectParameters);
        // Execute2 is called before the method returns; Task.FromResult only wraps its result.
        return Task.FromResult(searcher.Execute2(100));
    }
}
