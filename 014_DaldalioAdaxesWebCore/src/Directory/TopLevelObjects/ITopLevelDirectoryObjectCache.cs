/*
 * Cache of top-level objects: Create makes an entry for the given dependencies, Set stores it, and
 * Get returns the stored entry.
 */
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;


namespace Daldalio.Adaxes.Web.Core.Directory.TopLevelObjects
{
    public interface ITopLevelDirectoryObjectCache
    {
        ITopLevelDirectoryObjectCacheEntry Get();
        ITopLevelDirectoryObjectCacheEntry Create(TopLevelDirectoryObjectCacheDependencies dependencies);
        void Set(ITopLevelDirectoryObjectCacheEntry entry);
    }
}
