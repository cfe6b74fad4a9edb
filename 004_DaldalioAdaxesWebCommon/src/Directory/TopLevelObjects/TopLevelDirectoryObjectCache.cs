/*
 * Specialises the top-level directory object cache for the web application. Entries are keyed by
 * the active configuration name plus the current principal's auth ticket ID. An expiry token tied
 * to the active configuration is added on top of the base class's tokens. The token records the
 * configuration's hash code when it is created and reports the entry expired once the active
 * configuration hashes differently. Both the key and the token read the per-request state, so an
 * active configuration and a principal must be set when they are used.
 */
using System.Collections.Generic;

using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.TopLevelObjects;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Common.AccessControl;


namespace Daldalio.Adaxes.Web.Common.Directory.TopLevelObjects
{
    [ServiceRegistration(typeof(ITopLevelDirectoryObjectCache))]
    public class TopLevelDirectoryObjectCache : TopLevelDirectoryObjectCacheBase
    {
        private readonly AppHttpRequestState requestState;

        public TopLevelDirectoryObjectCache(
            ITopLevelDirectoryObjectCacheStore store,
            IDirectoryObjectProvider objectProvider,
            IManagedDomainsUtils managedDomains,
            IAuthenticatedUserInfoProvider authUserProvider,
            IAdaxesConfigurationQueries configurationQueries,
            AppHttpRequestState requestState
        ) : base(store, objectProvider, managedDomains, authUserProvider, configurationQueries)
        {
            this.requestState = requestState;
        }

        protected override string GetKey()
        {
            // For example, configuration "Portal" and ticket ID "abc" give the key "Portal|abc",
            // so each ticket has its own entries for each configuration.
            return requestState.ActiveConfiguration.Name + "|" + requestState.Principal.AuthTicketId;
        }

        protected override void AddExpireTokens(List<CacheExpireToken> expireTokens, TopLevelDirectoryObjectCacheDependencies dependencies)
        {
            base.AddExpireTokens(expireTokens, dependencies);
            // The base tokens are added first, then this token, so any change in the configuration
            // hash also expires the entry.
            expireTokens.Add(new AppConfigExpireToken(this));
        }

        private class AppConfigExpireToken : CacheExpireToken
        {
            private readonly int appConfigHash;

            public AppConfigExpireToken(TopLevelDirectoryObjectCache cache)
            {
                this.appConfigHash = GetAppConfigHash(cache.requestState.ActiveConfiguration);
            }

            public override bool IsExpired(TopLevelDirectoryObjectCacheBase cache)
            {
                // Compares against the active configuration in the request state of the cache
                // passed in, read at check time rather than at creation.
                return this.appConfigHash != GetAppConfigHash(((TopLevelDirectoryObjectCache)cache).requestState.ActiveConfiguration);
            }

            #region Helpers

            private static int GetAppConfigHash(WebInterfaceConfigurationBase config)
            {
                return config.GetHashCode();
            }

            #endregion
        }
    }
}
