using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Provider
{
	/// <summary>
	/// Reads configuration snapshots through a cache.
	/// </summary>
	public interface IWebUIConfigurationProvider
	{
		/// <remarks>
		/// If there is no configuration with <paramref name="configurationName"/> name
		/// then returns null.
		/// </remarks>
		WebUIConfigurationSnapshot GetConfiguration(
			string configurationName,
			bool forceCheckCache);

		/// <remarks>
		/// If there is no configuration with <paramref name="configurationName"/> name
		/// then returns null.
		/// </remarks>
		Task<WebUIConfigurationSnapshot> GetConfigurationAsync(
			string configurationName,
			bool resetCache);

		/// <summary>
		/// Looks up a built-in configuration, which GetWebUITypes on the container leaves out.
		/// </summary>
		Task<WebUIConfigurationSnapshot> GetBuiltInConfigurationAsync(
			string configurationName);

		void ResetCache();
	}
}
