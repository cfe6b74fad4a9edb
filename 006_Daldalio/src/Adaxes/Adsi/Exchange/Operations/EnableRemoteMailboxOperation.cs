using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
    /// <summary>
    /// Enables remote mailbox.
    /// </summary>
    internal class EnableRemoteMailboxOperation : TargetObjectExchangeOperation
    {
        private readonly string remoteRoutingAddress;
        private readonly string alias;
        private readonly bool equipment;
        private readonly bool room;
        private readonly bool shared;
        private readonly bool archive;
        private readonly string archiveName;
        private readonly string primarySmtpAddress;

        /// <param name="targetObject">TargetObject to enable remote mailbox.</param>
        /// <param name="remoteRoutingAddress">External email address on which you want to have mail routed.</param>
        /// <param name="alias">Mailbox alias to set.</param>
        /// <param name="equipment">Value indicating whether to create equipment mailbox.</param>
        /// <param name="room">Value indicating whether to create room mailbox.</param>
        /// <param name="shared">Value indicating whether user by default will have a right to connect to the target mailbox.</param>
        /// <param name="archive">Specifies whether to create the archive mailbox for the remote user.</param>
        /// <param name="archiveName">Specifies the unique name for the remote archive mailbox.</param>
        /// <param name="primarySmtpAddress">Primary smtp address to set.</param>
        public EnableRemoteMailboxOperation(IAdmObject targetObject, string remoteRoutingAddress, string alias, bool equipment, bool room, bool shared,
            bool archive, string archiveName, string primarySmtpAddress)
            : base(targetObject, GetRecipientInfo)
        {
            // Same restriction as when disabling: Azure AD objects are refused before any
            // parameters are stored.
            if (targetObject.DirectoryType == DirectoryType.AzureAD)
                throw new UnwillingToPerformException(DirectoryStrings.OperationNotSupportedAzureAD);
            // The path is refreshed before the values are stored.
            targetObject.UpdateAdsPath();

            // Values are stored as given; no check is made here that equipment, room and shared
            // are exclusive, or that the strings are non-null.
            this.remoteRoutingAddress = remoteRoutingAddress;
            this.alias = alias;
            this.equipment = equipment;
            this.room = room;
            this.shared = shared;
            this.archive = archive;
            this.archiveName = archiveName;
            this.primarySmtpAddress = primarySmtpAddress;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return string.Format(
               System.Globalization.CultureInfo.CurrentCulture, AdsiStrings.EnableRemoteMailboxOpName,
               BuildTargetObjectDisplayName());
        }

        /// <summary>
        /// External email address on which you want to have mail routed.
        /// </summary>
        public string RemoteRoutingAddress
        {
            get { return remoteRoutingAddress; }
        }

        /// <summary>
        /// Mailbox alias to set.
        /// </summary>
        public string Alias
        {
            get { return alias; }
        }

        /// <summary>
        /// Value indicating whether to create equipment mailbox.
        /// </summary>
        public bool Equipment
        {
            get { return equipment; }
        }

        /// <summary>
        /// Value indicating whether to create room mailbox.
        /// </summary>
        public bool Room
        {
            get { return room; }
        }

        /// <summary>
        /// Value indicating whether user by default will have a right to connect to the target mailbox.
        /// </summary>
        public bool Shared
        {
            get { return shared; }
        }

        /// <summary>
        /// Value indicating whether mailbox archive should be created.
        /// </summary>
        public bool Archive
        {
            get { return archive; }
        }

        /// <summary>
        /// Archive name of the mailbox.
        /// </summary>
        public string ArchiveName
        {
            get { return archiveName; }
        }

        /// <summary>
        /// Primary smtp address to set.
        /// </summary>
        public string PrimarySmtpAddress
        {
            get { return primarySmtpAddress; }
        }

        /// <summary>
        /// The remote mailbox does not exist yet, so only the on-premises organization is needed;
        /// type and version are left as None.
        /// </summary>
        private static ExchangeRecipientInfo GetRecipientInfo(IAdmObject targetObject)
        {
            ExchangeOrganization organization = ((IExchangeRecipient)targetObject).GetOrganization(ExchangeLocation.OnPremise);
            // A domain without an on-premises Exchange organization cannot host a remote mailbox,
            // so the error names that domain.
            if (organization == null)
                throw CreateExchangeNotAvailableInDomain(targetObject);

            return new ExchangeRecipientInfo(
                ExchangeRecipientType.None, ADM_EXCHANGE_VERSION.ADM_EXCHANGE_VERSION_NOT_SET, organization, linkedMailboxPath: null);
        }
    }
}
