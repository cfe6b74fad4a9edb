using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Net;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Logging;
using Daldalio.Adaxes.Logging;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Security;

namespace Daldalio.Adaxes.Logging
{
    /// <summary>
    /// Represents an Adaxes service log.
    /// </summary>
    /// <seealso cref="AdmContainer"/>
    /// <threadsafety static="true"/>
    [DirectoryObjectType("adm-ServiceLog")]
    public class AdmServiceLog : AdmContainer, IAdmServiceLog
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the AdmServiceLog class.
        /// </summary>
        public AdmServiceLog()
        {
        }

        /// <summary>
        /// Initializes a new instance of the AdmServiceLog to specified object information and search result.
        /// </summary>
        public AdmServiceLog(AdmObjectInfo objectInfo, AdmSearchResult entry)
            : base(objectInfo, entry)
        {
        }

        #endregion

        #region Properties
        
        /// <summary>
        /// Gets or sets whether or not this log is enabled.
        /// </summary>
        public bool Enabled
        {
            get { return (bool) Get("adm-Enabled"); }
            set { Put("adm-Enabled", value); }
        }

        /// <summary>
        /// Gets the type of the database that contains events of this log.
        /// </summary>
        public ADM_LOGDATABASETYPE_ENUM DatabaseType
        {
            get { return AdmServiceLogHelper.GetDatabaseType(this); }
        }

        /// <summary>
        /// Gets the database information for this log.
        /// </summary>
        /// <value>
        /// <para>For local databases this value contains an object with the local database path.</para> 
        /// <para>For external databases this value contains the database information loaded by the database provider.</para>
        /// </value>
        public object DatabaseInfo
        {
            get { return AdmServiceLogHelper.GetDatabaseInfo(this, ExternalDbProviderFactory); }
        }
        
        /// <summary>
        /// Gets or sets the name of the culture that is used for formatting messages in audit and error logs.
        /// </summary>
        public string CultureName
        {
            get { return (string) Get("adm-CultureName"); }
            set { Put("adm-CultureName", value); }
        }

        /// <summary>
        /// Gets or sets the period of time events are kept in the log.
        /// </summary>
        public int LogHoldTime
        {
            get { return (int) Get("adm-LogHoldTime"); }
            set { Put("adm-LogHoldTime", value); }
        }

        /// <summary>
        /// Gets or sets the list of administrative actions that should not be logged.
        /// </summary>
        /// <value>An Array of <see cref="IAdmActionInfo"/>, or <see langword="null"/> if no action types are excluded.</value>
        public object ExcludedActionTypes
        {
            // Null when no action types are excluded, as with the target types below.
            get { return GetEx("adm-ExcludedActionTypes"); }
            set { Put("adm-ExcludedActionTypes", value); }
        }

        /// <summary>
        /// Gets or sets the list of object types that should not be logged/
        /// </summary>
        /// <value>An Array of items, or <see langword="null"/> if no object types are excluded.</value>
        public object ExcludedTargetObjectTypes
        {
            get { return GetEx("adm-ExcludedTargetObjectTypes"); }
            set { Put("adm-ExcludedTargetObjectTypes", value); }
        }

        /// <summary>
        /// Gets the general log.
        /// </summary>
        public IAdmGeneralLog GeneralLog
        {
            // Created on first access and reused by this instance afterwards.
            get { return generalLog ?? (generalLog = new AdmGeneralLog()); }
        }

        /// <summary>
        /// Gets or sets whether or not error reporting is enabled.
        /// </summary>
        public bool ErrorReportingEnabled
        {
            get { return AdmServiceLogHelper.GetErrorReportingEnabled(this); }
            set { AdmServiceLogHelper.SetErrorReportingEnabled(this, value); }
        }

        /// <summary>
        /// Gets or sets the e-mail addresses, to whom errors and warnings are reported.
        /// </summary>
        public string ErrorReportingEmails
        {
            get { return AdmServiceLogHelper.GetErrorReportingEmails(this); }
            set { AdmServiceLogHelper.SetErrorReportingEmails(this, value); }
        }

        /// <summary>
        /// Gets the path to the local database file.
        /// </summary>
        public string LocalDatabasePath
        {
            get { return AdmServiceLogHelper.GetLocalDatabasePath(); }
        }

