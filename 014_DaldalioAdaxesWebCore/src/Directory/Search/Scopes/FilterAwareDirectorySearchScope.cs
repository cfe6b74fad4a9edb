/*
 * Adds to the base scope an optional IncludeOnly filter, which the builder hands to a filter
 * handler to produce per-search filter setters.
 */
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes
{
    public abstract class FilterAwareDirectorySearchScope: DirectorySearchScope
    {
        private DirectorySearchScopeFilter includeOnly;

        public DirectorySearchScopeFilter IncludeOnly
        {
            get { return includeOnly; }
            set { includeOnly = value; }
        }
    }
}
