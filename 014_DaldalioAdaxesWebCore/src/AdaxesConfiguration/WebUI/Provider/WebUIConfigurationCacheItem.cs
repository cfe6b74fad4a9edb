/*
 * Caches one named Web UI configuration snapshot and decides when to read it again.
 * GetConfiguration returns the cached snapshot while the check period has not elapsed. After that
 * it reads the configuration object's USN. It rebuilds the snapshot, running every modifier from
 * the context over it, only when the USN differs or nothing is cached. All of this runs under one
 * lock, so concurrent callers wait for a single reread.
 */
using System;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Provider
{
    public class WebUIConfigurationCacheItem
    {
        private readonly String configurationName;

        /// <summary>
        /// Both values are updated only after a successful lookup; until then the cached
        /// configuration is null, which forces the first read.
        /// </summary>
        private Int64 lastUsnNumber;
        private DateTime lastCheckTime;

        private WebUIConfigurationSnapshot configuration;
        private readonly Object syncRoot = new Object();
        

        public WebUIConfigurationCacheItem(String configurationName)
        {
            this.configurationName = configurationName;
        }

        public String ConfigurationName => configurationName;

        public WebUIConfigurationSnapshot GetConfiguration(
            GetConfigurationContext context, Boolean forceCheckCache)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            DateTime currentTime = DateTime.Now;

            lock (syncRoot)
            {
                // Example: with a 30-second period and the last check 20 seconds ago, the cached
                // snapshot is returned; at 40 seconds, or with forceCheckCache, the USN is read
                // again.
                if (configuration != null && !forceCheckCache &&
                    (lastCheckTime.Add(context.CheckCachePeriod) > currentTime))
                {
                    return configuration;
                }

                IDirectoryObject contextWebUIConfiguration;

                // The configuration named <REST API> comes from the client application container
                // instead of the Web UI configuration container.
                if (StringComparer.OrdinalIgnoreCase.Equals(configurationName, "<REST API>"))
                {
                    var clientAppContainer = context.DirectoryObjectProvider
                        .GetWellKnownObject<IClientAppContainer>(WellKnownDirectoryObject.ClientAppContainer);

                    contextWebUIConfiguration = clientAppContainer.RestApi;
                }
                else
                {
                    var webUIConfigContainer = context.DirectoryObjectProvider.GetWellKnownObject<IWebUIConfigurationContainer>(
                        WellKnownDirectoryObject.WebUIConfigurationContainer);

                    contextWebUIConfiguration = webUIConfigContainer.GetConfiguration(configurationName);

                    // A missing configuration returns null without touching the cached snapshot or
                    // the check time, so the next call looks it up again.
                    if (contextWebUIConfiguration == null)
                    {
                        return null;
                    }
                }

                long configurationUsn = contextWebUIConfiguration.GetUsnNumber();

                // An unchanged USN only refreshes lastCheckTime, which postpones the next
                // directory check by one period without rereading.
                if (configurationUsn != lastUsnNumber || configuration == null)
                {
                    // The cast throws InvalidCastException if the object does not implement
                    // IConfigurationSnapshotReader.
                    configuration = ReadConfiguration((IConfigurationSnapshotReader)contextWebUIConfiguration, context);
                }

                lastCheckTime = currentTime;
                lastUsnNumber = configurationUsn;

                return this.configuration;
            }
        }

        /// <summary>
        /// Modifiers run in the order context.Modifiers yields them and change the freshly read
        /// snapshot in place; an exception from any of them stops the assignment, so the previously
        /// cached snapshot stays.
        /// </summary>
        private static WebUIConfigurationSnapshot ReadConfiguration( IConfigurationSnapshotReader snapshotReader, 
            GetConfigurationContext context)
        {
            WebUIConfigurationSnapshot receivedConfiguration = snapshotReader.ReadSnapshot();

            foreach (IWebUIConfigurationSnapshotModifier configurationModifier in context.Modifiers)
            {
                configurationModifier.ModifyConfiguration(receivedConfiguration);
            }

            return receivedConfiguration;
        }
    }
}
