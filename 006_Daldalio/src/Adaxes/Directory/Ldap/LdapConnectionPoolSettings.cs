/*
 * Mutable set of options for the LDAP connection pool, grouping pool sizes, connection lifetime,
 * acquire retries and timeout, traffic encryption, resolved-server cache timing, and the
 * connection factory, directory identifier resolver and credentials provider that the pool uses.
 * No setter validates or links its value to another, so a minimum size above the maximum or a
 * negative retry count is stored as given.
 */
using System;

namespace Daldalio.Adaxes.Directory.Ldap
{
    public sealed class LdapConnectionPoolSettings
    {
        /// <summary>
        /// Integer settings start at 0 until assigned.
        /// </summary>
        private int itemPoolMinSize;
        private int itemPoolMaxSize;
        private int backendItemPoolMaxSize;
        /// <summary>
        /// Time span settings start at TimeSpan.Zero until assigned.
        /// </summary>
        private TimeSpan connectionLifetime;
        private int acquireRetries;
        private TimeSpan acquireTimeout;
        /// <summary>
        /// Traffic encryption is off until set to true.
        /// </summary>
        private bool encryptTraffic;
        private TimeSpan updateResolvedServerCacheInterval;
        private TimeSpan updateResolvedServerConnectionIdleThreshold;

        /// <summary>
        /// The service dependencies stay null until they are assigned, and nothing in this class
        /// supplies a default.
        /// </summary>
        private ILdapConnectionFactory connectionFactory;
        private IDirectoryIdentifierResolver directoryIdResolver;
        private ICredentialsProvider credentialsProvider;

        public int ItemPoolMinSize
        {
            get { return itemPoolMinSize; }
            set { itemPoolMinSize = value; }
        }

        public int ItemPoolMaxSize
        {
            get { return itemPoolMaxSize; }
            set { itemPoolMaxSize = value; }
        }

        public int BackendItemPoolMaxSize
        {
            get { return backendItemPoolMaxSize; }
            set { backendItemPoolMaxSize = value; }
        }

        public TimeSpan ConnectionLifetime
        {
            get { return connectionLifetime; }
            set { connectionLifetime = value; }
        }

        public int AcquireRetries
        {
            get { return acquireRetries; }
            set { acquireRetries = value; }
        }

        public TimeSpan AcquireTimeout
        {
            get { return acquireTimeout; }
            set { acquireTimeout = value; }
        }

        public bool EncryptTraffic
        {
            get { return encryptTraffic; }
            set { encryptTraffic = value; }
        }

        public TimeSpan UpdateResolvedServerCacheInterval
        {
            get { return updateResolvedServerCacheInterval; }
            set { updateResolvedServerCacheInterval = value; }
        }

        public TimeSpan UpdateResolvedServerConnectionIdleThreshold
        {
            get { return updateResolvedServerConnectionIdleThreshold; }
            set { updateResolvedServerConnectionIdleThreshold = value; }
        }

        public ILdapConnectionFactory ConnectionFactory
        {
            get { return connectionFactory; }
            set { connectionFactory = value; }
        }

        public IDirectoryIdentifierResolver DirectoryIdResolver
        {
            get { return directoryIdResolver; }
            set { directoryIdResolver = value; }
        }

        public ICredentialsProvider CredentialsProvider
        {
            get { return credentialsProvider; }
            set { credentialsProvider = value; }
        }
    }
}
