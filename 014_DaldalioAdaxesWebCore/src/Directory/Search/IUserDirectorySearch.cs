/*
 * Paged search whose call returns the next page of objects asynchronously.
 */
using System.Threading.Tasks;

using Daldalio.Adaxes.Models.Directory;


namespace Daldalio.Adaxes.Web.Core.Directory.Search;

public interface IUserDirectorySearch
{
    Task<DirectoryObjectDto[]> GetNextPageAsync();
}
