/*
 * Caches the configurator settings read from the well-known web UI configuration container. It
 * reloads them only when the container's USN differs from the one stored with the cache. Calls run
 * under a lock on the instance, so reading the USN and updating the cache happen as one step.
 */
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;

using System;

using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Configurator.Configuration;

public class WebUIConfiguratorSettingsProvider : IWebUIConfiguratorSettingsProvider
{
	private readonly IDirectoryObjectProvider admObjectProvider;

	/// <summary>
	/// Holds the settings last loaded, paired with cacheUsnNumber; both are replaced together in
	/// UpdateCache.
	/// </summary>
	private WebInterfaceConfiguratorSettings? configuratorSettings;
	private long cacheUsnNumber;

	public WebUIConfiguratorSettingsProvider(IDirectoryObjectProvider admObjectProvider)
	{
		configuratorSettings = null;
		this.admObjectProvider = admObjectProvider ?? throw new ArgumentNullException(nameof(admObjectProvider));
		cacheUsnNumber = 0;
	}

	public WebInterfaceConfiguratorSettings GetConfiguratorSettings()
	{
		lock (this)
		{
			var container = admObjectProvider.GetWellKnownObject<IWebInterfaceConfigurationDirectoryContainer>(Models.WellKnownDirectoryObject.WebUIConfigurationContainer);
			try
			{
				var currentUsnNumber = container.GetUsnNumber();
				// Any change in USN, up or down, triggers a reload.
				if (!currentUsnNumber.Equals(cacheUsnNumber))
					UpdateCache(container.GetConfiguratorSettings(), currentUsnNumber);

				return configuratorSettings!;
			}
			catch (NotSupportedException)
			{
				// A NotSupportedException from the container gives a fresh default settings object
				// on each call and leaves the cache untouched.
				return new WebInterfaceConfiguratorSettings(false);
			}
		}
	}

	private void UpdateCache(WebInterfaceConfiguratorSettings settings, long currentUsnNumber)
	{
		configuratorSettings = settings;
		cacheUsnNumber = currentUsnNumber;
	}
}
