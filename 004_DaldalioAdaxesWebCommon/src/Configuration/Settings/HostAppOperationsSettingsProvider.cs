/*
 * Caches host application operation settings by configuration name and creates them through the
 * abstract CreateHostAppOperationSettings when an entry is missing or stale. A cached entry is
 * reused only when the configuration's current hash code matches the one stored with it. A changed
 * configuration under the same name therefore replaces its entry. Configurator configurations
 * bypass the cache and get fresh settings on every call. Lookup, creation and storing all run
 * under one lock on the dictionary, so concurrent callers never build settings for the same cached
 * name at once.
 */
using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Common.Settings;

namespace Daldalio.Adaxes.Web.Common.Configuration.Settings
{
    public abstract class HostAppOperationsSettingsProvider : IHostAppOperationsSettingsProvider
    {
        /// <summary>
        /// Names are compared case-insensitively, so "Portal" and "portal" share one entry.
        /// </summary>
        private readonly Dictionary<string, RestrictorCacheItem> restrictorsCache =
            new Dictionary<string, RestrictorCacheItem>(StringComparer.OrdinalIgnoreCase);


        #region IHostAppOperationsSettingsProvider Members

        public IHostAppOperationsSettings GetHostAppOperationsSettings(WebInterfaceConfigurationBase configuration)
        {
            if (!UseCache(configuration))
                return CreateHostAppOperationSettings(configuration);

            // For example, if "Portal" was cached with hash 42 and the configuration now hashes to
            // 57, the settings are rebuilt and the entry is overwritten.
            int hashCode = configuration.GetHashCode();
            string name = configuration.Name;
            lock (restrictorsCache)
            {
                RestrictorCacheItem item;
                if (restrictorsCache.TryGetValue(name, out item) && item.ConfigurationHashCode == hashCode)
                {
                    return item.HostAppOperationsSettings;
                }
                var settings = CreateHostAppOperationSettings(configuration);
                restrictorsCache[name] = new RestrictorCacheItem(settings, hashCode);
                return settings;
            }
        }

        #endregion

        #region Protected Members

        protected abstract IHostAppOperationsSettings CreateHostAppOperationSettings(WebInterfaceConfigurationBase configuration);
        #endregion

        #region Helpers

        private static bool UseCache(WebInterfaceConfigurationBase configuration)
        {
            // Only configurator configurations skip the cache.
            return configuration.Type != Models.WebApp.WebInterfaceConfiguration.WebInterfaceConfigurationType.Configurator;
        }
        #endregion

        #region RestrictorCacheItem

        private class RestrictorCacheItem
        {
            private readonly IHostAppOperationsSettings hostAppSettings;
            private readonly int configurationHashCode;


            public RestrictorCacheItem(IHostAppOperationsSettings hostAppSettings, int configurationHashCode)
            {
                this.hostAppSettings = hostAppSettings;
                this.configurationHashCode = configurationHashCode;
            }


            public IHostAppOperationsSettings HostAppOperationsSettings
            {
                get { return hostAppSettings; }
            }

            public int ConfigurationHashCode
            {
                get { return configurationHashCode; }
            }


        }
        #endregion

    }
}