        /// <summary>
        /// Gets or sets whether or not syslog is enabled.
        /// </summary>
        public bool SyslogOutputEnabled
        {
            get { return AdmServiceLogHelper.GetSyslogOutputEnabled(this); }
            set { AdmServiceLogHelper.SetSyslogOutputEnabled(this, value); }
        }

        /// <summary>
        /// Gets or sets syslog server address.
        /// </summary>
        /// <remarks>
        /// Can contain a string consisting of IP address or hostname for single server.
        /// Several IP addresses and/or hostnames can be specified using syslog destination list syntax, for multiple servers
        /// (for example, "{udp}syslog.mydomain.example;{udp}logs.mydomain.example"). Values of multiple servers should be delimited
        /// with semicolon.
        /// </remarks>
        /// <value>Destination value.</value>
        public object SyslogServer
        {
            get { return AdmServiceLogHelper.GetSyslogServer(this); }
            set { AdmServiceLogHelper.SetSyslogServer(this, value); }
        }

        /// <summary>
        /// Gets the user name for connecting to the database.
        /// </summary>
        public string DatabaseUserName
        {
            get
            {
                // Null when no credential is stored.
                return ExternalDbCredentialManager.Instance.GetCredential()?.UserName;
            }           
        }
        #endregion

        #region Methods

        /// <summary>
        /// Changes database type that will be used as the storage for Adaxes events.
        /// </summary>
        /// <param name="dbTypeArg">Database type identifier.</param>
        /// <param name="dbInfoArg">Database information, must be valid value returned by IAdmServiceLog.GetDatabase.</param>
        /// <remarks>
        /// <para>
        /// Method can be used to change a database to an empty or an existing database without patching,
        /// for invalid or damaged database operation will be failed.
        /// </para>
        /// <para>This operation is irreversible and old events will be lost.</para>
        /// </remarks>
        public void SetDatabaseType(ADM_LOGDATABASETYPE_ENUM dbTypeArg, object dbInfoArg)
        {
            // The empty username reuses the stored credential, and passing no password keeps the
            // rule for empty usernames.
            SetDatabaseTypeEx(dbTypeArg, dbInfoArg, string.Empty, null);
        }

        /// <summary>
        /// Lists servers that contain a database node providing targetDatabaseType.
        /// </summary>
        /// <param name="dbTypeArg">Database type identifier.</param>
        /// <returns>List of servers.</returns>
        public string[] GetDatabaseServers(ADM_LOGDATABASETYPE_ENUM dbTypeArg)
        {
            // Uses the stored credential, because the username is empty.
            return GetExternalDbProvider(dbTypeArg, string.Empty, null).GetInstalledServers();
        }

        /// <summary>
        /// Lists databases for given database server. The databases are attached and the database name is used as the session alias.
        /// </summary>
        /// <param name="dbTypeArg">Database type identifier.</param>
        /// <param name="serverArg">Server name.</param>
        /// <returns>List of attached databases.</returns>
        public object[] GetDatabases(ADM_LOGDATABASETYPE_ENUM dbTypeArg, string serverArg)
        {
            // Uses the stored credential, because the username is empty.
            return GetDatabasesEx(dbTypeArg, serverArg, string.Empty, null);
        }

        /// <summary>
        /// Attaches, if necessary, database to current session by its given alias, if absent provides name.
        /// </summary>
        /// <param name="dbTypeArg">Database type identifier.</param>
        /// <param name="serverArg">Server name.</param>
        /// <param name="databaseNameArg">Database name (real name of database or database session alias).</param>
        /// <returns>Database identification data.</returns>
        public object GetDatabase(ADM_LOGDATABASETYPE_ENUM dbTypeArg, string serverArg, string databaseNameArg)
        {
            // Uses the stored credential, because the username is empty.
            return GetDatabaseEx(dbTypeArg, serverArg, databaseNameArg, string.Empty, null);
        }

