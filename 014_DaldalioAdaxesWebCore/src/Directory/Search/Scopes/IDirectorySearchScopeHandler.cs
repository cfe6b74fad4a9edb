/*
 * Handler for one kind of search scope: reports whether it takes a scope, then makes a searcher
 * builder for it from the context.
 */
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;


namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes
{
    public interface IDirectorySearchScopeHandler
    {
        bool CanHandler(DirectorySearchScopeDto scope);
        IScopeDirectorySearcherBuilder CreateSearcherBuilder(DirectorySearchScopeDto scope, ICreateDirectorySearcherContext context);
    }
}
