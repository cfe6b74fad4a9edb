/*
 * Store of cache items that is read by string key but set and removed by passing the item itself.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.TopLevelObjects
{
    public interface ITopLevelDirectoryObjectCacheStore
    {
        TopLevelDirectoryObjectCacheStoreItem Get(string key);
        void Set(TopLevelDirectoryObjectCacheStoreItem item);
        void Remove(TopLevelDirectoryObjectCacheStoreItem item);
    }
}