        /// <summary>
        /// Gets the communications status of the log databases on all services of the Adaxes installation.
        /// </summary>
        /// <remarks>
        /// To access the database on a particular service, you must be an administrator on that service.
        /// </remarks>
        /// <returns>
        /// An array of <see cref="IAdmServiceLogDatabaseServerCommunicationInfo"/> objects
        /// that consist of the communications status and status details.
        /// </returns>
        public IAdmServiceLogDatabaseServerCommunicationInfo[] GetCommunicationInfo()
        {
            ADM_LOGDATABASETYPE_ENUM databaseType = DatabaseType;
            string[] hosts = AdamInfrastructureQueries.Instance.GetInstancesDnsHostNames();
            List<IAdmServiceLogDatabaseServerCommunicationInfo> commImpls = new
                List<IAdmServiceLogDatabaseServerCommunicationInfo>();

            // Local database.

            if (databaseType == ADM_LOGDATABASETYPE_ENUM.ADM_LOGDATABASETYPE_LOCAL)
            {
                // With a local database each service uses its own file. Every host is reported OK
                // without being contacted.
                foreach (string host in hosts)
                {
                    AdmServiceLogDatabaseServerCommunicationInfo commInfoImpl =
                        new AdmServiceLogDatabaseServerCommunicationInfo(host, null, null, ADM_COMUNICATIONSTATUS_ENUM.ADM_COMUNICATIONSTATUS_SUCCESS, null);
                    commImpls.Add(commInfoImpl);
                }
                return commImpls.ToArray();
            }

            // External databases.

            ExternalDatabaseQualitySortedCollection databases = 
                GetExternalDbProvider(databaseType, string.Empty, null).LoadAllDatabases(this, null);
            // The databases are converted to ADM objects once and the same array is sent to every
            // host.
            object[] databaseInfoItems = new object[databases.Count];
            for (int i = 0; i < databases.Count; i++)
                databaseInfoItems[i] = databases[i].ToAdmObject();

            foreach (string host in hosts)
            {
                try
                {
                    // Each host is queried one at a time, and each query blocks until that host
                    // answers or fails.
                    GetCommunicationInfoOperation op = new GetCommunicationInfoOperation(host, databaseType, databaseInfoItems);
                    op.Execute();
                    // A host may add several entries, one per database it reports on.
                    commImpls.AddRange(op.Result);
                }
                catch (Exception e)
                {
                    AdmServiceLogDatabaseServerCommunicationInfo commInfoImpl =
                        new AdmServiceLogDatabaseServerCommunicationInfo(host, null, null, 
                        ADM_COMUNICATIONSTATUS_ENUM.ADM_COMUNICATIONSTATUS_PENDING, e.Message);
                    commImpls.Add(commInfoImpl);
                }
            }

            return commImpls.ToArray();
        }

        /// <summary>
        /// Gets the communications status of the current configured log database only if it is set to remote database type.
        /// </summary>
        /// <returns>A value of the ADM_COMUNICATIONSTATUS_ENUM enumeration.</returns>
        public ADM_COMUNICATIONSTATUS_ENUM GetCommunicationStatus()
        {
            ADM_LOGDATABASETYPE_ENUM databaseType = DatabaseType;
            // A local database is always reported OK without contacting any service.
            if (databaseType == ADM_LOGDATABASETYPE_ENUM.ADM_LOGDATABASETYPE_LOCAL)
                return ADM_COMUNICATIONSTATUS_ENUM.ADM_COMUNICATIONSTATUS_SUCCESS;

            ExternalDatabase currentDatabase =
                GetExternalDbProvider(databaseType, string.Empty, null).LoadDatabaseInfo(this);

            // Stops at the first host whose status is not OK and returns that status. Later hosts
            // are not checked.
            foreach (string host in AdamInfrastructureQueries.Instance.GetInstancesDnsHostNames())
            {
                try
                {
                    GetCommunicationStatusOperation op = new GetCommunicationStatusOperation(host, currentDatabase);
                    op.Execute();
                    ADM_COMUNICATIONSTATUS_ENUM result = op.Result;
                    if (result != ADM_COMUNICATIONSTATUS_ENUM.ADM_COMUNICATIONSTATUS_SUCCESS)
                        return result;
                }
                catch (Exception)
                {
                    // Any failure reaching a host ends the check with UNKNOWN.
                    return ADM_COMUNICATIONSTATUS_ENUM.ADM_COMUNICATIONSTATUS_PENDING;
                }
            }

            // Reached when every host reports OK, or when there are no hosts.
            return ADM_COMUNICATIONSTATUS_ENUM.ADM_COMUNICATIONSTATUS_SUCCESS;
        }

