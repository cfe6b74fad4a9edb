/*
 * Declares lookups of directory objects by DirectoryObjectKey or by WellKnownDirectoryObject
 * alias, in asynchronous, synchronous and Fast variants, plus an asynchronous backend-object
 * lookup and the DN of a well-known object.
 */
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.Common.Directory
{
    public interface IAdmObjectProvider
    {
        Task<IAdmTopWrapper> GetObjectAsync(DirectoryObjectKey key);
        IAdmTopWrapper GetObject(DirectoryObjectKey key);
        IAdmTopWrapper GetObjectFast(DirectoryObjectKey key);
        Task<IAdmTopWrapper> GetWellKnownObjectAsync(WellKnownDirectoryObject alias);
        Task<IAdmTopWrapper> GetBackendObjectAsync(DirectoryObjectKey key);
        IAdmTopWrapper GetWellKnownObject(WellKnownDirectoryObject alias);
        IAdmTopWrapper GetWellKnownObjectFast(WellKnownDirectoryObject alias);
        string GetWellKnownObjectDN(WellKnownDirectoryObject alias);
    }
}
