/*
 * A handler reports whether it accepts a scope filter and, for such a filter, builds its setters
 * from the searcher context.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters
{
	public interface IDirectorySearchScopeFilterHandler
	{
		bool CanHandle(DirectorySearchScopeFilter filter);
		DirectorySearchScopeFilterSetters CreateFilterSetters(DirectorySearchScopeFilter filter, ICreateDirectorySearcherContext context);
	}
}
