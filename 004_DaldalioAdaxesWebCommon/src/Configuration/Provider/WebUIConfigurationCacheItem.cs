/*
 * Caches one named configuration and returns it without touching the directory until the check
 * period has passed. After that, the stored USN is compared with the directory's, and the
 * configuration is read again only when the USN changed or nothing is cached yet. Work runs under
 * a per-item lock, so concurrent callers on one item wait for a single reload. A freshly read
 * configuration passes through the context's modifiers in order and is then made read-only before
 * it is stored and returned.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Provider
{
    using Daldalio.Adaxes.Web.Common.Directory;
    using System;

    public class WebUIConfigurationCacheItem
    {
        private readonly string configurationName;
        /// <summary>
        /// Starts at 0, but the first call always reads because no configuration is cached yet.
        /// </summary>
        private long lastUsnNumber;
        private DateTime lastCheckTime;
        private WebUIConfiguration configuration;
        private readonly object syncRoot = new object();

        public WebUIConfigurationCacheItem(string configurationName)
        {
            this.configurationName = configurationName;
        }

        public string ConfigurationName
        {
            get
            {
                return this.configurationName;
            }
        }

        public WebUIConfiguration GetConfiguration(GetConfigurationContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            // The time is captured before waiting on the lock, so a caller that waited stores the
            // time it arrived, not the time it got in.
            DateTime now = DateTime.Now;
            lock (this.syncRoot)
            {
                // Example: with a one-minute period and the last check at T, a call at T+30s
                // returns the cached object, while a call at T+65s goes on to compare USNs.
                if ((this.configuration != null) && (this.lastCheckTime.Add(context.CheckCachePeriod) > now))
                {
                    return this.configuration;
                }
                IAdmWebUIConfigurationContainerWrapper wellKnownObject = (IAdmWebUIConfigurationContainerWrapper)context.AdmObjectProvider.GetWellKnownObject(WellKnownDirectoryObject.WebUIConfigurationContainer);
                IAdmWebUIConfigurationWrapper configurationWrapper = wellKnownObject.GetConfigurationWrapper(this.configurationName);
                // A missing configuration returns null and leaves the cached fields as they were;
                // the provider then removes this item from its cache.
                if (configurationWrapper == null)
                {
                    return null;
                }
                long usnNumber = configurationWrapper.GetUsnNumber();
                // An unchanged USN keeps the same configuration object and only restarts the check
                // period below.
                if ((usnNumber != this.lastUsnNumber) || (this.configuration == null))
                {
                    this.configuration = ReadConfiguration(configurationWrapper, context);
                }
                this.lastCheckTime = now;
                this.lastUsnNumber = usnNumber;
                return this.configuration;
            }
        }

        /// <summary>
        /// Anything that is not a common sign-in wrapper is cast to the type wrapper; any other
        /// wrapper kind throws InvalidCastException.
        /// </summary>
        private static WebUIConfiguration ReadConfiguration(IAdmWebUIConfigurationWrapper admConfiguration, GetConfigurationContext context)
        {
            WebUIConfiguration configuration;
            IAdmWebUICommonSignInConfigurationWrapper wrapper = admConfiguration as IAdmWebUICommonSignInConfigurationWrapper;
            if (wrapper != null)
            {
                configuration = wrapper.GetConfiguration();
            }
            else
            {
                configuration = ((IAdmWebUITypeConfigurationWrapper)admConfiguration).GetConfiguration();
            }
            foreach (IWebUIConfigurationModifier modifier in context.Modifiers)
            {
                modifier.ModifyConfiguration(configuration);
            }
            // Modifiers must run before this point, because the configuration is made read-only
            // here.
            configuration.MakeReadOnly();
            return configuration;
        }
    }
}
