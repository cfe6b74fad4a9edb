using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.TopLevelObjects;

/// <summary>
/// Impl of top-level dir obj cache store
/// </summary>
[ServiceRegistration(typeof(ITopLevelDirectoryObjectCacheStore),
                     ServiceRegistrationScope.SingleInstance)]
public class TopLevelDirectoryObjectCacheStore :
    TempItemContainer<TopLevelDirectoryObjectCacheStoreItem>,
    ITopLevelDirectoryObjectCacheStore
{
    public TopLevelDirectoryObjectCacheStore(ITimerFactory timerFactory)
        : base(timerFactory, TopLevelDirectoryObjectCacheStoreItem.IdleTime)
    {
    }

    /// <summary>
    /// Gets cached item for given key or returns null
    /// </summary>
    public TopLevelDirectoryObjectCacheStoreItem Get(string key)
    {
        // Throws on a null or empty key, so GetKey must always return a non-empty value.
        ExceptionHelper.ThrowIfNullOrEmpty(key, nameof(key));

        TopLevelDirectoryObjectCacheStoreItem item;
        if (!TryGet(key, out item))
        {
            return null;
        }
        return item;
    }

    /// <summary>
    /// Explicit interface implementation, redirects calls to base class
    /// </summary>
    void ITopLevelDirectoryObjectCacheStore.Set(TopLevelDirectoryObjectCacheStoreItem item)
    {
        base.Set(item);
    }

    /// <summary>
    /// Explicit interface implementation, redirects calls to base class
    /// </summary>
    void ITopLevelDirectoryObjectCacheStore.Remove(TopLevelDirectoryObjectCacheStoreItem item)
    {
        base.Remove(item);
    }
}
