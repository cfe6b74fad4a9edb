/*
 * Abstract base for search scopes; each subclass reports its kind through ScopeType.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Search
{
	public abstract class DirectorySearchScope
	{
		public abstract DirectorySearchScopeType ScopeType { get; }
	}
}
