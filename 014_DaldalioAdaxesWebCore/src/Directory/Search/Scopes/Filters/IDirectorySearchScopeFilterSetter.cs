/*
 * Applies filters to a searcher for a base DN using a filter-building context.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters
{
	public interface IDirectorySearchScopeFilterSetter
	{
		void SetFilters(IDirectorySearcher searcher, string baseObjectDN, IBuildLdapFilterContext buildFilterContext);
	}
}
