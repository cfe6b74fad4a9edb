/*
 * Holds the credential, query set and access-provider factory for one kind of external log
 * database. Subclasses do the type-specific work: finding servers, reporting communication info,
 * creating the schema, and loading or saving database settings. Each subclass also names its
 * DatabaseType. GetDBAccessProvider combines that type with the stored credential, so every access
 * provider it hands out matches the provider that made it.
 */
using System.Net;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Logging;

namespace Daldalio.Adaxes.Logging
{
    /// <summary>
    /// Base for external database providers; access providers it creates use this provider's type
    /// and credential.
    /// </summary>
    internal abstract class ExternalDBProvider: IExternalDBProvider
    {
        /// <summary>
        /// Kept exactly as passed, with no null check, and given unchanged to every access provider
        /// this instance creates.
        /// </summary>
        private readonly NetworkCredential credential;
        private readonly IExternalDatabaseQueries databaseQueries;
        private readonly IDBAccessProviderFactory dbAccessProviderFactory;

        /// <summary>
        /// No argument is validated. All three values stay fixed for the provider's lifetime, so a
        /// new credential means a new provider.
        /// </summary>
        protected ExternalDBProvider(NetworkCredential credential, IExternalDatabaseQueries databaseQueries, IDBAccessProviderFactory dbAccessProviderFactory)
        {
            this.credential = credential;
            this.databaseQueries = databaseQueries;
            this.dbAccessProviderFactory = dbAccessProviderFactory;
        }

        public IExternalDatabaseQueries DatabaseQueries
        {
            get { return databaseQueries; }
        }

        public abstract ADM_LOGDATABASETYPE_ENUM DatabaseType { get; }

        public NetworkCredential Credential
        {
            get { return credential; }
        }
        

        public IExternalDBAccessProvider GetDBAccessProvider(ExternalDatabase database)
        {
            // DatabaseType is read through the subclass override at each call. The factory result
            // is cast, so a provider that is not an IExternalDBAccessProvider throws
            // InvalidCastException here.
            return (IExternalDBAccessProvider)dbAccessProviderFactory.GetProvider(DatabaseType, database, credential);
        }


        public abstract string[] GetInstalledServers();

        public abstract IAdmServiceLogDatabaseServerCommunicationInfo[] GetCommunicationInfo(object[] databaseInfoItems);
        public abstract void UpdateReplicationGroupInfo(IAdmObject admObject);
        public abstract void EnsureDatabaseStructureCreated(IAdmObject admObject);

        public abstract ExternalDatabase LoadDatabaseInfo(IAdmObject admObject);

        /// <summary>
        /// The saving thread passes its previous result back as lastKnowDatabases, which is null on
        /// its first call, and keeps that list if this method throws.
        /// </summary>
        public abstract ExternalDatabaseQualitySortedCollection LoadAllDatabases(IAdmObject admObject, ExternalDatabaseQualitySortedCollection lastKnowDatabases);

        public abstract void SaveDatabaseInfo(IAdmObject admObject, object admDatabaseInfo);

        public abstract void EnsureCanConnect(string serverName);
    }
}
