/*
 * Builds, for each request, the configuration the configurator UI itself runs under, with the
 * configuration being edited nested inside it. GetActiveConfiguration first reads the edited
 * configuration's name from the Adm-WebUI-Configuration request header and loads it through the
 * request's IWebUIConfigurationProvider. It then wraps the result, together with the current
 * configurator settings and the embedded translations, in a new ConfiguratorConfiguration. If the
 * nested configuration is missing or fails to load, it is left null rather than raising an error,
 * so a configurator configuration is still returned.
 */
using Daldalio.Adaxes.Web.Common.Configuration;
using Daldalio.Adaxes.Web.Configurator.Utils.Translations;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.Logging;

using System;
using System.Linq;

using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace Daldalio.Adaxes.Web.Configurator.Configuration;

/// <summary>
/// Registered per dependency, so each resolution gets its own instance.
/// </summary>
[ServiceRegistration(typeof(IActiveConfigurationProvider), ServiceRegistrationScope.PerDependency)]
public class ConfiguratorActiveConfigurationProvider : IActiveConfigurationProvider
{
	public ConfiguratorActiveConfigurationProvider(ConfiguratorTranslationProvider embeddedTranslationProvider, IWebUIConfiguratorSettingsProvider configurationSettingsProvider, ILogger logger)
	{
		this.embeddedTranslationProvider = embeddedTranslationProvider;
		this.configurationSettingsProvider = configurationSettingsProvider;
		this.logger = logger;
	}

	public WebInterfaceConfigurationBase GetActiveConfiguration(HttpRequest request)
	{
		WebInterfaceConfigurationBase nestedConfiguration = GetConfigurationBeingModified(request);
		return CreateActiveConfiguration(nestedConfiguration);
	}

	/// <summary>
	/// Returns null when there is no request, no header, an empty first header value, or a header
	/// naming the reserved configurator configuration, so the configurator is never nested inside
	/// itself.
	/// </summary>
	private WebInterfaceConfigurationBase GetConfigurationBeingModified(HttpRequest? request)
	{
		if (request == null)
			return null;

		if (!request.Headers.TryGetValue("Adm-WebUI-Configuration", out Microsoft.Extensions.Primitives.StringValues configurationNameHeader))
			return null;

		// Only the first value of the header is used.
		string? configurationName = configurationNameHeader.FirstOrDefault();
		if (string.IsNullOrEmpty(configurationName))
			return null;

		if (string.IsNullOrEmpty(configurationName) || StringComparer.OrdinalIgnoreCase.Equals("<Web Interface Configurator>", configurationName))
			return null;

		// The provider is taken from the request's services on each call rather than held in a
		// field.
		var configurationProvider = request.HttpContext.RequestServices.GetService<IWebUIConfigurationProvider>()!;

		try
		{
			var configuration = configurationProvider.GetConfiguration(configurationName, GetConfigurationOptions.None);
			return configuration;
		}
		catch (Exception ex)
		{
			// A load failure is logged at trace level and swallowed, so the caller gets null.
			logger.Trace("Failed to get the {0} configuration. {1}", new object[] { configurationName, ex });
		}

		return null;
	}

	private ConfiguratorConfiguration CreateActiveConfiguration(WebInterfaceConfigurationBase nestedConfiguration)
	{
		WebInterfaceConfiguratorSettings configuratorSettings = configurationSettingsProvider.GetConfiguratorSettings();
		ConfiguratorConfigurationDtoBase configurationDtoBase = new ConfiguratorConfigurationDtoBase(configuratorSettings)
		{
			NestedConfiguration = nestedConfiguration
		};
		// A new ConfiguratorConfiguration is created on every call.
		return new ConfiguratorConfiguration(configurationDtoBase, embeddedTranslationProvider.GetEmbeddedTranslations());
	}

	private readonly IEmbeddedTranslationProvider embeddedTranslationProvider;

	private readonly IWebUIConfiguratorSettingsProvider configurationSettingsProvider;

	private readonly ILogger logger;
}
