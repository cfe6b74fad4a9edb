/*
 * Serves web interface configurations through a shared cache with two layers. The first layer is
 * per-name cache items that follow each directory object's update number. The second is a
 * modifiers snapshot recording the state of every modifier's changes tracker. Before the cache is
 * used, the snapshot is checked at most once per check period. If any tracker reports a change,
 * every cached configuration is dropped, because modifiers put in data that the per-name update
 * numbers do not follow. The cache's lock lets only one caller refresh the snapshot at a time,
 * while others may keep serving the last built configuration.
 */
#nullable disable

using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.Logging;
using LogStrings = Daldalio.Adaxes.Web.Core.Utils.LogStrings;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider;

public class WebUIConfigurationProvider : WebUIConfigurationProviderBase
{
    #region Public

    public WebUIConfigurationProvider(
        IDirectoryObjectProvider directoryObjectProvider,
        IEnumerable<IWebUIConfigurationModifier> modifiers,
        IEmbeddedTranslationProvider embeddedTranslationProvider,
        IWebUIConfigurationProviderCache cache,
        ILogger logger,
        TimeSpan checkCachePeriod)
        : base(directoryObjectProvider, modifiers, embeddedTranslationProvider)
    {
        this.cache = cache;
        this.logger = logger;
        this.checkCachePeriod = checkCachePeriod;
        // CreateConfiguration is passed as the factory, so each rebuilt cache item goes through
        // every modifier.
        getConfigurationContext = new GetConfigurationContext(directoryObjectProvider,
            CreateConfiguration, this.checkCachePeriod);
    }

    public override void ResetCache()
    {
        cache.ClearConfigurationItems();
    }

    public override WebInterfaceConfigurationBase GetConfiguration(string configurationName,
        GetConfigurationOptions options)
    {
        // IgnoreCache uses a new item that is not stored, so the configuration is always read
        // fresh and modifier state is not checked.
        if ((options & GetConfigurationOptions.IgnoreCache) != 0)
        {
            WebUIConfigurationCacheItem configItem = new WebUIConfigurationCacheItem(configurationName);
            return configItem.GetConfiguration(getConfigurationContext, false);
        }
        else
        {
            bool forceCheckCache = (options & GetConfigurationOptions.ForceCheckCache) != 0;

            if (forceCheckCache)
            {
                CheckModifiersCache(CheckModifiersCacheMode.Forced);
            }
            else
            {
                // A false result means another caller is refreshing an existing snapshot; instead
                // of waiting, the last built configuration is returned if there is one.
                if (!CheckModifiersCache(CheckModifiersCacheMode.Optional))
                {
                    WebInterfaceConfigurationBase cachedConfiguration =
                         cache.GetConfigurationItem(configurationName).GetConfigurationCached();
                     if (cachedConfiguration != null)
                     {
                          return cachedConfiguration;
                     }
                }

                // Required waits for the lock when a refresh is due, so the item below is never
                // read against a missing or expired snapshot; when the snapshot is fresh, it
                // returns at once.
                CheckModifiersCache(CheckModifiersCacheMode.Required);
            }

            WebUIConfigurationCacheItem item = cache.GetConfigurationItem(configurationName);
            WebInterfaceConfigurationBase configuration = item.GetConfiguration(getConfigurationContext, forceCheckCache);

            // A null result means the name is not found in the directory; the empty item is
            // removed so unknown names do not pile up in the cache.
            if (configuration == null)
            {
                cache.RemoveConfigurationItem(configurationName);
            }

            return configuration;
        }
    }

