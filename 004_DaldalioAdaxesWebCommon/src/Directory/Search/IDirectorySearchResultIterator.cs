/*
 * Reads directory search results either all at once, synchronously or asynchronously, or one page
 * at a time; being IDisposable, it can be scoped with a using block.
 */
using Daldalio.Adaxes.Adsi;
using System;
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.Common.Directory.Search
{
    public interface IDirectorySearchResultIterator : IDisposable
    {
        DirectoryObject[] GetAll();
        Task<DirectoryObject[]> GetAllAsync();
        Task<DirectoryObject[]> GetNextPageAsync();
    }
}
