/*
 * Provides web interface configurations by name with options, loads built-in ones asynchronously
 * by GUID, and can reset its cache.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Models.WebApp;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider
{
	public interface IWebUIConfigurationProvider
	{
		WebInterfaceConfigurationBase GetConfiguration(string configurationName, GetConfigurationOptions options);
		Task<WebInterfaceConfigurationBase> GetBuiltInConfigurationAsync(Guid builtinConfigId);
		void ResetCache();
	}
}
