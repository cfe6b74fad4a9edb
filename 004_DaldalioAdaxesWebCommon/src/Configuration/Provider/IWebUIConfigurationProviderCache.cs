/*
 * Cache behind the configuration provider: one shared modifiers cache, plus per-name configuration
 * items that can be removed singly or all at once.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Provider
{
  public interface IWebUIConfigurationProviderCache
  {
    WebUIConfigurationModifiersCache GetModifiersCache();
    void SetModifiersCache(WebUIConfigurationModifiersCache cache);

    WebUIConfigurationCacheItem GetConfigurationItem(string configurationName);
    void RemoveConfigurationItem(string configurationName);
    void ClearConfigurationItems();
  }
}
