/*
 * Returns a web interface configuration by name, synchronously or asynchronously, optionally
 * resetting the cache first. It also offers built-in configurations and a full cache reset.
 */
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.Common.Configuration.Provider
{
  public interface IWebUIConfigurationProvider
  {
    WebUIConfiguration GetConfiguration(string configurationName, bool resetCache);
    Task<WebUIConfiguration> GetConfigurationAsync(string configurationName, bool resetCache);
    Task<WebUIConfiguration> GetBuiltInConfigurationAsync(string configurationName);

    void ResetCache();
  }
}
