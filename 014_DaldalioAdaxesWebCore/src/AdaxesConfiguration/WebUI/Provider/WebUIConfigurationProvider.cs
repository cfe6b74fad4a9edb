/*
 * Serves web interface configuration snapshots through a shared cache and keeps that cache in step
 * with the snapshot modifiers. Modifiers are sorted by ascending Priority once, and that order is
 * used both when building built-in snapshots and in the context handed to cache items. Before each
 * cached lookup, the provider may ask every modifier's change tracker whether its state has
 * changed. If any tracker reports a change, all cached configurations are dropped and the new
 * tracker snapshots are stored with the check time.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Provider
{
	public class WebUIConfigurationProvider : IWebUIConfigurationProvider
	{

		private readonly IDirectoryObjectProvider directoryObjectProvider;
		private readonly List<IWebUIConfigurationSnapshotModifier> modifiers;
		private readonly IWebUIConfigurationProviderCache cache;
		private readonly TimeSpan checkCachePeriod;

		private readonly GetConfigurationContext getConfigurationContext;

		public WebUIConfigurationProvider(
			IDirectoryObjectProvider directoryObjectProvider,
			IEnumerable<IWebUIConfigurationSnapshotModifier> modifiers,
			IWebUIConfigurationProviderCache cache,
			TimeSpan checkCachePeriod)
		{
			if (directoryObjectProvider == null)
				throw new ArgumentNullException("directoryObjectProvider");
			if (modifiers == null)
				throw new ArgumentNullException("modifiers");
			if (cache == null)
				throw new ArgumentNullException("cache");

			this.directoryObjectProvider = directoryObjectProvider;
			this.modifiers = new List<IWebUIConfigurationSnapshotModifier>(modifiers);
			// Ascending Priority, so a modifier with a lower Priority value runs earlier.
			this.modifiers.Sort((m1, m2) => m1.Priority - m2.Priority);
			this.cache = cache;
			this.checkCachePeriod = checkCachePeriod;

			// Created once and reused for every cache lookup. It carries the sorted modifier list
			// and the check period the cache items rely on.
			this.getConfigurationContext = new GetConfigurationContext(
				this, directoryObjectProvider, this.modifiers, this.checkCachePeriod);
		}

		/// <summary>
		/// Loads a built-in configuration straight from the directory without using the cache. It
		/// builds a snapshot from either the common sign-in type or the web interface type, runs
		/// every modifier over it in priority order, then seals it. It returns null when no
		/// built-in configuration has that id.
		/// </summary>
		public async Task<WebUIConfigurationSnapshot> GetBuiltInConfigurationAsync(string configurationId)
		{
			var configurationContainer = await this.directoryObjectProvider.GetWellKnownObjectAsync<IWebUIConfigurationContainer>(
				WellKnownDirectoryObject.WebUIConfigurationContainer);
			var configuration = configurationContainer.GetBuiltInConfiguration(configurationId);
			if (configuration == null) return null;

			WebUIConfigurationSnapshot configurationSnapshot;
			// Anything that is not a common sign-in configuration is assumed to be a web interface
			// type configuration; the cast throws if it is neither.
			var commonSignInConfiguration = configuration as IWebUICommonSignInConfiguration;
			if (commonSignInConfiguration != null) 
				configurationSnapshot = commonSignInConfiguration.GetSnapshot();
			else
				configurationSnapshot = ((IWebUITypeConfiguration)configuration).GetSnapshot();
				
			foreach (var modifier in this.modifiers) modifier.ModifyConfiguration(configurationSnapshot);

			// Modifiers must all run before this call, since they change the snapshot in place.
			configurationSnapshot.MakeReadOnly();

			return configurationSnapshot;
		}

		public virtual void ResetCache()
		{
			this.cache.ClearConfigurationItems();
		}

		/// <summary>
		/// Checks modifier state first, so stale items are cleared before the lookup. When the
		/// cache item yields null, its entry is removed so the next call starts from a fresh item.
		/// </summary>
		public virtual WebUIConfigurationSnapshot GetConfiguration(
			string configurationName,
			bool forceCheckCache)
		{
			this.CheckModifiersCache(forceCheckCache);

			var cacheItem = this.cache.GetConfigurationItem(configurationName);

			var snapshot = cacheItem.GetConfiguration(this.getConfigurationContext, forceCheckCache);
			if (snapshot == null) this.cache.RemoveConfigurationItem(configurationName);
			return snapshot;
		}

		/// <summary>
		/// Runs the synchronous lookup and wraps the already computed result in a completed task.
		/// </summary>
		public Task<WebUIConfigurationSnapshot> GetConfigurationAsync(string configurationName, bool resetCache)
		{
			return Task.FromResult(this.GetConfiguration(configurationName, resetCache));
		}

		/// <summary>
		/// Re-checks modifier state when no modifiers cache exists, when the check is forced, or
		/// when checkCachePeriod has passed since the last check. Example: with a period of 5
		/// minutes, a call 3 minutes after the last check skips the check, while one 6 minutes
		/// after runs it.
		/// </summary>
		private void CheckModifiersCache(bool forceCheckCache)
		{
			var modifiersCache = this.cache.GetModifiersCache();

			if (modifiersCache == null ||
				forceCheckCache ||
				modifiersCache.CheckTime.Add(this.checkCachePeriod) < DateTime.Now)
			{
				WebUIConfigurationModifiersCache newCache;
				if (this.IsModifiersCacheUpToDate(modifiersCache, out newCache) == false)
				{
					this.cache.ClearConfigurationItems();
				}
				// Stored even when nothing changed, which resets CheckTime and starts a new
				// period.
				this.cache.SetModifiersCache(newCache);
			}
		}

		/// <summary>
		/// Asks each modifier that has a change tracker whether its state still matches the
		/// snapshot stored under its Id. The previous snapshot is null on the first check or when
		/// none was stored. Modifiers without a tracker are skipped, so with no trackers at all the
		/// result is true. Every tracker is asked even after one reports a change, so the new cache
		/// holds a fresh snapshot for each.
		/// </summary>
		private bool IsModifiersCacheUpToDate(
			WebUIConfigurationModifiersCache lastKnownCache,
			out WebUIConfigurationModifiersCache newCache)
		{
			var checkTime = DateTime.Now;
			var items = new Dictionary<string, object>(StringComparer.Ordinal);
			var isUpToDate = true;

			foreach (var modifier in this.modifiers)
			{
				var changesTracker = modifier.GetChangesTracker();
				if (changesTracker != null)
				{
					object item = null;
					if (lastKnownCache != null)
					{
						lastKnownCache.Items.TryGetValue(modifier.Id, out item);
					}

					var checkResult = changesTracker.IsUpToDate(item);

					if (checkResult.IsUpToDate == false)
					{
						isUpToDate = false;
					}

					// Add throws ArgumentException if two tracked modifiers share the same Id.
					items.Add(modifier.Id, checkResult.NewStateSnapshot);
				}
			}

			newCache = new WebUIConfigurationModifiersCache(
				checkTime, items);

			return isUpToDate;
		}
	}
}
