/*
 * Retrieves directory objects one page at a time, asynchronously, in the same shape as the
 * iterator's GetNextPageAsync.
 */
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.Common.Directory.Search
{
    public interface IUserDirectorySearch
    {
        Task<DirectoryObject[]> GetNextPageAsync();
    }
}
