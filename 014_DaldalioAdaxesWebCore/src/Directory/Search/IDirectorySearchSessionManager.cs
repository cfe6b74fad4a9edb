/*
 * Creates search sessions from root definitions asynchronously, then fetches, renews or deletes
 * them by their Guid id.
 */
using System;
using System.Threading.Tasks;

using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;


namespace Daldalio.Adaxes.Web.Core.Directory.Search
{
    public interface IDirectorySearchSessionManager
    {
        Task<IDirectorySearchSession> CreateSession(CreateDirectorySearchSessionRootDto[] roots);
        IDirectorySearchSession GetSession(Guid id);
        void Renew(Guid id);
        void Delete(Guid id);
    }
}
