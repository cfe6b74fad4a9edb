using System;
using Daldalio.Adaxes.AccessControl.Auth;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Connectors
{
    /// <summary>
    /// Directory User operations abstract implementation.
    /// </summary>
    [CLSCompliant(false)]
    internal abstract class DirectoryConnectorUserOperations<TConnector, TPasswordOperations, TLyncOperations, TM365Operations>
        : IDirectoryConnectorUserOperations
        where TConnector : IDirectoryConnector
        where TPasswordOperations : IDirectoryConnectorPasswordOperations
        where TLyncOperations : IDirectoryConnectorLyncOperations
        where TM365Operations : IDirectoryConnectorM365Operations
    {
        /// <summary>
        /// Creates the specified Directory User home directory.
        /// </summary>
        /// <param name="objectPath">Path to object to which operations apply.</param>
        /// <param name="directoryPath">Home directory path.</param>
        /// <param name="driveLetter">Home drive letter.</param>
        /// <param name="permissionsForAccess">User permissions for accessing the directory.</param>
        /// <param name="inheritPermissionsFromParent">Indicates whether to inherit permissions for parent folder</param>
        /// <param name="setUserAsOwnerArg">Indicates whether to set the user as the owner of the created home folder.</param>
        /// <param name="context">The operation context.</param>
        public abstract void CreateHomeDirectory(
            AdsPath objectPath,
            string directoryPath,
            string driveLetter,
            ADM_USERACCESSPERMISSION_ENUM permissionsForAccess,
            bool inheritPermissionsFromParent,
            bool setUserAsOwnerArg,
            DirectoryConnectorOperationContext context);

        /// <summary>
        /// Moves the Directory User home directory.
        /// </summary>
        /// <param name="objectPath">Path to object to which operations apply.</param>
        /// <param name="destinationFolderPath">Path to destination Directory User home folder.</param>
        /// <param name="nameOfShare">Home folder share name.</param>
        /// <param name="context">The operation context.</param>
        public abstract void MoveHomeDirectory(
            AdsPath objectPath,
            string destinationFolderPath,
            string nameOfShare,
            DirectoryConnectorOperationContext context);

        /// <summary>
        /// Deletes the Directory User home directory.
        /// </summary>
        /// <param name="objectPath">Path to object to which operations apply.</param>
        /// <param name="homeDirectoryDeleteCondition">Only delete home folder, if directory condition is met.</param>
        /// <param name="context">The operation context.</param>
        public abstract void DeleteHomeDirectory(
            AdsPath objectPath,
            ADM_USERHOMEDIRECTORYDELETECONDITION_ENUM homeDirectoryDeleteCondition,
            DirectoryConnectorOperationContext context);

        /// <summary>
        /// Shares the Directory User home directory.
        /// </summary>
        /// <param name="objectPath">Path to object to which operations apply.</param>
        /// <param name="nameOfShare">Share name.</param>
        /// <param name="shareComment">Share comment.</param>
        /// <param name="concurrentConnectionsLimit">Concurrent connections limit.</param>
        /// <param name="permissionsForEveryone"> Permissions of share for everyone.</param>
        /// <param name="permissionsForUser"> Permissions of share for user.</param>
        /// <param name="context">The operation context.</param>
        public abstract void ShareHomeDirectory(
            AdsPath objectPath,
            string nameOfShare,
            string shareComment,
            int concurrentConnectionsLimit,
            ADM_USERACCESSPERMISSION_ENUM permissionsForEveryone,
            ADM_USERACCESSPERMISSION_ENUM permissionsForUser,
            DirectoryConnectorOperationContext context);

        /// <summary>
        /// Deletes share of user home directory.
        /// </summary>
        /// <param name="objectPath">Path to object to which operations apply.</param>
        /// <param name="context">The operation context.</param>
        public abstract void DeleteShare(
            AdsPath objectPath,
            DirectoryConnectorOperationContext context);

        /// <summary>
        /// Archives the Directory User home directory.
        /// </summary>
        /// <param name="objectPath">Path to object to which operations apply.</param>
        /// <param name="archiveFilePathArg">The archive file path.</param>
        /// <param name="compressionLevelArg">
        /// From 0 to 9, .ZIP Deflating Compression, compression level for deflate operations, 0 - store only to 9 - means best compression.
        /// Use 0 for faster operation without compression.
        /// </param>
        /// <param name="context">The operation context.</param>
        public abstract void ArchiveHomeDirectory(
            AdsPath objectPath,
            string archiveFilePathArg,
            int compressionLevelArg,
            DirectoryConnectorOperationContext context);

        /// <summary>
        /// Gets the approximate inactive account duration.
        /// </summary>
        /// <param name="objectPath">Path to object to which operations apply.</param>
        /// <param name="context">The operation context.</param>
        /// <returns>Inactive account duration.</returns>
        public abstract TimeSpan GetApproximateInactiveAccountDuration(AdsPath objectPath,
            DirectoryConnectorOperationContext context);

        /// <summary>
        /// Sets the user or group that can join computer to domain.
        /// </summary>
        /// <param name="objectPath">Path to object to which operations apply.</param>
        /// <param name="sid">SID of user or group that can join computer to domain.</param>
        /// <param name="context">The operation context.</param>
        public abstract void SetUserOrGroupThatCanJoinComputerToDomain(AdsPath objectPath, Sid sid,
            DirectoryConnectorOperationContext context);

        /// <summary>
        /// Gets revoked reason for specific Authentication Ticket.
        /// </summary>
        /// <param name="objectPath">Path to object to which operation apply.</param>
        /// <param name="ticket">The Authentication Ticket to check.</param>
        /// <param name="context">The operation context.</param>
        /// <returns>Revoked reason for Authentication Ticket. Returns null, if ticket doesn't found</returns>
        public abstract AuthTicketRevokeReason? GetAuthTicketRevokeReason(
            AdsPath objectPath,
            AuthenticationTicketInfo ticket,
            DirectoryConnectorOperationContext context);

        /// <summary>
        /// The connector is fixed at construction; the three operation objects below are created on
        /// first access and then reused.
        /// </summary>
        private readonly TConnector connector;
        private TPasswordOperations passwordOperations;
        private TLyncOperations lyncOperations;
        private TM365Operations m365Operations;

        /// <summary>
        /// Explicit interface members expose the typed lazy properties as the interface types, so
        /// both paths return the same instance.
        /// </summary>
        IDirectoryConnectorPasswordOperations IDirectoryConnectorUserOperations.PasswordOperations
        {
            get
            {
                return PasswordOperations;
            }
        }

        IDirectoryConnectorLyncOperations IDirectoryConnectorUserOperations.LyncOperations
        {
            get
            {
                return LyncOperations;
            }
        }

        IDirectoryConnectorM365Operations IDirectoryConnectorUserOperations.M365Operations
        {
            get
            {
                return M365Operations;
            }
        }

        /// <summary>
        /// The connector is stored as given; no null check is made here.
        /// </summary>
        protected DirectoryConnectorUserOperations(TConnector connector)
        {
            this.connector = connector;
        }


        protected TConnector Connector
        {
            get
            {
                return connector;
            }
        }

        /// <summary>
        /// Lazily created through CreatePasswordOperations on first read. There is no lock, so two
        /// threads reading at once may each create an instance and the last write wins.
        /// </summary>
        public TPasswordOperations PasswordOperations
        {
            get
            {
                if (passwordOperations == null)
                {
                    passwordOperations = CreatePasswordOperations();
                }

                return passwordOperations;
            }
        }

        /// <summary>
        /// Same lazy, unsynchronized pattern as PasswordOperations, using CreateLyncOperations.
        /// </summary>
        public TLyncOperations LyncOperations
        {
            get
            {
                if (lyncOperations == null)
                {
                    lyncOperations = CreateLyncOperations();
                }

                return lyncOperations;
            }
        }

        /// <summary>
        /// Same lazy, unsynchronized pattern as PasswordOperations, using CreateM365Operations.
        /// </summary>
        public TM365Operations M365Operations
        {
            get
            {
                if (m365Operations == null)
                {
                    m365Operations = CreateM365Operations();
                }

                return m365Operations;
            }
        }

        /// <summary>
        /// Creates the password operations.
        /// </summary>
        /// <returns>An instance of IDirectoryConnectorPasswordOperations.</returns>
        protected abstract TPasswordOperations CreatePasswordOperations();

        /// <summary>
        /// Creates the Lync operations.
        /// </summary>
        /// <returns>An instance of IDirectoryConnectorLyncOperations.</returns>
        protected abstract TLyncOperations CreateLyncOperations();

        /// <summary>
        /// Creates the M365 operations.
        /// </summary>
        /// <returns>An instance of IDirectoryConnectorM365Operations.</returns>
        protected abstract TM365Operations CreateM365Operations();

        /// <summary>
        /// Calculates the max inactivity date time.
        /// </summary>
        /// <param name="currentValue">The current value.</param>
        /// <param name="timestampValue">The candidate timestamp value.</param>
        protected static DateTime CalculateMaxInactivityDurationValue(DateTime currentValue, long timestampValue)
        {
            // Unspecified and never timestamps carry no date, so they leave the current value
            // unchanged instead of being converted.
            if (!AdsLargeInteger.IsUnspecified(timestampValue))
            {
                if (!AdsLargeInteger.IsNever(timestampValue))
                {
                    DateTime date = AdsiConvert.ToDateTime(timestampValue);
                    // Keeps the later of the two dates, so the result only ever moves forward in
                    // time.
                    if (date > currentValue)
                    {
                        return date;
                    }
                }
            }
            return currentValue;
        }

        /// <summary>
        /// Calculates the max inactivity date time.
        /// </summary>
        /// <param name="firstValue">The first value.</param>
        /// <param name="secondValue">The second value.</param>
        protected static DateTime CalculateMaxInactivityDurationValue(DateTime firstValue, DateTime secondValue)
        {
            // Returns the later date; on a tie the first value is returned.
            if (secondValue > firstValue)
            {
                return secondValue;
            }
            return firstValue;
        }

        /// <summary>
        /// Gets the approximate date since which the account is inactive.
        /// </summary>
        /// <param name="targetObj">Target Directory User.</param>
        /// <returns>Approximate date since which the account is inactive.</returns>
        protected static DateTime GetApproximateInactiveAccountDuration(AdmSearchResult targetObj)
        {
            // DateTime.MinValue is the starting point, so an object with none of the attributes
            // below yields MinValue.
            var inactivityDuration = DateTime.MinValue;
            if (targetObj.ContainsProperty("createTimeStamp"))
            {
                inactivityDuration = targetObj.GetValue<DateTime>("createTimeStamp");
            }

            // whenCreated can only move the value later than createTimeStamp, never earlier.
            if (targetObj.ContainsProperty("whenCreated"))
            {
                inactivityDuration =
                    CalculateMaxInactivityDurationValue(inactivityDuration,
                        targetObj.GetValue<DateTime>("whenCreated"));
            }

            // A missing pwdLastSet is passed as 0, which the long overload ignores only if 0
            // counts as unspecified or never.
            long pwdLastSet = 0;
            if (targetObj.ContainsProperty("pwdLastSet"))
            {
                pwdLastSet = targetObj.GetValue<long>("pwdLastSet");
            }

            inactivityDuration = CalculateMaxInactivityDurationValue(inactivityDuration, pwdLastSet);
            long lastLogonTimestamp = 0;
            if (targetObj.ContainsProperty("lastLogonTimestamp"))
            {
                lastLogonTimestamp = targetObj.GetValue<long>("lastLogonTimestamp");
            }

            // The result is the latest of creation, password set and last logon. For example,
            // created on day 1, password set on day 10 and last logon on day 30 gives day 30.
            return CalculateMaxInactivityDurationValue(inactivityDuration, lastLogonTimestamp);
        }
    }
}
