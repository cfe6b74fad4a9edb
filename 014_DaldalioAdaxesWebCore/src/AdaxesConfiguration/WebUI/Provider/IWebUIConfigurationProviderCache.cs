namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Provider
{
	/// <summary>
	/// Holds information about the state of WebUIConfigurationContainer for the cache.
	/// (For example, can hold the mod count of WebUIConfigurationContainer.)
	/// </summary>
	/// <remarks>
	/// This information is common for all configurations.
	/// In the case of server implementation, the state will be held in the session.
	/// Client implementation supposes that configuration will be in memory for the long
	/// time, so it is better to don't hold information like mod count to don't
	/// requery it to often.
	/// </remarks>
	public interface IWebUIConfigurationProviderCache
	{
		/// <remarks>
		/// Returns null if modifiers cache is empty.
		/// </remarks>
		WebUIConfigurationModifiersCache GetModifiersCache();

		/// <summary>
		/// Cached state shared by all configurations, separate from the per-name items.
		/// </summary>
		void SetModifiersCache(WebUIConfigurationModifiersCache cache);

		/// <remarks>
		/// Returns null if there is no configuration item in cache.
		/// </remarks>
		WebUIConfigurationCacheItem GetConfigurationItem(
			string configurationName);

		void RemoveConfigurationItem(
			string configurationName);

		/// <summary>
		/// Clears every per-name item; the modifiers cache is kept.
		/// </summary>
		void ClearConfigurationItems();
	}
}
