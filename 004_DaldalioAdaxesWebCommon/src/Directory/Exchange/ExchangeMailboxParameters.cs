using System.Collections.Generic;
using Newtonsoft.Json;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common.Directory.Exchange.MailboxFeatures;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;

namespace Daldalio.Adaxes.Web.Common.Directory.Exchange
{
    /// <summary>
    /// Exchange mailbox parameters
    /// </summary>
    public class ExchangeMailboxParameters : ExchangeMailParameters
    {
        /// <summary>
        /// Mailbox auto reply configuration.
        /// </summary>
        private ExchangeMailboxAutoReplyConfiguration autoReplyConfiguration;

        /// <summary>
        /// Details on the error that occured while reading auto reply configuration.
        /// </summary>
        private string autoReplyConfigurationError;

        /// <summary>
        /// Mailbox auto reply configuration modification availability.
        /// </summary>
        private bool autoReplyConfigurationModificationEnabled;

        /// <summary>
        /// Mailbox calendar settings.
        /// </summary>
        private ExchangeMailboxCalendarSettings calendarSettings;

        /// <summary>
        /// Details on the error that occured while reading calendar settings.
        /// </summary>
        private string calendarSettingsError;

        /// <summary>
        /// Mailbox calendar settings modification availability.
        /// </summary>
        private bool calendarSettingsModificationEnabled;

        /// <summary>
        /// Mailbox features.
        /// </summary>
        private IList<ExchangeMailboxFeature> mailboxFeatures;

        /// <summary>
        /// ExchangeFullAccess object.
        /// </summary>
        private ExchangeFullAccessPermissions fullAccessPermissions;

        /// <summary>
        /// Full access permissions modification availability.
        /// </summary>
        private bool fullAccessPermissionsModificationEnabled;

        /// <summary>
        /// Mailbox folder management assigned policy.
        /// </summary>
        private ExchangeConfigurationObjectIdentifier managedFolderMailboxPolicy;

        /// <summary>
        /// Mailbox folder management assigned policy modification availability.
        /// </summary>
        private bool managedFolderMailboxPolicyModificationEnabled;

        /// <summary>
        /// Mailbox sharing policy.
        /// </summary>
        private ExchangeConfigurationObjectIdentifier sharingPolicy;

        /// <summary>
        /// Mailbox sharing policy modification availability.
        /// </summary>
        private bool sharingPolicyModificationEnabled;

        /// <summary>
        /// Mailbox role assignment policy.
        /// </summary>
        private ExchangeConfigurationObjectIdentifier roleAssignmentPolicy;

        /// <summary>
        /// Mailbox role assignment policy modification availability.
        /// </summary>
        private bool roleAssignmentPolicyModificationEnabled;

        /// <summary>
        /// Mailbox retention policy.
        /// </summary>
        private ExchangeConfigurationObjectIdentifier retentionPolicy;

        /// <summary>
        /// Mailbox retention policy modification availability.
        /// </summary>
        private bool retentionPolicyModificationEnabled;

        /// <summary>
        /// Mailbox address book policy.
        /// </summary>
        private ExchangeConfigurationObjectIdentifier addressBookPolicy;

        /// <summary>
        /// Mailbox Address Book policy modification availability.
        /// </summary>
        private bool addressBookPolicyModificationEnabled;

        /// <summary>
        /// Mailbox storage quotas.
        /// </summary>
        private ExchangeMailboxStorageQuotas storageQuotas;

        /// <summary>
        /// Mailbox database where the mailbox is homed.
        /// </summary>
        private string storageDatabase;

        /// <summary>
        /// Mailbox usage information.
        /// </summary>
        private ExchangeMailboxUsageInfo usageInfo;

        /// <summary>
        /// Details on the error that occurred while reading usage info.
        /// </summary>
        private string usageInfoError;

        /// <summary>
        /// Mailbox delegate calendar permissions.
        /// </summary>
        private ExchangeCalendarPermission[] calendarPermissions;

        /// <summary>
        /// Mailbox calendar permissions modification availability.
        /// </summary>
        private bool calendarPermissionsModificationEnabled;

        /// <summary>
        /// Mailbox group member.
        /// </summary>
        private DirectoryObjectReference[] mailboxMembers;

        /// <summary>
        /// Mailbox group members modification availability.
        /// </summary>
        private bool mailboxMembersModificationEnabled;

