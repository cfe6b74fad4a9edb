/*
 * Forms the base for per-directory domain managers. Subclasses implement domain initialization,
 * forest creation, service-account validation, change detection and unregistration, and reach
 * directory operations through the stored Connector. A private file-backed cache keeps the last
 * known DomainDirectoryInfo for each domain, one serialized file per domain name, and subclasses
 * save and reload it through two static helpers. Serialization failures in either direction are
 * logged and swallowed, while other exceptions reach the caller.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Security;
using Daldalio.Adaxes.Utils.SystemLog;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Directory.Connectors
{
    internal abstract class DirectoryConnectorDomainManager<TConnector> : IDirectoryConnectorDomainManager
        where TConnector : IDirectoryConnector
    {
        private readonly TConnector connector;

        protected DirectoryConnectorDomainManager(TConnector connector)
        {
            this.connector = connector;
        }

        public abstract ManagedDomain InitializeDomain(string domainName, DomainConnectionInfoBase connectionInfo, ManagedDomainSettings settings);

        public abstract ManagedForest CreateForest(ManagedDomain domain);

        protected TConnector Connector
        {
            get { return connector; }
        }

        public abstract IVerifyCredentialResult ValidateServiceAccount(DomainConnectionInfoBase connectionInfo);

        public abstract bool IsDomainDataOutdated(ManagedDomain domain);

        public abstract void OnDomainUnregistered(ManagedDomain domain);

        #region Domain Cache Implementation

        /// <summary>
        /// Keys are lowercased for both the file name and the mutex name, so names that differ only
        /// in case share one file and one lock; for example, key "ABC" maps to
        /// "abc.SerializedObject". Files are kept in the named sub folder, not in the temp folder.
        /// </summary>
        private class ManagedDomainCache : ObjectsCache<string, DomainDirectoryInfo>
        {
            protected override string CacheSubFolderName
            {
                get { return "ManagedDomainsDirectoryInfoCache"; }
            }

            protected override bool UseTempFolderToCacheFile
            {
                get { return false; }
            }

            protected override string GetKey(DomainDirectoryInfo obj)
            {
                // The domain name is the key on save as well as on load, so a name passed to
                // TryLoadLastKnownDomainInfo must match the saved DomainName apart from case.
                return obj.DomainName;
            }

            protected override string GetMutexName(string key)
            {
                if (key == null)
                {
                    throw new ArgumentNullException("key");
                }
                return key.ToLowerInvariant();
            }

            protected override string GetCacheFileName(string key)
            {
                if (key == null)
                {
                    throw new ArgumentNullException("key");
                }

                return key.ToLowerInvariant() + ".SerializedObject";
            }
        }

        /// <summary>
        /// Creates a new cache object on each call. A SerializationException is logged with the
        /// domain name and swallowed, so a failed save does not interrupt the caller; other
        /// exceptions propagate.
        /// </summary>
        protected static void SaveLastKnownDomainInfo(DomainDirectoryInfo domainInfo)
        {
            try
            {
                var cache = new ManagedDomainCache();
                cache.Save(domainInfo);
            }
            catch (SerializationException exception)
            {
                Logger.Log(1016, domainInfo.DomainName, new LogMessageOptions{ Exception = exception });
            }
        }

        /// <summary>
        /// Returns whatever the cache loads for the domain, or null after a logged
        /// SerializationException; other exceptions propagate.
        /// </summary>
        protected static DomainDirectoryInfo TryLoadLastKnownDomainInfo(string domainName)
        {
            try
            {
                var cache = new ManagedDomainCache();
                return cache.Load(domainName);
            }
            catch (SerializationException exception)
            {
                Logger.Log(1017, domainName, new LogMessageOptions { Exception = exception });
            }

            return null;
        }

        #endregion Domain Cache Implementation
    }
}