    /// <summary>
    /// Double-checked refresh: freshness is tested without the lock, the lock is taken (or Optional
    /// mode gives up), freshness is tested again, and then tracker states are compared. It returns
    /// false only when Optional mode could not get the lock.
    /// </summary>
    private bool CheckModifiersCache(CheckModifiersCacheMode mode)
    {
        var currentCache = cache.GetModifiersCache();
        if (mode != CheckModifiersCacheMode.Forced && !NeedCheckedModifiers(currentCache))
        {
            return true;
        }

        var modifiersCacheCheckLock = cache.ModifiersCacheCheckLock;

        // Optional mode uses TryEnter only when an older snapshot exists; with none, there is
        // nothing to fall back on, so it blocks like Required.
        if (mode == CheckModifiersCacheMode.Optional && currentCache != null)
        {
            if (!modifiersCacheCheckLock.TryEnter())
            {
                return false;
            }
        }
        else
        {
            modifiersCacheCheckLock.Enter();
        }

        try
        {
            currentCache = cache.GetModifiersCache();
            if (mode != CheckModifiersCacheMode.Forced && !NeedCheckedModifiers(currentCache))
            {
                return true;
            }

            // When a tracker reports a change, or the check fails, all cached configurations are
            // cleared before the new snapshot is stored. A failed check stores null, so the next
            // call checks again.
            bool isUpToDate = IsModifiersCacheUpToDate(currentCache, out var newCache);
            if (!isUpToDate)
            {
                cache.ClearConfigurationItems();
            }
            cache.SetModifiersCache(newCache);
        }
        finally
        {
            modifiersCacheCheckLock.Exit();
        }

        return true;
    }

    /// <summary>
    /// Optional may give up when the lock is busy, Required waits, and Forced waits and refreshes
    /// even inside the check period.
    /// </summary>
    enum CheckModifiersCacheMode
    {
        Optional,
        Required,
        Forced
    }

    /// <summary>
    /// True when there is no snapshot or its check time plus the period has passed; for example, a
    /// snapshot checked at 10:00:00 with a 1 minute period needs checking after 10:01:00.
    /// </summary>
    private bool NeedCheckedModifiers(WebUIConfigurationModifiersCache lastKnownCache)
    {
        if (lastKnownCache == null)
        {
            return true;
        }

        return lastKnownCache.CheckTime.Add(checkCachePeriod) < DateTime.Now;
    }

    private bool IsModifiersCacheUpToDate(WebUIConfigurationModifiersCache lastKnownCache,
        out WebUIConfigurationModifiersCache newCache)
    {
        logger.Trace(LogStrings.EnterMethodTemplate, "WebUIConfigurationProvider.IsModifiersCacheUpToDate");

        // Ordinal keys, so modifier Ids that differ only in case get separate entries.
        var items = new Dictionary<string, object>(StringComparer.Ordinal);
        bool isUpToDate = true;
        try
        {
            foreach (var modifier in Modifiers)
            {
                var changesTracker = modifier.GetChangesTracker();
                if (changesTracker != null)
                {
                    object oldStateSnapshot = null;
                    // With no earlier snapshot, or none for this modifier, the tracker receives
                    // null as its old state.
                    lastKnownCache?.Items.TryGetValue(modifier.Id, out oldStateSnapshot);
                    var result = changesTracker.IsUpToDate(oldStateSnapshot);
                    if (!result.IsUpToDate)
                    {
                        isUpToDate = false;
                    }
                    // The new state is stored even for trackers that are up to date, so the next
                    // comparison starts from the latest state; Add throws on a repeated Id, which
                    // ends in the catch below.
                    items.Add(modifier.Id, result.NewStateSnapshot);
                }
            }

            newCache = new WebUIConfigurationModifiersCache(DateTime.Now, items);
            logger.Trace(LogStrings.ExitMethodWithResultTemplate, "WebUIConfigurationProvider.IsModifiersCacheUpToDate", isUpToDate);
            return isUpToDate;
        }
        catch (Exception)
        {
            // Any exception counts as changed and yields no new snapshot.
            logger.Trace(LogStrings.ExitMethodWithResultTemplate, "WebUIConfigurationProvider.IsModifiersCacheUpToDate", false);
            newCache = null;
            return false;
        }
    }

    private readonly IWebUIConfigurationProviderCache cache;
    private readonly ILogger logger;
    private readonly TimeSpan checkCachePeriod;
    private readonly GetConfigurationContext getConfigurationContext;

    #endregion
}
