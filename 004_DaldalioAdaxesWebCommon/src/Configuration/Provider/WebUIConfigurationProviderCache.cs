/*
 * Stores the provider's cache state behind locks. The single modifiers snapshot is guarded by its
 * own lock object. The per-name cache items sit in an ordinal, case-sensitive dictionary that is
 * locked on itself. Items are created on demand, so a lookup never returns null. Removing or
 * clearing items discards their cached configurations, and later lookups start with empty items
 * that must read from the directory.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Provider
{
    using System;
    using System.Collections.Generic;

    public class WebUIConfigurationProviderCache : IWebUIConfigurationProviderCache
    {
        private WebUIConfigurationModifiersCache modifiersCache;
        private readonly object modifiersCacheSyncRoot = new object();
        private Dictionary<string, WebUIConfigurationCacheItem> configurationItems = new Dictionary<string, WebUIConfigurationCacheItem>(StringComparer.Ordinal);

        public WebUIConfigurationModifiersCache GetModifiersCache()
        {
            lock (this.modifiersCacheSyncRoot)
            {
                return this.modifiersCache;
            }
        }

        public void SetModifiersCache(WebUIConfigurationModifiersCache cache)
        {
            lock (this.modifiersCacheSyncRoot)
            {
                this.modifiersCache = cache;
            }
        }

        public WebUIConfigurationCacheItem GetConfigurationItem(string configurationName)
        {
            if (configurationName == null)
            {
                throw new ArgumentNullException("configurationName");
            }
            // A caller still holding an item that another thread removes keeps using that item,
            // but it is no longer reachable through the dictionary.
            lock (this.configurationItems)
            {
                WebUIConfigurationCacheItem item;
                if (!this.configurationItems.TryGetValue(configurationName, out item))
                {
                    // A new item holds no configuration, so its first GetConfiguration call reads
                    // from the directory.
                    item = new WebUIConfigurationCacheItem(configurationName);
                    this.configurationItems.Add(configurationName, item);
                }
                return item;
            }
        }

        public void RemoveConfigurationItem(string configurationName)
        {
            if (configurationName == null)
            {
                throw new ArgumentNullException("configurationName");
            }
            lock (this.configurationItems)
            {
                // Removing a name that is not present does nothing.
                this.configurationItems.Remove(configurationName);
            }
        }

        public void ClearConfigurationItems()
        {
            lock (this.configurationItems)
            {
                this.configurationItems.Clear();
            }
        }
    }
}
