/*
 * Hands out log database access providers. The local provider is shared, created lazily from a
 * type name in the logging configuration. MSSQL providers are built anew on each call from the
 * server, database and credential. GetCurrentProvider reads the database type stored on the
 * service log object. It returns the local provider for a local type, and otherwise the nearest
 * available database among those the matching external provider loads.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Logging;
using Daldalio.Adaxes.Logging.MSSql;
using System.Net;

namespace Daldalio.Adaxes.Logging
{
    using Adsi = Daldalio.Adaxes.Adsi;

    class DBAccessProviderFactory
        : IDBAccessProviderFactory
    {

        #region Static Fields

        /// <summary>
        /// Created eagerly when the type is initialized and exposed through Instance, so every
        /// caller shares one lazily built local provider.
        /// </summary>
        private static DBAccessProviderFactory instance = new DBAccessProviderFactory();

        #endregion

        #region Instance Fields

        /// <summary>
        /// Written once, under localDBProviderSyncRoot, by LocalDBProvider and read without the
        /// lock after that.
        /// </summary>
        private ILocalDBAccessProvider localDBProvider;
        private readonly object localDBProviderSyncRoot = new object();

        #endregion

        #region Instance Methods

        public IDBAccessProvider GetProvider(ADM_LOGDATABASETYPE_ENUM databaseType, object databaseInfo, NetworkCredential credential)
        {
            switch (databaseType)
            {
                case ADM_LOGDATABASETYPE_ENUM.ADM_LOGDATABASETYPE_LOCAL:
                    return this.LocalDBProvider;

                case ADM_LOGDATABASETYPE_ENUM.ADM_LOGDATABASETYPE_MSSQL:
                    if (databaseInfo == null)
                    {
                        throw new ArgumentNullException("databaseInfo");
                    }
                    // For the MSSQL type, databaseInfo must be an MSSqlDatabase; any other object
                    // fails this cast with an InvalidCastException.
                    MSSqlDatabase mssqlDatabase = (MSSqlDatabase)databaseInfo;
                    // Each call builds a fresh provider chain; unlike the local provider, nothing
                    // is cached for MSSQL.
                    return new MSSqlServerAccessProvider(new ExternalDBSqlQueryExecutor(new MSSqlServerConnectionFactory(mssqlDatabase.ServerName, mssqlDatabase.DatabaseName, credential)));

                default:
                    throw new ArgumentOutOfRangeException("databaseType");
            }
        }

        public IDBAccessProvider GetCurrentProvider()
        {
            // Binds to the service log object on every call, so a changed database type takes
            // effect on the next call.
            Interop.Adsi.Logging.IAdmServiceLog2 admServiceLog = (Interop.Adsi.Logging.IAdmServiceLog2)Adsi.AdmObjectBinder.BindToObject(LoggingConfig.Current.ServiceLogPath);
            ADM_LOGDATABASETYPE_ENUM databaseType = admServiceLog.DatabaseType;
            if (databaseType == ADM_LOGDATABASETYPE_ENUM.ADM_LOGDATABASETYPE_LOCAL)
            {
                return this.LocalDBProvider;
            }

            IExternalDBProvider externalDBProvider = ExternalDBProviderFactory.Instance.CreateProvider(databaseType, ExternalDBCredentialManager.Instance.GetCredential());
            // Null is passed as the previous database collection, so the databases are loaded
            // without any earlier list to fall back on.
            return externalDBProvider.LoadAllDatabases((Adsi.IAdmObject)admServiceLog, null).GetNearestAvailableDatabaseProvider();
        }

        #endregion

        #region Instance Properties

        public static DBAccessProviderFactory Instance
        {
            get
            {
                return instance;
            }
        }

        internal ILocalDBAccessProvider LocalDBProvider
        {
            get
            {
                // The fast path skips the lock once the provider exists; the second check inside
                // the lock stops two racing threads from both creating one.
                if (localDBProvider == null)
                {
                    lock (localDBProviderSyncRoot)
                    {
                        if (localDBProvider == null)
                        {
                            // A missing provider element in the logging section is reported as an
                            // initialization error naming the section.
                            if (LoggingConfig.Current.ProviderInfo == null)
                            {
                                throw new InitializationException(Utils.ExceptionHelper.FormatMessage(Resources.LoggingStrings.ErrorDBAccessProviderNotSpecifiedTemplate, LoggingConfig.SectionName));
                            }

                            // With throwOnError set to true, an unresolvable type name throws
                            // instead of returning null; the type needs a public parameterless
                            // constructor for Activator.CreateInstance.
                            ILocalDBAccessProvider localDBAccessPovider = (ILocalDBAccessProvider)Activator.CreateInstance(Type.GetType(LoggingConfig.Current.ProviderInfo.TypeName, true));
                            // The barrier keeps the store below from being moved ahead of the
                            // construction, so a reader on the lock-free path never sees a
                            // half-built provider.
                            System.Threading.Thread.MemoryBarrier();
                            localDBProvider = localDBAccessPovider;
                        }
                    }
                }
                return this.localDBProvider;
            }
        }

        #endregion

    }
}
