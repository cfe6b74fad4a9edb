/*
 * Disposable iterator over search results, offering all results at once or page by page, each in
 * both sync and async forms.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Models.Directory;


namespace Daldalio.Adaxes.Web.Core.Directory.Search
{
    public interface IDirectorySearchResultIterator : IDisposable
    {
        DirectoryObjectDto[] GetAll();
        Task<DirectoryObjectDto[]> GetAllAsync();
        Task<DirectoryObjectDto[]> GetNextPageAsync();
        DirectoryObjectDto[] GetNextPage();
    }
}
