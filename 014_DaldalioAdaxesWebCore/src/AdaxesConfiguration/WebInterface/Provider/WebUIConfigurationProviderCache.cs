/*
 * Single-instance store shared by providers. It holds the current modifiers snapshot, the lock
 * used to refresh it, and one cache item per configuration name, created on first request. Names
 * are compared case-insensitively, so names that differ only in case share one item.
 */
#nullable disable

using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider;

[ServiceRegistration(typeof(IWebUIConfigurationProviderCache), ServiceRegistrationScope.SingleInstance)]
public class WebUIConfigurationProviderCache : IWebUIConfigurationProviderCache
{
    #region Public
    /// <summary>
    /// The provider holds this lock while rebuilding the snapshot; the snapshot field itself is
    /// read and written without it.
    /// </summary>
    public System.Threading.Lock ModifiersCacheCheckLock => modifiersCacheCheckLock;

    public WebUIConfigurationModifiersCache GetModifiersCache()
    {
        return modifiersCache;
    }

    public void SetModifiersCache(WebUIConfigurationModifiersCache cache)
    {
        modifiersCache = cache;
    }

    public WebUIConfigurationCacheItem GetConfigurationItem(string configurationName)
    {
        if (configurationName == null)
        {
            throw new ArgumentNullException(nameof(configurationName));
        }

        lock (configurationItems)
        {
            // Get-or-create runs under the dictionary lock, so two callers asking for the same
            // name receive the same item.
            if (!configurationItems.TryGetValue(configurationName, out WebUIConfigurationCacheItem item))
            {
                item = new WebUIConfigurationCacheItem(configurationName);
                configurationItems.Add(configurationName, item);
            }

            return item;
        }
    }

    public void RemoveConfigurationItem(string configurationName)
    {
        if (configurationName == null)
        {
            throw new ArgumentNullException(nameof(configurationName));
        }

        lock (configurationItems)
        {
            configurationItems.Remove(configurationName);
        }
    }

    /// <summary>
    /// Clearing only forgets the items; items already handed out keep working but can no longer be
    /// found here.
    /// </summary>
    public void ClearConfigurationItems()
    {
        lock (configurationItems)
        {
            configurationItems.Clear();
        }
    }
    #endregion

    #region Private

    private WebUIConfigurationModifiersCache modifiersCache;
    private readonly System.Threading.Lock modifiersCacheCheckLock = new();
    private readonly Dictionary<string, WebUIConfigurationCacheItem> configurationItems
        = new Dictionary<string, WebUIConfigurationCacheItem>(StringComparer.OrdinalIgnoreCase);

    #endregion
}
