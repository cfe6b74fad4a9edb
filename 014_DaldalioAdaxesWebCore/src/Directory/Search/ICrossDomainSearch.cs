/*
 * Gives a searcher that spans all domains rather than one.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Search
{
    public interface ICrossDomainSearch
    {
        IDirectorySearcher FindInAllDomains();
    }
}
