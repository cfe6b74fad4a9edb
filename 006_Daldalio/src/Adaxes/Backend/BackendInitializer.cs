/*
 * Brings the backend directory store into the state the service needs at startup. It creates
 * missing partitions, containers and settings objects, records the local partition DN in the
 * application config, and makes sure the domain naming and schema master roles have a usable
 * owner. Initialize is the only non-private method and fixes the order: on a first start that
 * replicates from another server it first waits, through ReplicatedPartitionSynchronizer, until
 * the local replica has caught up with the source, then it sets up the replicated partition, then
 * the local partition, and then it checks the roles. Most steps test for an object with
 * DoesObjectExist before creating it with CreateDirectoryObject, so repeated starts only add what
 * is missing, while creation errors surface as InitializationException.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.ServiceLocation;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Security;
using Daldalio.Adaxes.Utils.SystemLog;

using ConfigurationManager = System.Configuration.ConfigurationManager;
using ConfigurationUserLevel = System.Configuration.ConfigurationUserLevel;

using BackendStrings = Daldalio.Adaxes.Resources.BackendStrings;


namespace Daldalio.Adaxes.Backend
{
    using Resources = Daldalio.Adaxes.Resources.Strings;
    /// <summary>
    /// Holds no state. Each directory read or write below opens its own LDAP connection and
    /// disposes it before returning, while the nested synchronizer keeps two connections open for
    /// its whole polling loop.
    /// </summary>
    internal static class BackendInitializer
    {
        /// <summary>
        /// Pause in milliseconds (4 seconds) between retries and polls in CreateLocalPartition and
        /// in the synchronizer loop. These loops have no retry limit and end only on success, on a
        /// shutdown status or on an error they do not handle.
        /// </summary>
        private const int sleepInterval = 4000;
        /// <summary>
        /// Tombstone lifetime in days, applied only on a first start that has no replication
        /// source.
        /// </summary>
        private const int tombstoneLifetimeDays = 7;
        /// <summary>
        /// Composite format for the local partition DN, where {0} is the service installation id;
        /// for example, id abc gives CN=Local Partition,CN=abc.
        /// </summary>
        private const string localPartitionDNFormat = "CN=Local Partition,CN={0}";


        /// <summary>
        /// The replication wait happens only on a first start with a replication source. The
        /// replicated partition must already exist, because InitializeReplicatedPartition throws
        /// otherwise, and it is set up before the local partition. The tombstone lifetime changes
        /// only on a first start with no replication source, so instances that join later by
        /// replication leave it as it is.
        /// </summary>
        public static void Initialize(InitializationContext initContext) {
            if( initContext.IsFirstStart && !string.IsNullOrEmpty(initContext.BackendReplicationSource) ) {
                WaitUntilBackendIsSynchronized(initContext);
                // The wait returns early when shutdown begins, so the status is checked again here
                // to avoid creating objects while the service is stopping.
                if( ServiceStatusObservable.GetServiceStatus() == ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_SHUTINGDOWN ) {
                    return;
                }
            }

            InitializeReplicatedPartition();
            InitializeLocalPartition(initContext);

            // Runs on every start, after both partitions have been set up.
            VerifyFsmosAvailability();

            if( initContext.IsFirstStart && string.IsNullOrEmpty(initContext.BackendReplicationSource) ) {
                ChangeDefaultTombstoneLifetime();
            }
        }


        /// <summary>
        /// Adds the service administrator's binary SID as a value of the configuration set's
        /// administrators attribute. The permissive-modify control lets the add succeed even when
        /// the value is already present, so a repeated first start does not fail on a duplicate.
        /// Directory errors are converted and only logged, so startup continues without the entry.
        /// </summary>
        private static void AddServiceAdminToConfigurationSetAdmins(byte[] serviceAdminSidBinary) {
            try {
                using (LdapConnection connection = new LdapConnectionBuilder(new NtdsDirectoryIdentifier(BackendInfo.Instance.Server)).Build()) {
                    ModifyRequest request = new ModifyRequest(AdmConfigurationSetSettings.ConfigurationSetSettingsPath.DN, DirectoryAttributeOperation.Add,
                        "adm-ConfigurationSetAdministratorsSid", new object[] { serviceAdminSidBinary });
                    request.Controls.Add(new PermissiveModifyControl());
                    connection.SendRequest(request);
                }
            } catch( DirectoryException exc ) {
                var comException = new DirectoryErrorExceptionBuilder(exc, BackendInfo.Instance.Server).CreateException();
                Logger.Log(2317, new LogMessageOptions { Exception = comException });
            }
        }

        /// <summary>
        /// Creates the given container and any missing ancestors, parents first, because an LDAP
        /// add fails when the parent entry is absent. Example: for CN=A,CN=B,CN=R with only CN=R
        /// present, the call for CN=A sees CN=B missing and recurses. That call finds CN=R present
        /// and adds CN=B, and then the outer call adds CN=A. Every created entry has the object
        /// class container.
        /// </summary>
        private static void CreateContainerRecursive(Ldap.DN containerDN) {
            if( !DoesObjectExist(containerDN.Parent.ToString()) ) {
                CreateContainerRecursive(containerDN.Parent);
            }
            CreateDirectoryObject(containerDN.ToString(), "container", null);
        }

        /// <summary>
        /// Adds one entry with the given object class and optional extra attributes, where null
        /// means none and each dictionary key becomes one attribute holding all its values. A
        /// DirectoryException is rethrown as the error built by DirectoryErrorExceptionBuilder, and
        /// the callers here catch COMException to wrap it in InitializationException. Adding an
        /// entry that already exists fails, which is why callers check for existence first.
        /// </summary>
        private static void CreateDirectoryObject(string dn, string objectClass, Dictionary<string, object[]> values) {
            try {
                using( LdapConnection connection = new LdapConnectionBuilder(BackendInfo.Instance.Server).Build() ) {
                    var addRequest = new AddRequest(dn, objectClass);
                    if( values != null ) {
                        foreach( KeyValuePair<string, object[]> keyVal in values ) {
                            var attribute = new DirectoryAttribute(keyVal.Key, keyVal.Value);
                            addRequest.Attributes.Add(attribute);
                        }
                    }
                    connection.SendRequest(addRequest);
                }
            } catch( DirectoryException exc ) {
                throw new DirectoryErrorExceptionBuilder(exc, BackendInfo.Instance.Server).CreateException();
            }
        }

        /// <summary>
        /// Asks the directory instance to create the local partition, then waits until the
        /// partition can be read on this server. Returns true once it is readable. Returns false
        /// when the service starts shutting down, or when creation fails with an error other than
        /// the two retried ones; the caller then falls back to a plain container. Access denied and
        /// no-such-object are retried every four seconds without limit.
        /// </summary>
        private static bool CreateLocalPartition() {
            while( true ) {
                if( ServiceStatusObservable.GetServiceStatus() == ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_SHUTINGDOWN ) {
                    return false;
                }

                try {
                    BackendInfo.Instance.AdamInstance.CreatePartition(BackendInfo.Instance.LocalPartition.PartitionDN);
                } catch( COMException exc ) {
                    if( exc.ErrorCode == ComHresult.FromWin32(Win32Error.ERROR_ACCESS_DENIED) ||
                        exc.ErrorCode == ComHresult.FromWin32(Win32Error.ERROR_DS_NO_SUCH_OBJECT) ) {
                        Thread.Sleep(sleepInterval);	// First service try to create partition before it give schema chance to replicate
                        continue;
                    }
                    // Server unavailable or down: logs the partition DN together with the host and
                    // port of the domain naming master role owner, the role that adding partitions
                    // depends on.
                    if( exc.ErrorCode == ComHresult.FromWin32(Win32Error.ERROR_DS_UNAVAILABLE) ||
                        exc.ErrorCode == ComHresult.FromWin32(Win32Error.ERROR_DS_SERVER_DOWN) ) {
                        Logger.Log(2319, new object[] { BackendInfo.Instance.LocalPartition.PartitionDN,
                            BackendInfo.Instance.AdamInstance.ConfigurationSet.GetRoleOwner(AdamFsmoRole.DomainNamingMaster).HostPort }, new LogMessageOptions { Exception = exc });
                    } else if( exc.ErrorCode == ComHresult.FromWin32(Win32Error.ERROR_LOGON_FAILURE) ) {
                        // Logon failure: also logs the normalized domain name of the account the
                        // service runs as, taken from the current Windows identity.
                        var cracker = new PrincipalCracker(WindowsIdentity.GetCurrent().Name);
                        Logger.Log(2320, new object[] { BackendInfo.Instance.LocalPartition.PartitionDN,
                            BackendInfo.Instance.AdamInstance.ConfigurationSet.GetRoleOwner(AdamFsmoRole.DomainNamingMaster).HostPort, cracker.NormalizedDomainName },
                            new LogMessageOptions { Exception = exc });
                    } else {
                        Logger.Log(2321, BackendInfo.Instance.LocalPartition.PartitionDN, new LogMessageOptions { Exception = exc });
                    }
                    return false;
                }
                // The creation request was accepted, so the retry loop ends and the code waits for
                // the partition to appear.
                break;
            }

            // The second loop keeps one connection for all its polls. The attribute list "1.1"
            // asks the server for no attributes, so each search only tests whether the entry
            // exists. Search errors are ignored and lead to another poll after four seconds.
            using( var connection = new LdapConnectionBuilder(BackendInfo.Instance.Server).Build() ) {
                var searchHelper = new LdapSearchHelper(connection);
                while( true ) {
                    if( ServiceStatusObservable.GetServiceStatus() == ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_SHUTINGDOWN ) {
                        return false;
                    }

                    try {
                        // Wait until partition replicate from FSMO
                        if( searchHelper.FetchSingleEntry(BackendInfo.Instance.LocalPartition.PartitionDN, false, new[] { "1.1" }) != null ) {
                            return true;
                        }
                    } catch( DirectoryException ) {
                    }

                    Thread.Sleep(sleepInterval);
                }
            }
        }

        /// <summary>
        /// Creates the service settings object with the administrator SID as its only extra
        /// attribute. A COM error is wrapped in InitializationException with the service-settings
        /// creation message.
        /// </summary>
        private static void CreateServiceSettingsObject(byte[] serviceAdministratorSidBinary) {
            try {
                var values = new Dictionary<string, object[]>(StringComparer.OrdinalIgnoreCase) { { "adm-ServiceAdministratorSid", new object[] { serviceAdministratorSidBinary } } };
                CreateDirectoryObject(AdmServiceSettings.ServiceSettingsObjectPath.DN, "adm-ServiceSettings", values);
                Logger.Log(2302);
            } catch( COMException exc ) {
                throw new InitializationException(BackendStrings.ErrorServiceSettingsCreationObject, exc);
            }
        }

        /// <summary>
        /// Makes sure the configuration set settings object exists and carries an immutable id. An
        /// existing object gets a new id only when the attribute is missing, so an id that is
        /// already present is kept; a missing object is created with an id. The id is the 16-byte
        /// form of a newly generated GUID. Each branch wraps COM errors in its own
        /// InitializationException message.
        /// </summary>
        private static void EnsureConfigurationSetSettingsObjectExists() {
            if( DoesObjectExist(AdmConfigurationSetSettings.ConfigurationSetSettingsPath.DN) ) {
                // Ensure the Configuration set Settings has ConfigurationSetImmutableId
                try {
                    if( !DoesAttributeExist(AdmConfigurationSetSettings.ConfigurationSetSettingsPath.DN, "adm-ConfigurationSetImmutableId") ) {
                        SetAttribute(AdmConfigurationSetSettings.ConfigurationSetSettingsPath.DN, "adm-ConfigurationSetImmutableId", Guid.NewGuid().ToByteArray());
                    }
                } catch( COMException exc ) {
                    throw new InitializationException(BackendStrings.ErrorInitializingConfigurationSet, exc);
                }
            } else {
                // Ensure the Configuration Set Settings object exists
                try {
                    Guid guid = Guid.NewGuid();
                    var values = new Dictionary<string, object[]>(StringComparer.OrdinalIgnoreCase) { { "adm-ConfigurationSetImmutableId", new object[] { guid.ToByteArray() } } };
                    CreateDirectoryObject(AdmConfigurationSetSettings.ConfigurationSetSettingsPath.DN, "adm-ConfigurationSetSettings", values);
                    Logger.Log(2303);
                } catch( COMException exc ) {
                    throw new InitializationException(BackendStrings.ErrorCreatingConfigurationSet, exc);
                }
            }
        }

        /// <summary>
        /// Creates the mail settings container when it is missing and logs its creation. Errors are
        /// reported with the object's display name from ObjectNameHelper.
        /// </summary>
        private static void InitializeMailSettingsObject()
        {
            if( !DoesObjectExist(AdmConfigurationSetSettings.MailSettingsObjectPath.DN) ) {
                string errTarget = ObjectNameHelper.GetObjectNameForErrorMessage(AdmConfigurationSetSettings.MailSettingsObjectPath);
                try {
                    CreateDirectoryObject(AdmConfigurationSetSettings.MailSettingsObjectPath.DN, "adm-MailSettingsContainer", null);
                    Logger.Log(2304, errTarget);
                } catch( COMException exc ) {
                    throw new InitializationException(
                        ExceptionHelper.FormatMessage(Resources.ErrorFailedToCreateContainerTemplate, errTarget), exc);
                }
            }
        }

        /// <summary>
        /// Creates an entry of the given object class with no extra attributes when the path does
        /// not exist yet. A null path throws ArgumentNullException, and creation errors become an
        /// InitializationException naming the object.
        /// </summary>
        private static void EnsureContainerExists(AdsPath path, string objectClass)
        {
            if( path == null ) {
                throw new ArgumentNullException(nameof(path));
            }

            if( DoesObjectExist(path.DN) ) {
                return;
            }

            string errTarget = ObjectNameHelper.GetObjectNameForErrorMessage(path);
            try {
                CreateDirectoryObject(path.DN, objectClass, null);
                Logger.Log(2304, errTarget);
            } catch( COMException exc ) {
                throw new InitializationException(
                    ExceptionHelper.FormatMessage(Resources.ErrorFailedToCreateContainerTemplate, errTarget), exc);
            }
        }

        /// <summary>
        /// Sets up this instance's own partition and objects. On a first start it records the
        /// service admin SID in the configuration set and writes the partition DN built from the
        /// installation id to the config file. When the partition is missing it is first created as
        /// a real partition; if that returns false, a container with the same relative path is
        /// created under the replicated partition instead. The service settings object and the
        /// local root container are then created if they are missing.
        /// </summary>
        private static void InitializeLocalPartition(InitializationContext initContext) {
            BackendInfo backendInfo = BackendInfo.Instance;
            if( initContext.IsFirstStart ) {
                // GetBinaryForm fills a buffer of exactly BinaryLength bytes, starting at offset
                // 0.
                byte[] serviceAdminSidBinary = new byte[initContext.ServiceAdminSid.BinaryLength];
                initContext.ServiceAdminSid.GetBinaryForm(serviceAdminSidBinary, 0);
                AddServiceAdminToConfigurationSetAdmins(serviceAdminSidBinary);
                // Example: installation id abc gives CN=Local Partition,CN=abc, which is saved as
                // the local partition DN.
                WriteLocalPartitionDNToConfig(string.Format(CultureInfo.InvariantCulture, localPartitionDNFormat, initContext.ServiceInstallationId));
            }

            if( !DoesObjectExist(backendInfo.LocalPartition.PartitionDN) ) {
                if( CreateLocalPartition() ) {
                    string errTarget = ObjectNameHelper.GetObjectNameForErrorMessage(backendInfo.LocalPartition.PartitionPath);
                    Logger.Log(2318, errTarget);
                } else {
                    // Fallback: the local partition DN is placed under the replicated partition
                    // DN. For example, CN=Local Partition,CN=abc under CN=R becomes CN=Local
                    // Partition,CN=abc,CN=R, so the container sits inside the replicated
                    // partition.
                    DN localPartitionInReplicatedPath = new DN(backendInfo.LocalPartition.PartitionDN + "," + backendInfo.ReplicatedPartition.PartitionDN);
                    string errTarget = ObjectNameHelper.GetObjectNameForErrorMessage(
                        new AdsPath(backendInfo.Server, localPartitionInReplicatedPath.ToString()));
                    try {
                        // Intermediate entries such as CN=abc may not exist, so the whole chain is
                        // created. The config is then pointed at this container instead of a
                        // separate partition.
                        CreateContainerRecursive(localPartitionInReplicatedPath);
                        WriteLocalPartitionDNToConfig(localPartitionInReplicatedPath.ToString());
                        Logger.Log(2304, errTarget);
                    } catch( COMException exc ) {
                        throw new InitializationException(
                            ExceptionHelper.FormatMessage(Resources.ErrorFailedToCreateContainerTemplate, errTarget), exc);
                    }
                }
            }

            // Checked on every start, not only the first, so a missing settings object is
            // recreated with the current admin SID.
            if( !DoesObjectExist(AdmServiceSettings.ServiceSettingsObjectPath.DN) ) {
                byte[] serviceAdminSidBinary = new byte[initContext.ServiceAdminSid.BinaryLength];
                initContext.ServiceAdminSid.GetBinaryForm(serviceAdminSidBinary, 0);
                CreateServiceSettingsObject(serviceAdminSidBinary);
            }

            // A COM error from creating the root container is reported with that container's name.
            try {
                if( !DoesObjectExist(backendInfo.LocalPartition.RootContainerPath.DN) ) {
                    CreateDirectoryObject(backendInfo.LocalPartition.RootContainerPath.DN, "container", null);
                    string errTarget = ObjectNameHelper.GetObjectNameForErrorMessage(backendInfo.LocalPartition.RootContainerPath);
                    Logger.Log(2304, errTarget);
                }
            } catch( COMException exc ) {
                string errTarget = ObjectNameHelper.GetObjectNameForErrorMessage(backendInfo.LocalPartition.RootContainerPath);
                throw new InitializationException(
                    ExceptionHelper.FormatMessage(Resources.ErrorFailedToCreateContainerTemplate, errTarget), exc);
            }
        }

        /// <summary>
        /// Sets up the shared objects in the replicated partition. The partition itself is not
        /// created here; if it is missing, startup fails with InitializationException. Each
        /// remaining object is created only when it is absent, with the object class and default
        /// attributes shown, and is logged when created. A COM error at any step stops the method
        /// with an InitializationException naming that object, so later objects stay uncreated
        /// until the next start.
        /// </summary>
        private static void InitializeReplicatedPartition() {
            BackendInfo backendInfo = BackendInfo.Instance;
            if( !DoesObjectExist(backendInfo.ReplicatedPartition.PartitionDN) ) {
                string errTarget = ObjectNameHelper.GetObjectNameForErrorMessage(backendInfo.ReplicatedPartition.PartitionPath);
                throw new InitializationException(ExceptionHelper.FormatMessage(BackendStrings.ErrorPartitionDoesNotExistTemplate, errTarget));
            }

            // Ensure the Configuration Set Settings object exists
            EnsureConfigurationSetSettingsObjectExists();

            // Initialize the mail settings object
            InitializeMailSettingsObject();

            // Create the secure storage containers.
            EnsureContainerExists(ReplicableSecureStorage.RootContainerPath, "container");
            // The master key container uses its own object class, while the storage root and the
            // data container are plain containers.
            EnsureContainerExists(ReplicableSecureStorage.MasterKeyContainerPath, "adm-KeyInfoContainer");
            EnsureContainerExists(ReplicableSecureStorage.DataContainerPath, "container");

            try {
                if( !DoesObjectExist(backendInfo.ReplicatedPartition.RootContainerPath.DN) ) {
                    CreateDirectoryObject(backendInfo.ReplicatedPartition.RootContainerPath.DN, "container", null);
                    string errTarget = ObjectNameHelper.GetObjectNameForErrorMessage(backendInfo.ReplicatedPartition.RootContainerPath);
                    Logger.Log(2304, errTarget);
                }
            } catch( COMException exc ) {
                string errTarget = ObjectNameHelper.GetObjectNameForErrorMessage(backendInfo.ReplicatedPartition.RootContainerPath);
                throw new InitializationException(
                    ExceptionHelper.FormatMessage(Resources.ErrorFailedToCreateContainerTemplate, errTarget), exc);
            }

            try {
                if( !DoesObjectExist(backendInfo.ConfigurationContainerPath.DN) ) {
                    // Only a description is set on the configuration container, which gets the
                    // configuration-object container class.
                    var attributes = new Dictionary<string, object[]> {
                        { "description", new object[] { BackendStrings.BackendContainerDescriptionServiceConfig } }
                    };
                    CreateDirectoryObject(backendInfo.ConfigurationContainerPath.DN, "adm-ConfigurationObjectContainer", attributes);
                    string errTarget = ObjectNameHelper.GetObjectNameForErrorMessage(backendInfo.ConfigurationContainerPath);
                    Logger.Log(2304, errTarget);
                }
            } catch( COMException exc ) {
                string errTarget = ObjectNameHelper.GetObjectNameForErrorMessage(backendInfo.ConfigurationContainerPath);
                throw new InitializationException(
                    ExceptionHelper.FormatMessage(Resources.ErrorFailedToCreateContainerTemplate, errTarget), exc);
            }

            try {
                if( !DoesObjectExist(backendInfo.ExtendingObjectsContainerPath.DN) ) {
                    CreateDirectoryObject(backendInfo.ExtendingObjectsContainerPath.DN, "container", null);
                    string errTarget = ObjectNameHelper.GetObjectNameForErrorMessage(backendInfo.ExtendingObjectsContainerPath);
                    Logger.Log(2304, errTarget);
                }
            } catch( COMException exc ) {
                string errTarget = ObjectNameHelper.GetObjectNameForErrorMessage(backendInfo.ExtendingObjectsContainerPath);
                throw new InitializationException(
                    ExceptionHelper.FormatMessage(Resources.ErrorFailedToCreateContainerTemplate, errTarget), exc);
            }

            AdsPath selfServiceClientSettings;
            // The web UI, SMS and self-service client settings paths each come from
            // BackendInfo.GetContainerPath with a fixed name.
            AdsPath webUISettings = BackendInfo.GetContainerPath("WebUISetting");
            try {
                if( !DoesObjectExist(webUISettings.DN) ) {
                    var attributes = new Dictionary<string, object[]> {
                        { "description", new object[] { BackendStrings.BackendContainerDescriptionWebUISettings } }
                    };
                    CreateDirectoryObject(webUISettings.DN, "container", attributes);
                    Logger.Log(2304, ObjectNameHelper.GetObjectNameForErrorMessage(webUISettings));
                }
            } catch( COMException exc ) {
                throw new InitializationException(
                        ExceptionHelper.FormatMessage(Resources.ErrorFailedToCreateContainerTemplate,
                        ObjectNameHelper.GetObjectNameForErrorMessage(webUISettings)), exc);
            }

            AdsPath smsSettings = BackendInfo.GetContainerPath("SmsSettings");
            try {
                if( !DoesObjectExist(smsSettings.DN) ) {
                    // Boolean attributes are sent as the LDAP strings TRUE and FALSE, and the SMS
                    // settings start disabled.
                    var attributes = new Dictionary<string, object[]> {
                        { "adm-Enabled", new object[] { "FALSE" } }
                    };
                    CreateDirectoryObject(smsSettings.DN, "adm-SmsSettings", attributes);
                    Logger.Log(2304, ObjectNameHelper.GetObjectNameForErrorMessage(smsSettings));
                }
            } catch( COMException exc ) {
                throw new InitializationException(
                    ExceptionHelper.FormatMessage(Resources.ErrorFailedToCreateContainerTemplate,
                        ObjectNameHelper.GetObjectNameForErrorMessage(smsSettings)), exc);
            }

            selfServiceClientSettings = BackendInfo.GetContainerPath("SelfServiceClientSettings");
            try {
                if( !DoesObjectExist(selfServiceClientSettings.DN) ) {
                    // Defaults for the self-service client settings: Winlogon password reset is
                    // off, while credentials cache updates and offline reset are on.
                    var attributes = new Dictionary<string, object[]> {
                        { "adm-WinlogonResetPasswordEnabled", new object[] { "FALSE" } },
                        { "description", new object[] { BackendStrings.BackendContainerDescriptionSelfServiceClientSettings } },
                        { "adm-UpdateCredentialsCacheEnabled", new object[] { "TRUE" } },
                        { "adm-OfflinePasswordResetEnabled", new object[] { "TRUE" } }
                    };
                    CreateDirectoryObject(selfServiceClientSettings.DN, "adm-SelfServiceClientSettings", attributes);
                    Logger.Log(2304, ObjectNameHelper.GetObjectNameForErrorMessage(selfServiceClientSettings));
                }
            } catch( COMException exc ) {
                throw new InitializationException(
                    ExceptionHelper.FormatMessage(Resources.ErrorFailedToCreateContainerTemplate,
                    ObjectNameHelper.GetObjectNameForErrorMessage(selfServiceClientSettings)), exc);
            }

            // This object is a child of the self-service client settings, so it is handled only
            // after that parent has been ensured, because an LDAP add under a missing parent
            // fails.
            AdsPath entraIdSyncSettings = selfServiceClientSettings.CreateChildPath("CN=Entra ID synchronization");
            try {
                if( !DoesObjectExist(entraIdSyncSettings.DN) ) {
                    CreateDirectoryObject(entraIdSyncSettings.DN, "adm-SelfServiceClientEntraIdSync", null);
                    Logger.Log(2304, ObjectNameHelper.GetObjectNameForErrorMessage(entraIdSyncSettings));
                }
            } catch( COMException exc ) {
                throw new InitializationException(
                    ExceptionHelper.FormatMessage(Resources.ErrorFailedToCreateContainerTemplate,
                    ObjectNameHelper.GetObjectNameForErrorMessage(entraIdSyncSettings)), exc);
            }
        }

        /// <summary>
        /// Reads the entry with no attributes ("1.1") to test whether it exists. Every
        /// DirectoryException yields false, not only a missing entry, so an unreachable server
        /// looks like a missing object and the caller's create step then reports the error.
        /// </summary>
        private static bool DoesObjectExist(string objectDN) {
            using( LdapConnection connection = new LdapConnectionBuilder(BackendInfo.Instance.DirectoryIdentifier).Build() ) {
                var searchHelper = new LdapSearchHelper(connection);
                try {
                    return searchHelper.FetchSingleEntry(objectDN, false, new[] { "1.1" }) != null;
                } catch( DirectoryException ) {
                    return false;
                }
            }
        }

        /// <summary>
        /// Requests only the named attribute and checks whether the returned entry contains it.
        /// Unlike DoesObjectExist, directory errors here are rethrown as converted exceptions,
        /// which EnsureConfigurationSetSettingsObjectExists wraps.
        /// </summary>
        private static bool DoesAttributeExist(string objectDN, string attributeName) {
            using( LdapConnection connection = new LdapConnectionBuilder(BackendInfo.Instance.DirectoryIdentifier).Build() ) {
                var searchHelper = new LdapSearchHelper(connection);
                try {
                    return searchHelper.FetchSingleEntry(objectDN, true, new[] { attributeName }).Attributes.Contains(attributeName);
                } catch( DirectoryException exc ) {
                    throw new DirectoryErrorExceptionBuilder(exc, connection).CreateException();
                }
            }
        }

        /// <summary>
        /// Replace removes any existing values of the attribute and stores the single given value.
        /// </summary>
        private static void SetAttribute(string objectDN, string attributeName, object value) {
            using( LdapConnection connection = new LdapConnectionBuilder(BackendInfo.Instance.DirectoryIdentifier).Build() ) {
                try {
                    var request = new ModifyRequest(objectDN, DirectoryAttributeOperation.Replace, attributeName, new[] { value });
                    connection.SendRequest(request);
                } catch( DirectoryException exc ) {
                    throw new DirectoryErrorExceptionBuilder(exc, connection).CreateException();
                }
            }
        }

        /// <summary>
        /// Decides whether the owner of an FSMO role can be relied on. No recorded owner
        /// (no-such-object) gives false, and other COM errors from the lookup propagate. A live
        /// owner gives true. If the owner does not answer, the domain of its computer is looked up
        /// and that domain's service connection points are searched for one whose keywords carry
        /// the owner's host name and port; any match gives true. A failed domain lookup gives
        /// false.
        /// </summary>
        private static bool IsFsmoOwnerAvailable(AdamFsmoRole role) {
            AdamInstance fsmoOwner;
            try {
                fsmoOwner = BackendInfo.Instance.AdamInstance.ConfigurationSet.GetRoleOwner(role);
            } catch( COMException exc ) {
                if( exc.ErrorCode == ComHresult.FromWin32(Win32Error.ERROR_DS_NO_SUCH_OBJECT) ) {
                    return false;
                }
                throw;
            }

            if( fsmoOwner.IsAlive() ) {
                return true;
            }

            string domainToSearch;
            try {
                domainToSearch = SafeNativeMethods.GetComputerDomainName(fsmoOwner.DnsHostName);
            } catch( COMException ) {
                return false;
            }

            try {
                // DirectoryIdentifierPortSelector picks the port for the domain identifier. The
                // port keyword uses the invariant culture, so 50000 becomes "50000" with no group
                // separator, and KeywordsProcessor combines the pairs into the value that Find
                // matches.
                using( var cp = new ServiceConnectionPointManager(
                    DirectoryIdentifierPortSelector.SelectPort(new NtdsDirectoryIdentifier(domainToSearch)),
                    null, LocatorFlags.None) ) {
                    var keywordsToSearch = new Dictionary<string, string> {
                        { "Backend.DnsHostName", fsmoOwner.DnsHostName },
                        { "Backend.Port", fsmoOwner.Port.ToString(CultureInfo.InvariantCulture) }
                    };
                    return cp.Find(KeywordsProcessor.Assemble(keywordsToSearch)).Count > 0;
                }
            } catch( DirectoryException exc ) {
                throw new DirectoryErrorExceptionBuilder(exc, domainToSearch).CreateException();
            }
        }

        /// <summary>
        /// Checks the domain naming master first and then the schema master, handling each role on
        /// its own.
        /// </summary>
        private static void VerifyFsmosAvailability() {
            VerifyFsmoAvailability(AdamFsmoRole.DomainNamingMaster);
            VerifyFsmoAvailability(AdamFsmoRole.SchemaMaster);
        }

        /// <summary>
        /// Seizes the role onto this instance when its owner is judged unavailable. If availability
        /// cannot be determined because of a COM error, the role is left alone and the error is
        /// logged. A failed seizure is logged as well, so neither case stops startup.
        /// </summary>
        private static void VerifyFsmoAvailability(AdamFsmoRole role) {
            bool needToSeize;
            try {
                needToSeize = !IsFsmoOwnerAvailable(role);
            } catch( COMException exc ) {
                Logger.Log(2327, role, new LogMessageOptions { Exception = exc });
                return;
            }

            if( needToSeize ) {
                Logger.Log(2328, role, BackendInfo.Instance.AdamInstance.HostPort);
                try {
                    BackendInfo.Instance.AdamInstance.SeizeRole(role);
                    Logger.Log(2329, role, BackendInfo.Instance.AdamInstance.HostPort);
                } catch( COMException exc ) {
                    Logger.Log(2330, role, BackendInfo.Instance.AdamInstance.HostPort, new LogMessageOptions { Exception = exc });
                }
            }
        }

        /// <summary>
        /// Blocks until the synchronizer reports the replica ready or shutdown begins. The using
        /// block then closes both of its connections.
        /// </summary>
        private static void WaitUntilBackendIsSynchronized(InitializationContext initContext) {
            using( var replSynchronizer = new ReplicatedPartitionSynchronizer(initContext) ) {
                replSynchronizer.WaitUntilSynchronize();
            }
        }

        /// <summary>
        /// Stores the partition DN in the backendInfo section of the executable's config file and
        /// saves the file. RefreshSection drops the cached copy, so the next read through
        /// ConfigurationManager loads the saved value.
        /// </summary>
        private static void WriteLocalPartitionDNToConfig(string partitionDN) {
            var configFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            var section = (BackendInfoConfigurationSection) configFile.GetSection("daldalio.adaxes/backendInfo");
            section.LocalPartition.PartitionDN = partitionDN;
            configFile.Save();
            ConfigurationManager.RefreshSection("daldalio.adaxes/backendInfo");
        }

        /// <summary>
        /// Sets the tombstone lifetime on this instance to tombstoneLifetimeDays. Any exception is
        /// logged and ignored, so startup does not fail here.
        /// </summary>
        private static void ChangeDefaultTombstoneLifetime() {
            try {
                BackendInfo.Instance.AdamInstance.SetTombstoneLifetime(tombstoneLifetimeDays);
                Logger.Log(2315);
            } catch( Exception exc ) {
                Logger.Log(2316, new LogMessageOptions { Exception = exc });
            }
        }


        /// <summary>
        /// This class is used for checking when a single replica of the Lorverio
        /// replicated partition is synchronized with the source replica on the
        /// server from which the first service was installed.
        /// </summary>
        private sealed class ReplicatedPartitionSynchronizer : IDisposable
        {
            /// <summary>
            /// The connections are opened in the constructor and kept until Dispose. One goes to
            /// this server for the local checks, the other goes to the replication source for
            /// listing expected objects and probing liveness, and each has a search helper bound to
            /// it.
            /// </summary>
            private LdapConnection currentBackendConnection;
            private LdapSearchHelper currentBackendSearchHelper;
            private LdapConnection replicationSourceConnection;
            private LdapSearchHelper replicationSourceSearchHelper;
            /// <summary>
            /// Set by Dispose; after that a second Dispose does nothing and WaitUntilSynchronize
            /// throws.
            /// </summary>
            private bool disposed;


            /// <summary>
            /// Both connections use ReferralChasingOptions.None, so a search is answered only by
            /// the server it was sent to and referrals are not followed. Root DSE caching is also
            /// switched off through the builder.
            /// </summary>
            public ReplicatedPartitionSynchronizer(InitializationContext initContext) {
                currentBackendConnection = new LdapConnectionBuilder(BackendInfo.Instance.Server)
                    .RootDseCache(false)
                    .ReferralChasing(ReferralChasingOptions.None)
                    .Build();
                currentBackendSearchHelper = new LdapSearchHelper(currentBackendConnection);

                replicationSourceConnection = new LdapConnectionBuilder(initContext.BackendReplicationSource)
                    .RootDseCache(false)
                    .ReferralChasing(ReferralChasingOptions.None)
                    .Build();
                replicationSourceSearchHelper = new LdapSearchHelper(replicationSourceConnection);
            }

            /// <summary>
            /// Releases both connections through Dispose(true).
            /// </summary>
            public void Dispose() {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// This method waits for synchronization to complete.
            /// </summary>
            public void WaitUntilSynchronize() {
                // Throws if the object is disposed, because both connections are closed by then.
                ExceptionHelper.ThrowIfObjectDisposed(disposed, typeof(ReplicatedPartitionSynchronizer));

                // SetServiceStatus returns the status that was in place before the change.
                // statusToRestore tracks what this method last set, so the finally block can
                // restore the initial status only if nothing else has changed it since.
                ADM_SERVICE_STATUS_ENUM initialStatus = ServiceStatusObservable.SetServiceStatus(ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_REPLICATING);
                ADM_SERVICE_STATUS_ENUM statusToRestore = ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_REPLICATING;
                try {
                    // A shutdown already under way takes priority, so the method returns at once.
                    // The finally block then puts the shutdown status back, because the current
                    // status is still the one set above.
                    if( initialStatus == ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_SHUTINGDOWN ) {
                        return;
                    }

                    // Each stage flag stays true once it has been reached, so later passes skip
                    // that check. The stages run in order: the root DSE reports isSynchronized,
                    // the replicated partition is readable locally, every well-known object listed
                    // on the source exists locally, and this service can write to the partition.
                    // The permission check is repeated on every pass until it succeeds.
                    bool isSynchronizedSet = false;
                    bool doesReplicationPartitionExist = false;
                    bool hasPartitionAll = false;
                    while( true ) {
                        try {
                            currentBackendConnection.Bind();
                            if( ServiceStatusObservable.GetServiceStatus() == ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_SHUTINGDOWN ) {
                                return;
                            }
                            if( !isSynchronizedSet ) {
                                isSynchronizedSet = IsSynchronizedSet();
                            }
                            if( isSynchronizedSet ) {
                                if( !doesReplicationPartitionExist ) {
                                    doesReplicationPartitionExist = DoesReplicationPartitionExist();
                                }
                                if( doesReplicationPartitionExist ) {
                                    if( !hasPartitionAll ) {
                                        hasPartitionAll = DoAllWellKnownObjectsExist();
                                    }
                                    if( hasPartitionAll && HasAdminPermissions()) {
                                        return;
                                    }
                                }
                            }
                        } catch( COMException exc) {
                            // A COM error in any stage is logged and polling continues, so one
                            // failed pass does not end the wait.
                            Logger.Log(2999, new LogMessageOptions{ Exception = exc});
                        }
                        // The reported status follows whether the source can be reached. Example:
                        // with status REPLICATING and the source down, the status becomes
                        // UNAVAILABLE with a message naming the source, and statusToRestore
                        // becomes UNAVAILABLE. When the source is back, UNAVAILABLE is switched
                        // back to REPLICATING. Each switch happens only while the current status
                        // still equals statusToRestore, so a status set elsewhere is not
                        // overwritten.
                        if( !IsSourceServerAlive() ) {
                            string replicationSourceStatus = ExceptionHelper.FormatMessage(
                                BackendStrings.ErrorServiceReplicateTemplate, ((LdapDirectoryIdentifier) ((DirectoryConnection)replicationSourceConnection).Directory).Servers[0] );
                            if( ServiceStatusObservable.SetServiceStatusIfEqual(ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_UNAVAILABLE, replicationSourceStatus, statusToRestore) ) {
                                statusToRestore = ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_UNAVAILABLE;
                            }
                        } else if( (statusToRestore == ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_UNAVAILABLE) &&
                            ServiceStatusObservable.SetServiceStatusIfEqual(ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_REPLICATING, statusToRestore) ) {
                            statusToRestore = ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_REPLICATING;
                        }
                        Thread.Sleep(sleepInterval);
                    }
                } finally {
                    // Restores the status held before the wait, but only if the current status is
                    // still the one this method last set.
                    ServiceStatusObservable.SetServiceStatusIfEqual(initialStatus, statusToRestore);
                }
            }


            /// <summary>
            /// With disposing false, only the flag is set. With disposing true, both connections
            /// are also disposed and all four references are cleared.
            /// </summary>
            private void Dispose(bool disposing) {
                if( !disposed ) {
                    if( disposing ) {
                        currentBackendSearchHelper = null;
                        currentBackendConnection.Dispose();
                        currentBackendConnection = null;

                        replicationSourceSearchHelper = null;
                        replicationSourceConnection.Dispose();
                        replicationSourceConnection = null;
                    }
                    disposed = true;
                }
            }


            /// <summary>
            /// Checks on this server that every DN listed from the source exists, and returns false
            /// at the first one that is missing. The list is read again from the source on each
            /// call.
            /// </summary>
            private bool DoAllWellKnownObjectsExist() {
                List<string> objectDNs = GetWellKnownObjectDNs();
                foreach( string objectDN in objectDNs ) {
                    try {
                        if( currentBackendSearchHelper.FetchSingleEntry(objectDN, false, new[] { "1.1" }) == null ) {
                            return false;
                        }
                    } catch( DirectoryException exc ) {
                        throw new DirectoryErrorExceptionBuilder(exc, replicationSourceConnection).CreateException();
                    }
                }
                return true;
            }

            /// <summary>
            /// Reads the replicated partition head on this server with no attributes; null means it
            /// has not arrived yet.
            /// </summary>
            private bool DoesReplicationPartitionExist() {
                try {
                    return currentBackendSearchHelper.FetchSingleEntry(
                        BackendInfo.Instance.ReplicatedPartition.PartitionDN, false, new[] { "1.1" } ) != null;
                } catch( DirectoryException exc ) {
                    throw new DirectoryErrorExceptionBuilder(exc, currentBackendConnection).CreateException();
                }
            }

            /// <summary>
            /// Tests write access by replacing the partition's description with a placeholder and
            /// then writing the original back; the original is written back only when it was
            /// non-empty. Access denied returns false, so the loop keeps waiting. Any other
            /// directory error is thrown as the converted exception.
            /// </summary>
            private static bool HasAdminPermissions() {
                using( var connection = new LdapConnectionBuilder(BackendInfo.Instance.Server).Build() ) {
                    try {
                        // Try to update an active instance in order to check permissions to write.
                        var helper = new LdapSearchHelper(connection);
                        string description = helper.GetTextValue(BackendInfo.Instance.ReplicatedPartition.PartitionDN, "description", false);
                        var request = new ModifyRequest(BackendInfo.Instance.ReplicatedPartition.PartitionDN,
                            DirectoryAttributeOperation.Replace, "description", new object[] { "New Description" });
                        connection.SendRequest(request);
                        if( !string.IsNullOrEmpty(description) ) {
                            request = new ModifyRequest(BackendInfo.Instance.ReplicatedPartition.PartitionDN,
                                DirectoryAttributeOperation.Replace, "description", new object[] { description });
                            connection.SendRequest(request);
                        }
                        return true;
                    } catch( DirectoryException exc ) {
                        var comException = new DirectoryErrorExceptionBuilder(exc, BackendInfo.Instance.Server).CreateException();
                        if( comException.ErrorCode == ComHresult.FromWin32(Win32Error.ERROR_ACCESS_DENIED) ) {
                            return false;
                        } else {
                            throw comException;
                        }
                    }
                }
            }

            /// <summary>
            /// Checks the replica is fully synchronized.
            /// </summary>
            /// <returns><see langword="true"/> if the replica is fully synchronized, other way <see langword="false"/></returns>
            private bool IsSynchronizedSet() {
                try {
                    // An empty DN addresses the root DSE. The value is compared with TRUE ignoring
                    // case, so a missing value (null) counts as not synchronized.
                    string synchro = currentBackendSearchHelper.GetTextValue("", "isSynchronized", false);
                    return "TRUE".Equals(synchro, StringComparison.OrdinalIgnoreCase);
                } catch( DirectoryException exc ) {
                    throw new DirectoryErrorExceptionBuilder(exc, currentBackendConnection).CreateException();
                }
            }

            /// <summary>
            /// Checks whether replication source is alive
            /// </summary>
            /// <returns>true if a sourceserver is alive.</returns>
            private bool IsSourceServerAlive() {
                try {
                    // Reading the source's root DSE serves as the liveness probe, and any
                    // DirectoryException counts as the source being down.
                    replicationSourceSearchHelper.FetchSingleEntry("", true);
                    return true;
                } catch( DirectoryException ) {
                    return false;
                }
            }

            /// <summary>
            /// Collects the list of wellknown object DN
            /// </summary>
            /// <returns>the list of wellknown object DN</returns>
            private List<string> GetWellKnownObjectDNs() {
                // Collects only the direct children of three entries on the source: the replicated
                // partition head, its root container and the configuration container. These three
                // entries are not added themselves.
                try {
                    var dnContainer = new List<string>();
                    AddChildrenDNs(BackendInfo.Instance.ReplicatedPartition.PartitionDN, dnContainer);
                    AddChildrenDNs(BackendInfo.Instance.ReplicatedPartition.RootContainerPath.DN, dnContainer);
                    AddChildrenDNs(BackendInfo.Instance.ConfigurationContainerPath.DN, dnContainer);
                    return dnContainer;
                } catch( DirectoryException exc ) {
                    throw new DirectoryErrorExceptionBuilder(exc, replicationSourceConnection).CreateException();
                }
            }

            /// <summary>
            /// Add child entries DNs to provided container
            /// </summary>
            private void AddChildrenDNs(string parentDN, List<string> dnContainer) {
                // Runs a one-level search on the source for all entries under parentDN and returns
                // only distinguishedName. A null result adds nothing, and entries without a value
                // for that attribute are skipped.
                SearchResultEntryCollection newEntries = replicationSourceSearchHelper.FetchOneLevelChildren(parentDN, "(objectClass=*)", false, "distinguishedName");
                if( newEntries != null ) {
                    foreach( SearchResultEntry entry in newEntries ) {
                        if( entry.Attributes.Contains("distinguishedName") && entry.Attributes["distinguishedName"].Count > 0 ) {
                            string entryDn = LdapSearchHelper.GetTextValue(entry, "distinguishedName", true);
                            dnContainer.Add(entryDn);
                        }
                    }
                }
            }
        }
    }
}
