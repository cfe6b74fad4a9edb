/*
 * Answers remote queries about how the log is communicating with its database. A static status,
 * shared by all instances, is overwritten by the CommunicationStatusUpdated handler that Init
 * subscribes and Cleanup removes. GetCurrentStatus compares that status with the database the
 * caller asks about. GetCommunicationInfo instead asks a freshly created provider about the given
 * database entries.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Logging;
using Daldalio.Remoting;
using Daldalio.Adaxes.Utils.Security;

namespace Daldalio.Adaxes.Logging
{
    public class LogCommunicationInfoProvider : MarshalByRefObjectBase, ILogCommunicationInfoProvider
    {
        /// <summary>
        /// Starts as the local-database status and is read and replaced only under the lock below.
        /// </summary>
        private static CommunicationStatusInfo currentCommunicationStatusInfo = CommunicationStatusInfo.LocalDBStatusInfo;
        private static readonly object currentCommunicationStatusInfoSyncRoot = new object();

        private readonly IExternalDBProviderFactory externalDBProviderFactory;

        public LogCommunicationInfoProvider()
            : this(ExternalDBProviderFactory.Instance)
        {
        }

        internal LogCommunicationInfoProvider(IExternalDBProviderFactory externalDBProviderFactory)
        {
            this.externalDBProviderFactory = externalDBProviderFactory;
        }

        #region ILogCommunicationInfoProvider Members

        /// <summary>
        /// Returns PENDING whenever the stored status belongs to a different database than the one
        /// requested, meaning no status for the requested settings has been published yet. Example:
        /// the caller asks about an SQL Server entry while the stored status still names another
        /// entry, so ToAdmObject differs and PENDING is returned.
        /// </summary>
        public ADM_COMUNICATIONSTATUS_ENUM GetCurrentStatus(ADM_LOGDATABASETYPE_ENUM databaseType, object databaseInfo)
        {
            CommunicationStatusInfo statusInfo;

            lock (currentCommunicationStatusInfoSyncRoot)
            {
                statusInfo = currentCommunicationStatusInfo;
            }
            if (databaseType == ADM_LOGDATABASETYPE_ENUM.ADM_LOGDATABASETYPE_LOCAL)
            {
                if (statusInfo.ExternalDatabase != null)
                {
                    // current db type is "NONE", but communication info still relates to some external DB
                    return ADM_COMUNICATIONSTATUS_ENUM.ADM_COMUNICATIONSTATUS_PENDING;
                }
            }
            else
            {
                if (statusInfo.ExternalDatabase == null)
                {
                    return ADM_COMUNICATIONSTATUS_ENUM.ADM_COMUNICATIONSTATUS_PENDING;
                }
                if (statusInfo.ExternalDatabase.DatabaseType != databaseType)
                {
                    return ADM_COMUNICATIONSTATUS_ENUM.ADM_COMUNICATIONSTATUS_PENDING;
                }
                // Equality is decided by Object.Equals between the stored database's ToAdmObject
                // result and the caller's object.
                if (!Object.Equals(statusInfo.ExternalDatabase.ToAdmObject(), databaseInfo))
                {
                    return ADM_COMUNICATIONSTATUS_ENUM.ADM_COMUNICATIONSTATUS_PENDING;
                }
            }
            return statusInfo.Status;
        }

        public IAdmServiceLogDatabaseServerCommunicationInfo[] GetCommunicationInfo(ADM_LOGDATABASETYPE_ENUM databaseType, object[] databaseInfoItems)
        {
            if (databaseInfoItems == null)
            {
                throw new ArgumentNullException("databaseInfoItems");
            }
            // A new provider and a freshly fetched credential are used on every call; an
            // unsupported type throws from the factory.
            return externalDBProviderFactory.CreateProvider(databaseType, ExternalDbCredentialManager.Instance.GetCredential()).
                GetCommunicationInfo(databaseInfoItems);
        }

        public void Ping()
        {
        }

        #endregion

        /// <summary>
        /// Specify that instances of this class never expire.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }


        /// <summary>
        /// Until Init runs, GetCurrentStatus keeps answering from the initial local-database
        /// status.
        /// </summary>
        public static void Init()
        {
            LogEventMediator.Instance.CommunicationStatusUpdated += LogEventMediator_CommunicationStatusUpdated;
        }


        public static void Cleanup()
        {
            LogEventMediator.Instance.CommunicationStatusUpdated -= LogEventMediator_CommunicationStatusUpdated;
        }

        private static void LogEventMediator_CommunicationStatusUpdated(object sender, CommunicationStatusUpdatedEventArgs args)
        {
            lock (currentCommunicationStatusInfoSyncRoot)
            {
                currentCommunicationStatusInfo = args.StatusInfo;
            }
        }
    }
}
