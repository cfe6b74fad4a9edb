/*
 * Declares a locked-out accounts search scope filter that carries no settings of its own.
 */
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters;

namespace Daldalio.Adaxes.Web.App.Directory.Search.Scopes.Filters
{
	public class LockedOutAccountsDirectorySearchScopeFilter :
		DirectorySearchScopeFilter
	{
		public const string TypeName = "LockedOutAccounts";
	}
}