        /// <summary>
        /// Changes database type that will be used as the storage for Adaxes events.
        /// </summary>
        /// <param name="dbTypeArg">Database type identifier.</param>
        /// <param name="dbInfoArg">Database information, must be valid value returned by IAdmServiceLog.GetDatabase.</param>
        /// <param name="usernameArg">Username name to log in to external database. If an empty string is passed,<br/>
        /// operation will use previously specified credentials. If <see langword="null"/> is passed,<br/>
        /// credentials will not be used for operation processing or by other logging, except general log.</param>
        /// <param name="passwordArg">Password to log in to external database. If username is <see langword="null"/> or empty string, password shoul be empty string.</param>
        /// <remarks>
        /// <para>
        /// Method can be used to change a database to an empty or an existing database without patching,
        /// for invalid or damaged database operation will be failed.
        /// </para>
        /// <para>This operation is irreversible and old events will be lost.</para>
        /// </remarks>
        public void SetDatabaseTypeEx(ADM_LOGDATABASETYPE_ENUM dbTypeArg, object dbInfoArg, string usernameArg, string passwordArg)
        {
            // Switching to the local database needs no dbInfoArg or credentials. The external
            // database info is cleared, and any stored external credential is dropped.
            if (dbTypeArg == ADM_LOGDATABASETYPE_ENUM.ADM_LOGDATABASETYPE_LOCAL)
            {
                Put("adm-ServiceLogDBType", 0);
                Put("adm-ServiceLogDBInfo", null);
                Put("adm-ServiceLogDBAdditionalInfo", null);
                // All three attributes are committed in one call, so type and info are written
                // together.
                SetInfoEx(new object[] { "adm-ServiceLogDBType", "adm-ServiceLogDBInfo", "adm-ServiceLogDBAdditionalInfo" });
                ExternalDbCredentialManager.Instance.SetCredential(null);
                // Raised after the attributes are committed, so listeners read the new type.
                LogEventMediator.RaiseLogDatabaseTypeChanged();
                return;
            }

            // Only external types require database info. A local switch returns before this check.
            if (dbInfoArg == null)
            {
                throw new ArgumentNullException("dbInfoArg");
            }

            // The provider saves the database info before any credential or event change. If
            // saving throws, the stored credential stays as it was and no change event is raised.
            GetExternalDbProvider(dbTypeArg, usernameArg, passwordArg).SaveDatabaseInfo(this, dbInfoArg);

            // A null username clears the stored credential. An empty username keeps the existing
            // one. A non-empty username replaces it with the arguments passed in.
            if (usernameArg == null )
            {
                ExternalDbCredentialManager.Instance.SetCredential(null);
            }

            else if (usernameArg.Length != 0)
            {
                ExternalDbCredentialManager.Instance.SetCredential(new NetworkCredential(usernameArg, passwordArg));
            }
            LogEventMediator.RaiseLogDatabaseTypeChanged();
        }

        /// <summary>
        /// Lists databases for given database server. The databases are attached and the database name is used as the session alias.
        /// </summary>
        /// <param name="dbTypeArg">Database type identifier.</param>
        /// <param name="serverArg">Server name.</param>
        /// <param name="usernameArg">Username to log in to external database. If an empty string is passed, operation will use previously specified credentials.</param>
        /// <param name="passwordArg">Password to log in to external database. If userName is empty string, password shoul be empty string.</param>
        /// <returns>List of attached databases.</returns>
        public object[] GetDatabasesEx(ADM_LOGDATABASETYPE_ENUM dbTypeArg, string serverArg, string usernameArg, string passwordArg)
        {
            // A null or empty server name throws before any provider is created.
            ExceptionHelper.ThrowIfNullOrEmpty(serverArg, "serverArg");

            IList<ExternalDatabase> databaseList = GetExternalDbProvider(dbTypeArg, usernameArg, passwordArg)
                .DatabaseQueries.GetServerDatabases(serverArg);

            // The array is sized from the list and filled in the same order the provider returned.
            var databaseIdentifiers = new object[databaseList.Count];
            int i = 0;
            foreach (ExternalDatabase database in databaseList)
            {
                databaseIdentifiers[i] = database.ToAdmObject();
                i++;
            }
            return databaseIdentifiers;
        }

