/*
 * Resolves a list of keys to directory objects and returns them in a dictionary keyed by
 * DirectoryObjectKey. The synchronous and asynchronous variants take identical arguments.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.Common.Directory
{
    public interface IDirectoryObjectKeyResolver
    {
        IDictionary<DirectoryObjectKey, DirectoryObject> ResolveObjectKeys(IList<DirectoryObjectKey> keys, CreateDirectoryObjectParameters createObjectParams);

        Task<IDictionary<DirectoryObjectKey, DirectoryObject>> ResolveObjectKeysAsync(IList<DirectoryObjectKey> keys, CreateDirectoryObjectParameters createObjectParams);
    }
}
