/*
 * Holds the tuning values and pluggable services for the LDAP connection pool as plain settable
 * properties. These cover pool sizes, connection lifetime, acquire retries and timeout, SSL use,
 * and resolved-server cache timing. They also hold the connection factory, the directory
 * identifier resolver and the credentials provider. The class checks nothing, so any range or
 * consistency rule must be enforced by the code that reads these values.
 */
using System;
using System.DirectoryServices.Protocols;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using ICollection = System.Collections.ICollection;
using Hashtable = System.Collections.Hashtable;
using DictionaryEntry = System.Collections.DictionaryEntry;
using System.Collections;
using Daldalio.Adaxes.Directory.ServerInfo;

namespace Daldalio.Adaxes.Directory
{
	/// <summary>
	/// Pool connections settings
	/// </summary>
	public sealed class LdapConnectionPoolSettings
	{
		/// <summary>
		/// No constructor sets these, so an unset int is 0, an unset TimeSpan is TimeSpan.Zero and
		/// an unset bool is false.
		/// </summary>
		private int itemPoolMinSize;
		private int itemPoolMaxSize;
		private int backendItemPoolMaxSize;
		private TimeSpan connectionLifetime;
		private int acquireRetries;
		private TimeSpan acquireTimeout;
		private bool encryptTraffic;
        private TimeSpan updateResolvedServerCacheInterval;
        private TimeSpan updateResolvedServerConnectionIdleThreshold;
        /// <summary>
        /// The three service references are null until assigned.
        /// </summary>
        private ILdapConnectionFactory connectionFactory;
        private IDirectoryIdentifierResolver directoryIdResolver;
        private ICredentialsProvider credentialsProvider;

		/// <summary>
		/// </summary>
		public int ItemPoolMinSize
		{
			get { return itemPoolMinSize; }
			// No setter checks its value, so a minimum larger than the maximum, a negative size or
			// a negative TimeSpan is stored as given.
			set { itemPoolMinSize = value; }
		}

		/// <summary>
		/// </summary>
		public int ItemPoolMaxSize
		{
			get { return itemPoolMaxSize; }
			set { itemPoolMaxSize = value; }
		}

		/// <summary>
		/// </summary>
		public int BackendItemPoolMaxSize
		{
			get { return backendItemPoolMaxSize; }
			set { backendItemPoolMaxSize = value; }
		}

        /// <summary>
		/// </summary>
        public TimeSpan ConnectionLifetime
        {
            get { return connectionLifetime; }
            set { connectionLifetime = value; }
        }

		/// <summary>
		/// </summary>
		public int AcquireRetries
		{
			get { return acquireRetries; }
			set { acquireRetries = value; }
		}

		/// <summary>
		/// </summary>
		public TimeSpan AcquireTimeout
		{
			get { return acquireTimeout; }
			set { acquireTimeout = value; }
		}

		/// <summary>
		/// True if connections to directory should be over SSL, otherwise false
		/// </summary>
		public bool EncryptTraffic
		{
			// Only records the choice; this class does not configure any connection itself.
			get { return encryptTraffic; }
			set { encryptTraffic = value; }
		}

        /// <summary>
        /// </summary>
        public TimeSpan UpdateResolvedServerCacheInterval
        {
            get { return updateResolvedServerCacheInterval; }
            set { updateResolvedServerCacheInterval = value; }
        }

        /// <summary>
        /// </summary>
        public TimeSpan UpdateResolvedServerConnectionIdleThreshold
        {
            get { return updateResolvedServerConnectionIdleThreshold; }
            set { updateResolvedServerConnectionIdleThreshold = value; }
        }

        /// <summary>
        /// The LDAP connection factory to use
        /// </summary>
        public ILdapConnectionFactory ConnectionFactory
        {
            // Assigning null is allowed, because the class itself never dereferences any of these
            // services.
            get { return connectionFactory;  }
            set { connectionFactory = value; }
        }

        /// <summary>
        /// The directory identifier resolver to use
        /// </summary>
        public IDirectoryIdentifierResolver DirectoryIdResolver
        {
            get { return directoryIdResolver; }
            set { directoryIdResolver = value; }
        }

        /// <summary>
        /// The credentials provider to use for a given domain
        /// </summary>
        public ICredentialsProvider CredentialsProvider
        {
            get { return credentialsProvider;  }
            set { credentialsProvider = value; }
        }
	}
}
