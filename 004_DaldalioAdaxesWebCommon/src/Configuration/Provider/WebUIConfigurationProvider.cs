/*
 * Serves web UI configurations by name through a shared cache and applies modifiers in priority
 * order. Before each lookup, at most once per check period, it asks every modifier's changes
 * tracker whether its directory data moved on. If any has, all cached configurations are cleared
 * so they are rebuilt with fresh modifier output. Built-in configurations are read and modified on
 * every call and never cached. The async name lookup simply wraps the synchronous one.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Provider
{
    using Daldalio.Adaxes.Web.Common.Directory;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public class WebUIConfigurationProvider : IWebUIConfigurationProvider
    {
        private readonly IAdmObjectProvider admObjectProvider;
        private readonly List<IWebUIConfigurationModifier> modifiers;
        private readonly IWebUIConfigurationProviderCache cache;
        private readonly TimeSpan checkCachePeriod;
        private readonly GetConfigurationContext getConfigurationContext;

        public WebUIConfigurationProvider(IAdmObjectProvider admObjectProvider, IEnumerable<IWebUIConfigurationModifier> modifiers, IWebUIConfigurationProviderCache cache, TimeSpan checkCachePeriod)
        {
            if (admObjectProvider == null)
            {
                throw new ArgumentNullException("admObjectProvider");
            }
            if (modifiers == null)
            {
                throw new ArgumentNullException("modifiers");
            }
            if (cache == null)
            {
                throw new ArgumentNullException("cache");
            }
            this.admObjectProvider = admObjectProvider;
            this.modifiers = new List<IWebUIConfigurationModifier>(modifiers);
            // Sorts ascending, so a lower Priority runs first. List.Sort is not stable, so
            // modifiers with equal priority have no fixed relative order.
            this.modifiers.Sort(new Comparison<IWebUIConfigurationModifier>((m1, m2) => m1.Priority - m2.Priority));
            this.cache = cache;
            this.checkCachePeriod = checkCachePeriod;
            // One context, carrying the sorted modifier list and check period, is shared by every
            // cache item.
            this.getConfigurationContext = new GetConfigurationContext(this, admObjectProvider, this.modifiers, this.checkCachePeriod);
        }

        /// <summary>
        /// Reads and modifies the built-in configuration on every call. The result is not stored in
        /// the cache, and a missing ID returns null.
        /// </summary>
        public async Task<WebUIConfiguration> GetBuiltInConfigurationAsync(string configurationId)
        {
            IAdmWebUIConfigurationContainerWrapper wellKnownObject = (IAdmWebUIConfigurationContainerWrapper)await this.admObjectProvider.GetWellKnownObjectAsync(WellKnownDirectoryObject.WebUIConfigurationContainer);
            IAdmWebUIConfigurationWrapper builtInConfigurationWrapper = wellKnownObject.GetBuiltInConfigurationWrapper(configurationId);
            if (builtInConfigurationWrapper == null)
            {
                return null;
            }
            WebUIConfiguration configuration;
            IAdmWebUICommonSignInConfigurationWrapper wrapper = builtInConfigurationWrapper as IAdmWebUICommonSignInConfigurationWrapper;
            if (wrapper != null)
            {
                configuration = wrapper.GetConfiguration();
            }
            else
            {
                configuration = ((IAdmWebUITypeConfigurationWrapper)builtInConfigurationWrapper).GetConfiguration();
            }
            foreach (IWebUIConfigurationModifier modifier in this.modifiers)
            {
                modifier.ModifyConfiguration(configuration);
            }
            configuration.MakeReadOnly();
            return configuration;
        }

        public virtual void ResetCache()
        {
            this.cache.ClearConfigurationItems();
        }

        public virtual WebUIConfiguration GetConfiguration(string configurationName, bool resetCache)
        {
            // Runs first so that stale modifier data clears the cache before the item is fetched
            // and read.
            this.CheckModifiersCache();
            if (resetCache)
            {
                // Dropping the item means GetConfigurationItem creates an empty one, which forces
                // a fresh directory read.
                this.cache.RemoveConfigurationItem(configurationName);
            }
            WebUIConfiguration configuration = this.cache.GetConfigurationItem(configurationName).GetConfiguration(this.getConfigurationContext);
            if (configuration == null)
            {
                // Removes the item for a missing configuration so that no empty entry stays in the
                // cache.
                this.cache.RemoveConfigurationItem(configurationName);
            }
            return configuration;
        }

        /// <summary>
        /// Runs the synchronous lookup on the caller's thread and returns an already completed
        /// task.
        /// </summary>
        public Task<WebUIConfiguration> GetConfigurationAsync(string configurationName, bool resetCache) => 
            Task.FromResult<WebUIConfiguration>(this.GetConfiguration(configurationName, resetCache));

        private void CheckModifiersCache()
        {
            WebUIConfigurationModifiersCache modifiersCache = this.cache.GetModifiersCache();
            // Checks on the first call, when no snapshot exists, and then only once the period
            // since the last snapshot has passed.
            if ((modifiersCache == null) || (modifiersCache.CheckTime.Add(this.checkCachePeriod) < DateTime.Now))
            {
                WebUIConfigurationModifiersCache cache2;
                // A new snapshot is stored even when everything is up to date, which restarts the
                // period and records the trackers' latest states.
                if (!this.IsModifiersCacheUpToDate(modifiersCache, out cache2))
                {
                    this.cache.ClearConfigurationItems();
                }
                this.cache.SetModifiersCache(cache2);
            }
        }

        /// <summary>
        /// Modifiers whose tracker is null are left out of the snapshot. Every remaining tracker is
        /// queried even after one reports a change, so the new snapshot is complete. With no
        /// previous snapshot, each tracker receives null as its last known state.
        /// </summary>
        private bool IsModifiersCacheUpToDate(WebUIConfigurationModifiersCache lastKnownCache, out WebUIConfigurationModifiersCache newCache)
        {
            Dictionary<string, object> items = new Dictionary<string, object>(StringComparer.Ordinal);
            DateTime now = DateTime.Now;
            bool flag = true;
            foreach (IWebUIConfigurationModifier modifier in this.modifiers)
            {
                IDirectoryChangesTracker changesTracker = modifier.GetChangesTracker();
                if (changesTracker != null)
                {
                    object lastKnownState = null;
                    if (lastKnownCache != null)
                    {
                        lastKnownCache.Items.TryGetValue(modifier.Id, out lastKnownState);
                    }
                    TrackDirectoryChangesResult result = changesTracker.IsUpToDate(lastKnownState);
                    // One stale tracker is enough to make the whole result false.
                    if (!result.IsUpToDate)
                    {
                        flag = false;
                    }
                    // Dictionary.Add throws ArgumentException if two tracked modifiers share an
                    // Id.
                    items.Add(modifier.Id, result.NewStateSnapshot);
                }
            }
            newCache = new WebUIConfigurationModifiersCache(now, items);
            return flag;
        }
    }
}
