/*
 * Returns the first result a directory searcher yields, or null when it yields none. Enumeration
 * stops after the first result.
 */
using Daldalio.Adaxes.Adsi.Search;

using Daldalio.Adaxes.Utils;
namespace Daldalio.Adaxes.Utils;

internal static class DirectorySearcherExtenstion
{
	public static AdmSearchResult? GetFirstSearchResult(this DirectorySearcher searcher)
	{
		ExceptionHelper.ThrowIfNull(searcher, nameof(searcher));

		foreach (AdmSearchResult result in searcher)
		{
			return result;
		}
		return null;
	}
}
