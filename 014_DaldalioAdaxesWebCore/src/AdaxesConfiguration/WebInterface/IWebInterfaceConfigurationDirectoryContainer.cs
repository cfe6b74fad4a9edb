/*
 * Container directory object for web interface configurations. It opens one configuration by name,
 * returns a built-in configuration DTO by GUID and the common sign-in configuration, and lists
 * configurations as element-filtered DTOs or as directory objects. It also creates a configuration
 * from a prototype id, and reads and writes configurator settings.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface
{
	public interface IWebInterfaceConfigurationDirectoryContainer : IDirectoryObject
	{
		IWebInterfaceConfigurationDirectoryObjectBase GetConfiguration(string configurationName);
		WebInterfaceConfigurationDtoBase GetBuiltInConfigurationDto(Guid builtinConfigId);

		ICommonSignInConfigurationDirectoryObject GetCommonSignInConfiguration();

		WebInterfaceConfigurationDto[] GetWebInterfaceConfigurationsDto(string[] elements, bool includeReferencedObjects);
		IWebInterfaceConfigurationDirectoryObject[] GetWebInterfaceConfigurations();

		Task<OperationResult> CreateWebInterfaceConfigurationAsync(string name, string prototypeConfigId, string displayName, string description, int priority, bool enabled);

		WebInterfaceConfiguratorSettings GetConfiguratorSettings();
		Task<OperationResult> SetConfiguratorSettings(WebInterfaceConfiguratorSettings settings);
	}
}
