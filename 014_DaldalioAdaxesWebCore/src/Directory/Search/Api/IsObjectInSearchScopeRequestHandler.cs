/*
 * Answers whether a directory object falls within a search scope by running a search over that
 * scope restricted to the object itself. A searcher is built from the scope. The object's own
 * criteria are either set as the searcher's criteria or ANDed onto criteria the scope already
 * carries. The result is true when the search returns at least one object.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Directory.Criteria;
using WebCommon = Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Api;

[ServiceRegistration(typeof(IRequestHandler<IsObjectInSearchScopeRequest, bool>))]
public class IsObjectInSearchScopeRequestHandler : IRequestHandler<IsObjectInSearchScopeRequest, bool>
{
    private readonly IDirectorySearcherFactory searcherFactory;

    public IsObjectInSearchScopeRequestHandler(IDirectorySearcherFactory searcherFactory)
    {
        if (searcherFactory == null)
        {
            throw new ArgumentNullException(nameof(searcherFactory));
        }

        this.searcherFactory = searcherFactory;
    }

    public async Task<bool> Handle(IsObjectInSearchScopeRequest request, CancellationToken cancellationToken)
    {
        if (request == null)
        {
            throw new ArgumentNullException(nameof(request));
        }

        IDirectorySearcher searcher = this.searcherFactory.CreateSearcher(
            request.SearchScope, new CreateDirectoryObjectDtoParameters(), null, CreateSearcherOptions.None);

        // name and type
        if (searcher.Criteria == null)
        {
            searcher.Criteria = request.DirectoryObject.ToCriteria();
        }
        else
        {
            // AND keeps the scope's own conditions, so an object that fails them is not found even
            // if its name and type match.
            searcher.Criteria = searcher.Criteria.MergeWith(request.DirectoryObject.ToCriteria(), LogicalOperator.And);
        }

        IDirectorySearchResultIterator searchResult = searcher.Execute();
        searcher.SizeLimit = 1; // one directory object is enough to identify the scope

        using (searchResult)
        {
            // The using block disposes the iterator after all results are read, and also when
            // reading throws.
            return (await searchResult.GetAllAsync()).Length > 0;
        }
    }
}
