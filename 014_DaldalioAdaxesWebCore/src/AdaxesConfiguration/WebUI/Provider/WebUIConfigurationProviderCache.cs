/*
 * Process-wide cache for web interface configurations, registered as a single instance. It holds
 * one modifiers cache under its own lock and one cache item per configuration name under a lock on
 * the dictionary. The provider reads and replaces the modifiers cache, and gets, removes or clears
 * configuration items.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Provider
{
	[ServiceRegistration(typeof(IWebUIConfigurationProviderCache), ServiceRegistrationScope.SingleInstance)]
	public class WebUIConfigurationProviderCache : IWebUIConfigurationProviderCache
	{
		/// <summary>
		/// Separate from the dictionary lock, so reading or swapping the modifiers cache does not
		/// wait on configuration lookups.
		/// </summary>
		private readonly object modifiersCacheSyncRoot = new object();
		private WebUIConfigurationModifiersCache modifiersCache;

		/// <summary>
		/// Names are compared case-insensitively, so "Default" and "default" share one item.
		/// </summary>
		private Dictionary<string, WebUIConfigurationCacheItem> configurationItems =
			new Dictionary<string, WebUIConfigurationCacheItem>(StringComparer.OrdinalIgnoreCase);

		public WebUIConfigurationModifiersCache GetModifiersCache()
		{
			lock (modifiersCacheSyncRoot) return modifiersCache;
		}

		public void SetModifiersCache(WebUIConfigurationModifiersCache cache)
		{
			lock (modifiersCacheSyncRoot) modifiersCache = cache;
		}

		/// <summary>
		/// Creates and registers an empty item on a miss, all inside the lock, so concurrent
		/// callers asking for the same name receive the same item.
		/// </summary>
		public WebUIConfigurationCacheItem GetConfigurationItem(string configurationName)
		{
			if (configurationName == null) throw new ArgumentNullException("configurationName");

			lock (configurationItems)
			{
				WebUIConfigurationCacheItem item;
				if (!configurationItems.TryGetValue(configurationName, out item))
				{
					item = new WebUIConfigurationCacheItem(configurationName);
					configurationItems.Add(configurationName, item);
				}

				return item;
			}
		}

		public void RemoveConfigurationItem(string configurationName)
		{
			if (configurationName == null) throw new ArgumentNullException("configurationName");

			lock (configurationItems)
			{
				configurationItems.Remove(configurationName);
			}
		}

		public void ClearConfigurationItems()
		{
			lock (configurationItems)
			{
				configurationItems.Clear();
			}
		}
	}
}
