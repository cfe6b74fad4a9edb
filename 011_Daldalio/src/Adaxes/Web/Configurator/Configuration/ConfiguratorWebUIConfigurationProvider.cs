/*
 * Extends the base configuration provider so that the reserved configurator name resolves to a
 * configuration built on the spot. That configuration is made from the current configurator
 * settings and the embedded translations. Any other name is passed unchanged to the base provider.
 */
using Daldalio.Adaxes.Web.Common.Configuration;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Utils.Logging;

using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Configurator.Configuration;

public class ConfiguratorWebUIConfigurationProvider : WebUIConfigurationProvider
{
	private readonly IWebUIConfiguratorSettingsProvider configuratorSettingsProvider;

	public ConfiguratorWebUIConfigurationProvider(IDirectoryObjectProvider directoryObjectProvider
		, IEnumerable<IWebUIConfigurationModifier> modifiers
		, IEmbeddedTranslationProvider translationProvider
		, IWebUIConfigurationProviderCache cache
		, ILogger logger
		, TimeSpan checkCachePeriod, IWebUIConfiguratorSettingsProvider configuratorSettingsProvider)
		: base(directoryObjectProvider, modifiers, translationProvider, cache, logger, checkCachePeriod)
	{
		// Checked after the base constructor has already run with the other arguments.
		ArgumentNullException.ThrowIfNull(configuratorSettingsProvider, nameof(configuratorSettingsProvider));

		this.configuratorSettingsProvider = configuratorSettingsProvider;
	}

	public override WebInterfaceConfigurationBase GetConfiguration(string configurationName, GetConfigurationOptions options)
	{
		// Name matched case-insensitively; for this name the options argument is not used and the
		// base provider is not consulted.
		if (StringComparer.OrdinalIgnoreCase.Equals(configurationName, "<Web Interface Configurator>"))
		{
			WebInterfaceConfiguratorSettings configuratorSettings = configuratorSettingsProvider.GetConfiguratorSettings();

			var configuration = new ConfiguratorConfigurationDtoBase(configuratorSettings);
			// A new object is built on every call for this name.
			return new ConfiguratorConfiguration(configuration, EmbeddedTranslationProvider.GetEmbeddedTranslations());
		}

		return base.GetConfiguration(configurationName, options);
	}
}