        /// <summary>
        /// Attaches, if necessary, database to current session by its given alias, if absent provides name.
        /// </summary>
        /// <param name="dbTypeArg">Database type identifier.</param>
        /// <param name="serverArg">Server name.</param>
        /// <param name="databaseNameArg">Database name (real name of database or database session alias).</param>
        /// <param name="usernameArg">Username to log in to external database. If an empty string is passed, operation will use previously specified credentials.</param>
        /// <param name="passwordArg">Password to log in to external database. If userName is empty string, password shoul be empty string.</param>
        /// <returns>Database identification data.</returns>
        public object GetDatabaseEx(ADM_LOGDATABASETYPE_ENUM dbTypeArg, string serverArg, string databaseNameArg, string usernameArg, string passwordArg)
        {
            // Both server and database name must be non-empty.
            ExceptionHelper.ThrowIfNullOrEmpty(serverArg, "serverArg");
            ExceptionHelper.ThrowIfNullOrEmpty(databaseNameArg, "databaseNameArg");

            return GetExternalDbProvider(dbTypeArg, usernameArg, passwordArg).DatabaseQueries
                .GetDatabase(serverArg, databaseNameArg).ToAdmObject();
        }

        /// <summary>
        /// Only checks that a connection can be made. No credential or setting is stored.
        /// </summary>
        public void ValidateCredential(ADM_LOGDATABASETYPE_ENUM dbTypeArg, string serverArg, string usernameArg, string passwordArg)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(serverArg, "serverArg");
            // A username is required here, so the stored credential is never used. Each call tests
            // only the credential it is given.
            ExceptionHelper.ThrowIfNullOrEmpty(usernameArg, "usernameArg");
            GetExternalDbProvider(dbTypeArg, usernameArg, passwordArg)
                .EnsureCanConnect(serverArg);
        }
        #endregion

        #region Overrides

        /// <see cref="AdmObject.ObjectTypeInfo"/>
        public override AdmObjectTypeInfo ObjectTypeInfo { get { return objectTypeInfo; } }

        #endregion

        #region ObjectCreation/Modification Overrides

        /// <see cref="AdmObject.CreateObject"/>
        protected override void CreateObject(WritePropertiesContext writePropertiesContext)
        {
            base.CreateObject(writePropertiesContext);
            // Runs after the base creation so the new configuration object gets an object ID.
            ConfigurationObjectIdHelper.EnsureConfigObjectHasObjectId(this);
        }

        /// <see cref="AdmObject.CreatePipelinedObject"/>
        protected override AdmObjectPipelined CreatePipelinedObject()
        {
            return new AdmServiceLogPipelined(this);
        }

        /// <see cref="AdmObject.ModifyObject"/>
        protected override void ModifyObject(WritePropertiesContext writePropertiesContext)
        {
            base.ModifyObject(writePropertiesContext);
            // Fires only after the base modification has finished.
            OnSettingsChanged();
        }
        #endregion

        #region Dependencies

        internal IExternalDBProviderFactory ExternalDbProviderFactory
        {
            // Falls back to the shared factory on first use. The setter allows another factory to
            // be substituted.
            get { return externalDbProviderFactory ?? (externalDbProviderFactory = ExternalDBProviderFactory.Instance); }
            set { externalDbProviderFactory = value; }
        }

        internal ILogEventMediator LogEventMediator
        {
            // Falls back to the shared mediator on first use. The setter allows another mediator
            // to be substituted.
            get { return logEventMediator ?? (logEventMediator = Logging.LogEventMediator.Instance); }
            set { logEventMediator = value; }
        }
        #endregion

        #region Private definitions

        private static readonly AdmObjectTypeInfo objectTypeInfo = new AdmObjectTypeInfo(typeof(AdmServiceLogPipelined),
            typeof(IAdmServiceLog));

        ///<summary>
        /// Fires when Service Log object settings are changed.
        /// </summary>
        public static event EventHandler SettingsChanged;

        /// <summary>
        /// These cached helpers are not serialized, so after deserialization they are recreated
        /// lazily on first access.
        /// </summary>
        [NonSerialized]
        private AdmGeneralLog generalLog;
        [NonSerialized]
        private IExternalDBProviderFactory externalDbProviderFactory;
        [NonSerialized]
        private ILogEventMediator logEventMediator;

        private IExternalDBProvider GetExternalDbProvider(ADM_LOGDATABASETYPE_ENUM dbType, string username, string password)
        {
            // Credential rule shared by all the external-database calls. A null username means no
            // credential. An empty username reuses the stored credential, which may itself be
            // null. Any other username builds a new credential from the given username and
            // password.
            return ExternalDbProviderFactory.CreateProvider(dbType,
                username == null
                    ? null
                    : (username == string.Empty
                        ? ExternalDbCredentialManager.Instance.GetCredential()
                        : new NetworkCredential(username, password)));
        }

        /// <summary>
        /// A static event, so the sender is null. Subscribers get no reference to the changed
        /// object.
        /// </summary>
        private static void OnSettingsChanged()
        {
            if (SettingsChanged != null)
                SettingsChanged(null, EventArgs.Empty);
        }
        #endregion

        #region Nested helper classes

        /// <summary>
        /// Base for calls to another service that must run on a separate worker thread and then
        /// report back to the waiting caller.
        /// </summary>
        private abstract class CrossServiceCallOperation
        {
            protected CrossServiceCallOperation(string serviceHost)
            {
                this.serviceHost = serviceHost;
            }

            protected string ServiceHost
            {
                get { return serviceHost; }
            }

            /// <summary>
            /// Runs the call on a thread-pool thread and blocks the caller until it completes.
            /// WaitOne has no timeout, so a call that never returns blocks the caller as well.
            /// </summary>
            public virtual void Execute()
            {
                System.Threading.ManualResetEvent doneEvent = new System.Threading.ManualResetEvent(false);
                using (doneEvent)
                {
                    System.Threading.ThreadPool.QueueUserWorkItem(ExecuteAsync, doneEvent);
                    doneEvent.WaitOne();

                    // An exception caught on the worker thread is rethrown here on the caller's
                    // thread.
                    if (exception != null)
                    {
                        throw exception;
                    }
                }
            }

            private void ExecuteAsync(object state)
            {
                System.Threading.ManualResetEvent doneEvent = (System.Threading.ManualResetEvent)state;
                try
                {
                    // The service is reached directly by the host name passed to the constructor.
                    var service = (IAdaxesService)new AdmNamespace().GetServiceDirectly(serviceHost);
                    Execute(service);
                }
                catch (Exception e)
                {
                    exception = e;
                }
                finally
                {
                    // Set in finally, so the waiting caller is released even when the remote call
                    // throws.
                    doneEvent.Set();
                }
            }

            protected abstract void Execute(IAdaxesService adaxesService);

            private readonly string serviceHost;

            private Exception exception;

        }

        /// <summary>
        /// Handles the local-versus-remote routing and the version check before the concrete status
        /// or info query runs.
        /// </summary>
        private abstract class LogCommunicationOperation : CrossServiceCallOperation
        {
            protected LogCommunicationOperation(string serviceHost) : base(serviceHost){}

            public override void Execute()
            {
                // The current machine is matched case-insensitively against its own DNS name. A
                // match is served in-process and skips the remote service.
                if (StringComparer.OrdinalIgnoreCase.Equals(ServiceHost,
                    AdaxesEnvironment.CurrentComputerDnsFullyQualifiedName))
                {
                    var provider = new LogCommunicationInfoProvider();
                    Execute(provider);
                }
                else
                {
                    base.Execute();
                }
            }

            protected override void Execute(IAdaxesService adaxesService)
            {
                var provider =
                    (ILogCommunicationInfoProvider)adaxesService.ActivateRemoteObject(typeof(ILogCommunicationInfoProvider), "LogCommunicationInfoProvider.rem");
                try
                {
                    // Ping checks that the remote service exposes this provider. A remote
                    // invocation failure is reported as an unsupported version, not as a
                    // communication error.
                    provider.Ping();
                }
                catch (Remoting.RemoteInvocationException ex)
                {
                    throw new NotSupportedException(Strings.ErrorVersionNotSupportFunctionality, ex);
                }
                Execute(provider);
            }
            
            protected abstract void Execute(ILogCommunicationInfoProvider infoProvider);
        }

        private sealed class GetCommunicationStatusOperation : LogCommunicationOperation
        {
            public GetCommunicationStatusOperation(string serviceHost,
                ExternalDatabase currentDatabase) : base(serviceHost)
            {
                this.currentDatabase = currentDatabase;
            }

            protected override void Execute(ILogCommunicationInfoProvider infoProvider)
            {
                // Sends the database's own type along with its identification data.
                result = infoProvider.GetCurrentStatus(
                    currentDatabase.DatabaseType, currentDatabase.ToAdmObject());
            }

            public ADM_COMUNICATIONSTATUS_ENUM Result
            {
                get { return result; }
            }

            private readonly ExternalDatabase currentDatabase;

            private ADM_COMUNICATIONSTATUS_ENUM result;

        }

        private class GetCommunicationInfoOperation : LogCommunicationOperation
        {
            public GetCommunicationInfoOperation(string serviceHost,
                ADM_LOGDATABASETYPE_ENUM databaseType, object[] databaseInfoItems)
                : base(serviceHost)
            {
                this.databaseType = databaseType;
                this.databaseInfoItems = databaseInfoItems;
            }

            protected override void Execute(ILogCommunicationInfoProvider infoProvider)
            {
                // Result may be null if the provider returns null. The caller passes it to
                // AddRange unchecked.
                result = infoProvider.GetCommunicationInfo(databaseType, databaseInfoItems);
            }

            public IAdmServiceLogDatabaseServerCommunicationInfo[] Result
            {
                get { return result; }
            }

            private readonly ADM_LOGDATABASETYPE_ENUM databaseType;
            private readonly object[] databaseInfoItems;
            private IAdmServiceLogDatabaseServerCommunicationInfo[] result;

        }

        #endregion

    }

    internal static class AdmServiceLogHelper
    {
        public static ADM_LOGDATABASETYPE_ENUM GetDatabaseType(IAdmObject serviceLog)
        {
            // A missing attribute is read as the local database type.
            return (ADM_LOGDATABASETYPE_ENUM) AdsiHelper.GetAttributeValue<int>(
                serviceLog, "adm-ServiceLogDBType",
                (int) ADM_LOGDATABASETYPE_ENUM.ADM_LOGDATABASETYPE_LOCAL, false);
        }

        public static object GetDatabaseInfo(IAdmObject serviceLog, IExternalDBProviderFactory externalDBProviderFactory)
        {
            ADM_LOGDATABASETYPE_ENUM databaseType = GetDatabaseType(serviceLog);
            if (databaseType == ADM_LOGDATABASETYPE_ENUM.ADM_LOGDATABASETYPE_LOCAL)
                return new AdmServiceLogLocalDBInfo(GetLocalDatabasePath());

            // The credential may be null when none has been stored, and the provider is created
            // with it as-is.
            NetworkCredential credential = ExternalDbCredentialManager.Instance.GetCredential();
            IExternalDBProvider provider = externalDBProviderFactory.CreateProvider(databaseType, credential);
            return provider.LoadDatabaseInfo(serviceLog).ToAdmObject();
        }

        public static bool GetErrorReportingEnabled(IAdmObject serviceLog)
        {
            // Defaults to false when the attribute is not set.
            return AdsiHelper.GetAttributeValue<bool>(serviceLog,
                "adm-ServiceLogErrorReportingEnabled", false, false);
        }

        public static void SetErrorReportingEnabled(IAdmObject serviceLog, bool value)
        {
            ((IADs)serviceLog).Put("adm-ServiceLogErrorReportingEnabled", value);
        }

        public static string GetErrorReportingEmails(IAdmObject serviceLog)
        {
            // Returns null when no addresses are set.
            return AdsiHelper.GetAttributeValue<string>(serviceLog,
                "adm-ServiceLogErrorReportingEmails", null, false);
        }

        public static void SetErrorReportingEmails(IAdmObject serviceLog, string value)
        {
            ((IADs)serviceLog).Put("adm-ServiceLogErrorReportingEmails", value);
        }

        public static string GetLocalDatabasePath()
        {
            return DbAccessProviderFactory.Instance.LocalDbProvider.DatabaseFilePath;
        }

        public static bool GetSyslogOutputEnabled(IAdmObject serviceLog)
        {
            // Defaults to false when the attribute is not set.
            return AdsiHelper.GetAttributeValue<bool>(serviceLog, 
                "adm-ServiceLogSyslogEnabled", false, false);
        }

        public static void SetSyslogOutputEnabled(IAdmObject serviceLog, bool value)
        {
            ((IADs)serviceLog).Put("adm-ServiceLogSyslogEnabled", value);
        }

        public static object GetSyslogServer(IAdmObject serviceLog)
        {
            // Returned exactly as stored. It may be a single host or a semicolon-delimited
            // destination list.
            return ((IADs)serviceLog).Get("adm-ServiceLogSyslogServer");
        }

        public static void SetSyslogServer(IAdmObject serviceLog, object value)
        {
            ((IADs)serviceLog).Put("adm-ServiceLogSyslogServer", value);
        }
    }

}
