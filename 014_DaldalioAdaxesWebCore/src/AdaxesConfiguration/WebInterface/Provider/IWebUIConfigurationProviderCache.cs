/*
 * Storage for the configuration provider: one modifiers cache that is read and replaced whole,
 * per-name configuration items that can be removed singly or all at once, and a lock tied to
 * checking the modifiers cache.
 */
using System.Threading;
using Daldalio.Adaxes.Models.WebApp;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider
{
	public interface IWebUIConfigurationProviderCache
	{
		Lock ModifiersCacheCheckLock { get; }

		WebUIConfigurationModifiersCache GetModifiersCache();
		void SetModifiersCache(WebUIConfigurationModifiersCache cache);
		WebUIConfigurationCacheItem GetConfigurationItem(string configurationName);
		void RemoveConfigurationItem(string configurationName);
		void ClearConfigurationItems();
	}
}
