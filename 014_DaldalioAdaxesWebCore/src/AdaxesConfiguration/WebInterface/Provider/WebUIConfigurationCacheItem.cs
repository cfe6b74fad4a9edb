/*
 * Keeps one named configuration in memory and refreshes it from the directory on demand.
 * GetConfiguration returns the cached object while the check period has not expired. Otherwise it
 * reads the directory object's update sequence number and rebuilds the configuration through the
 * context's factory only when that number has changed. All state sits behind one lock, so
 * concurrent callers for the same name are served one after another.
 */
#nullable disable

using System;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider;

public class WebUIConfigurationCacheItem
{
    #region Public

    public WebUIConfigurationCacheItem(string configurationName)
    {
        this.configurationName = configurationName;
    }

    public string ConfigurationName => configurationName;

    public WebInterfaceConfigurationBase GetConfiguration(GetConfigurationContext context, bool forceCheckCache)
    {
        if (context == null)
        {
            throw new ArgumentNullException(nameof(context));
        }

        // The time is taken before the lock, so time spent waiting counts toward the period. For
        // example, with a 30 s period and a check at 10:00:00, calls up to 10:00:29 get the cached
        // object, and a call at 10:00:30 checks again.
        DateTime now = DateTime.Now;

        lock (syncRoot)
        {
            if (configuration != null &&
                lastCheckTime.Add(context.CheckCachePeriod) > now && !forceCheckCache)
            {
                return configuration;
            }

            IDirectoryObject configObject;
            // The name "<REST API>", in any letter case, maps to the client app's REST API object
            // instead of a UI configuration.
            if (StringComparer.OrdinalIgnoreCase.Equals(configurationName, "<REST API>"))
            {
                configObject = context.DirectoryObjectProvider.GetWellKnownObject<IClientAppDirectoryContainer>(WellKnownDirectoryObject.ClientAppContainer).RestApi;
            }
            else
            {
                configObject = context.DirectoryObjectProvider.GetWellKnownObject<IWebInterfaceConfigurationDirectoryContainer>(WellKnownDirectoryObject.WebUIConfigurationContainer)
                .GetConfiguration(configurationName);
                // An unknown name returns null without touching cached state; the provider then
                // removes this item.
                if (configObject == null)
                {
                    return null;
                }
            }

            long newUsnNumber = configObject.GetUsnNumber();
            // The object is rebuilt only when the number moved or nothing has been built yet;
            // otherwise only the check time moves forward.
            if (newUsnNumber != lastUsnNumber || configuration == null)
            {
                // The directory object must implement IWebInterfaceConfigurationDtoReader, or this
                // cast throws InvalidCastException.
                configuration = ReadConfiguration((IWebInterfaceConfigurationDtoReader)configObject, context);
            }
            lastCheckTime = now;
            lastUsnNumber = newUsnNumber;
            return configuration;
        }
    }

    public WebInterfaceConfigurationBase GetConfigurationCached()
    {
        lock (syncRoot)
        {
            return configuration;
        }
    }

    #endregion

    #region Private

    private static WebInterfaceConfigurationBase ReadConfiguration(
        IWebInterfaceConfigurationDtoReader configReader,
        GetConfigurationContext context)
    {
        var configDto = configReader.GetConfiguration(null, true);

        return context.ConfigurationFactory.Invoke(configDto);
    }

    private readonly string configurationName;
    private long lastUsnNumber;
    private DateTime lastCheckTime;
    private WebInterfaceConfigurationBase configuration;
    private readonly object syncRoot = new object();

    #endregion
}