        /// <summary>
        /// Mailbox linked mailbox.
        /// </summary>
        private DirectoryObjectReference linkedMailbox;

        /// <summary>
        /// Mailbox master account linked to resource mailbox.
        /// </summary>
        private DirectoryObjectReference linkedMasterAccount;

        /// <summary>
        /// Linked mailbox trusted domains.
        /// </summary>
        private string[] linkedMailboxTrustedDomains;

        /// <summary>
        /// Gets a recipient type.
        /// </summary>
        /// <value>
        /// Recipient type.
        /// </value>
        public override ADM_EXCHANGE_MAILPARAMSTYPE_ENUM ParametersType
        {
            // Always reports the mailbox parameters type, whatever the instance holds.
            get
            {
                return ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILBOX;
            }
        }

        /// <summary>
        /// Gets or sets mailbox auto reply configuration.
        /// </summary>
        /// <value>
        /// Mailbox auto reply configuration.
        /// </value>
        public ExchangeMailboxAutoReplyConfiguration AutoReplyConfiguration
        {
            get
            {
                return this.autoReplyConfiguration;
            }

            set
            {
                // Replacing the whole configuration marks it as modified, independently of the
                // per-field flags inside the configuration object.
                this.autoReplyConfigurationModificationEnabled = true;
                this.autoReplyConfiguration = value;
            }
        }

        /// <summary>
        /// Gets or sets details on the error that occured while reading auto reply configuration.
        /// </summary>
        /// <value>
        /// Details of the error.
        /// </value>
        public string AutoReplyConfigurationError
        {
            get
            {
                return this.autoReplyConfigurationError;
            }

            // The error string is not change-tracked and is sent along with the data that was
            // read.
            set
            {
                this.autoReplyConfigurationError = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether mailbox auto reply configuration is modified. Does not serialize.
        /// </summary>
        /// <value>
        /// <c>true</c> if modified; otherwise, <c>false</c>.
        /// </value>
        [JsonIgnore]
        public bool AutoReplyConfigurationModificationEnabled
        {
            get
            {
                return this.autoReplyConfigurationModificationEnabled;
            }
        }

        /// <summary>
        /// Gets or sets mailbox calendar settings.
        /// </summary>
        /// <value>
        /// Mailbox calendar settings.
        /// </value>
        public ExchangeMailboxCalendarSettings CalendarSettings
        {
            get
            {
                return this.calendarSettings;
            }

            set
            {
                // This is the only change flag for calendar settings, because that class tracks no
                // individual fields.
                this.calendarSettingsModificationEnabled = true;
                this.calendarSettings = value;
            }
        }

        /// <summary>
        /// Gets or sets details on the error that occured while reading calendar settings.
        /// </summary>
        /// <value>
        /// Details of the error.
        /// </value>
        public string CalendarSettingsError
        {
            get
            {
                return this.calendarSettingsError;
            }

            set
            {
                // Not change-tracked; it only reports a read failure.
                this.calendarSettingsError = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether mailbox calendar settings are modified. Does not serialize.
        /// </summary>
        /// <value>
        /// <c>true</c> if modified; otherwise, <c>false</c>.
        /// </value>
        [JsonIgnore]
        public bool CalendarSettingsModificationEnabled
        {
            get
            {
                return this.calendarSettingsModificationEnabled;
            }
        }

        /// <summary>
        /// Gets or sets mailbox features.
        /// </summary>
        /// <value>
        /// Collection of mailbox features.
        /// </value>
        public IList<ExchangeMailboxFeature> MailboxFeatures
        {
            get
            {
                return this.mailboxFeatures;
            }

            // Feature list changes are not flagged, so nothing here marks them for apply.
            set
            {
                this.mailboxFeatures = value;
            }
        }

        /// <summary>
        /// Gets or sets mailbox full access permissions.
        /// </summary>
        /// <value>
        /// ExchangeFullAccess object.
        /// </value>
        public ExchangeFullAccessPermissions FullAccessPermissions
        {
            get
            {
                return this.fullAccessPermissions;
            }

            set
            {
                // Setting null still marks full access permissions as modified.
                this.fullAccessPermissionsModificationEnabled = true;
                this.fullAccessPermissions = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether mailbox full access permissions are modified. Does not serialize.
        /// </summary>
        /// <value>
        /// <c>true</c> if modified; otherwise, <c>false</c>.
        /// </value>
        [JsonIgnore]
        public bool FullAccessPermissionsModificationEnabled
        {
            get
            {
                return this.fullAccessPermissionsModificationEnabled;
            }
        }

        /// <summary>
        /// Gets or sets mailbox assigned folder management policy.
        /// </summary>
        /// <value>
        /// Mailbox assigned folder management policy.
        /// </value>
        public ExchangeConfigurationObjectIdentifier ManagedFolderMailboxPolicy
        {
            get
            {
                return this.managedFolderMailboxPolicy;
            }

            set
            {
                // Each policy has its own flag, so only the policies actually assigned are
                // applied; null counts as an assignment.
                this.managedFolderMailboxPolicyModificationEnabled = true;
                this.managedFolderMailboxPolicy = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether mailbox folder management policy is modified. Does not serialize.
        /// </summary>
        /// <value>
        /// <c>true</c> if modified; otherwise, <c>false</c>.
        /// </value>
        [JsonIgnore]
        public bool ManagedFolderMailboxPolicyModificationEnabled
        {
            get
            {
                return this.managedFolderMailboxPolicyModificationEnabled;
            }
        }

        /// <summary>
        /// Gets or sets mailbox assigned sharing policy.
        /// </summary>
        /// <value>
        /// Mailbox assigned sharing policy.
        /// </value>
        public ExchangeConfigurationObjectIdentifier SharingPolicy
        {
            get
            {
                return this.sharingPolicy;
            }

            set
            {
                // Setting null still marks the sharing policy as modified.
                this.sharingPolicyModificationEnabled = true;
                this.sharingPolicy = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether mailbox assigned sharing policy is modified. Does not serialize.
        /// </summary>
        /// <value>
        /// <c>true</c> if modified; otherwise, <c>false</c>.
        /// </value>
        [JsonIgnore]
        public bool SharingPolicyModificationEnabled
        {
            get
            {
                return this.sharingPolicyModificationEnabled;
            }
        }

        /// <summary>
        /// Gets or sets mailbox assigned role assignment policy.
        /// </summary>
        /// <value>
        /// Mailbox assigned role assignment policy.
        /// </value>
        public ExchangeConfigurationObjectIdentifier RoleAssignmentPolicy
        {
            get
            {
                return this.roleAssignmentPolicy;
            }

            set
            {
                // Setting null still marks the role assignment policy as modified.
                this.roleAssignmentPolicyModificationEnabled = true;
                this.roleAssignmentPolicy = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether mailbox assigned role assignment policy is modified. Does not serialize.
        /// </summary>
        /// <value>
        /// <c>true</c> if modified; otherwise, <c>false</c>.
        /// </value>
        [JsonIgnore]
        public bool RoleAssignmentPolicyModificationEnabled
        {
            get
            {
                return this.roleAssignmentPolicyModificationEnabled;
            }
        }

        /// <summary>
        /// Gets or sets mailbox assigned retention policy.
        /// </summary>
        /// <value>
        /// Mailbox assigned retention policy.
        /// </value>
        public ExchangeConfigurationObjectIdentifier RetentionPolicy
        {
            get
            {
                return this.retentionPolicy;
            }

            set
            {
                // Setting null still marks the retention policy as modified.
                this.retentionPolicyModificationEnabled = true;
                this.retentionPolicy = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether mailbox assigned retention policy is modified. Does not serialize.
        /// </summary>
        /// <value>
        /// <c>true</c> if modified; otherwise, <c>false</c>.
        /// </value>
        [JsonIgnore]
        public bool RetentionPolicyModificationEnabled
        {
            get
            {
                return this.retentionPolicyModificationEnabled;
            }
        }

        /// <summary>
        /// Gets or sets mailbox assigned address book policy.
        /// </summary>
        /// <value>
        /// Mailbox assigned address book policy.
        /// </value>
        public ExchangeConfigurationObjectIdentifier AddressBookPolicy
        {
            get
            {
                return this.addressBookPolicy;
            }

            set
            {
                // Setting null still marks the address book policy as modified.
                this.addressBookPolicyModificationEnabled = true;
                this.addressBookPolicy = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether mailbox assigned address book policy is modified. Does not serialize.
        /// </summary>
        /// <value>
        /// <c>true</c> if modified; otherwise, <c>false</c>.
        /// </value>
        [JsonIgnore]
        public bool AddressBookPolicyModificationEnabled
        {
            get
            {
                return this.addressBookPolicyModificationEnabled;
            }
        }

        /// <summary>
        /// Gets or sets mailbox storage quotas.
        /// </summary>
        /// <value>
        /// Mailbox storage quotas.
        /// </value>
        public ExchangeMailboxStorageQuotas StorageQuotas
        {
            get
            {
                return this.storageQuotas;
            }

            // No flag is set here; individual quota changes are tracked inside the quotas object.
            set
            {
                this.storageQuotas = value;
            }
        }

        /// <summary>
        /// Gets or sets mailbox database where the mailbox is homed.
        /// </summary>
        /// <value>
        /// Mailbox database where the mailbox is homed.
        /// </value>
        public string StorageDatabase
        {
            get
            {
                return this.storageDatabase;
            }

            // Not change-tracked.
            set
            {
                this.storageDatabase = value;
            }
        }

        /// <summary>
        /// Gets or sets mailbox usage information.
        /// </summary>
        /// <value>
        /// Mailbox usage information.
        /// </value>
        public ExchangeMailboxUsageInfo UsageInfo
        {
            get
            {
                return this.usageInfo;
            }

            // Usage data is not change-tracked.
            set
            {
                this.usageInfo = value;
            }
        }

        /// <summary>
        /// Gets or sets details on the error that occurred while reading usage info.
        /// </summary>
        /// <value>
        /// Details of the error.
        /// </value>
        public string UsageInfoError
        {
            get
            {
                return this.usageInfoError;
            }

            set
            {
                this.usageInfoError = value;
            }
        }

        /// <summary>
        /// Gets or sets mailbox delegate calendar permissions.
        /// </summary>
        /// <value>
        /// Mailbox delegate calendar permissions.
        /// </value>
        public ExchangeCalendarPermission[] CalendarPermissions
        {
            get
            {
                return this.calendarPermissions;
            }

            // The array is stored by reference, so changing its elements afterwards does not set
            // the flag again.
            set
            {
                this.calendarPermissionsModificationEnabled = true;
                this.calendarPermissions = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether mailbox delegates calendar permissions value are modified. Does not serialize.
        /// </summary>
        /// <value>
        /// <c>true</c> if modified; otherwise, <c>false</c>.
        /// </value>
        [JsonIgnore]
        public bool CalendarPermissionsModificationEnabled
        {
            get
            {
                return this.calendarPermissionsModificationEnabled;
            }
        }

        /// <summary>
        /// Gets or sets group mailbox members.
        /// </summary>
        /// <value>
        /// Group mailbox members.
        /// </value>
        public DirectoryObjectReference[] MailboxMembers
        {
            get
            {
                return this.mailboxMembers;
            }

            // The array is stored by reference; reassigning it, not editing its elements, is what
            // marks the members as modified.
            set
            {
                this.mailboxMembersModificationEnabled = true;
                this.mailboxMembers = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether group mailbox members value are modified. Does not serialize.
        /// </summary>
        /// <value>
        /// <c>true</c> if modified; otherwise, <c>false</c>.
        /// </value>
        [JsonIgnore]
        public bool MailboxMembersModificationEnabled
        {
            get
            {
                return this.mailboxMembersModificationEnabled;
            }
        }

        /// <summary>
        /// Gets or sets mailbox linked mailbox.
        /// </summary>
        /// <value>
        /// Mailbox linked mailbox.
        /// </value>
        public DirectoryObjectReference LinkedMailbox
        {
            get
            {
                return this.linkedMailbox;
            }

            // The linked mailbox, master account and trusted domains are not change-tracked.
            set
            {
                this.linkedMailbox = value;
            }
        }

        /// <summary>
        /// Gets or sets mailbox master account linked to resource mailbox.
        /// </summary>
        /// <value>
        /// Mailbox master account linked to resource mailbox.
        /// </value>
        public DirectoryObjectReference LinkedMasterAccount
        {
            get
            {
                return this.linkedMasterAccount;
            }

            set
            {
                this.linkedMasterAccount = value;
            }
        }

        /// <summary>
        /// Gets or sets linked mailbox trusted domains.
        /// </summary>
        /// <value>
        /// Linked mailbox trusted domains.
        /// </value>
        public string[] LinkedMailboxTrustedDomains
        {
            get
            {
                return this.linkedMailboxTrustedDomains;
            }

            // The array is stored by reference.
            set
            {
                this.linkedMailboxTrustedDomains = value;
            }
        }
    }
}
