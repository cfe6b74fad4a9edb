/*
 * Adds mailbox-specific settings to the shared mail parameters and reports the fixed mailbox value
 * as ParametersType. Editable settings follow the base pattern: a setter raises a JSON-ignored
 * ModificationEnabled flag, so consumers can see which settings were assigned. Several values have
 * no flag: the error strings kept next to the auto-reply, calendar and usage data, plus the
 * quotas, storage database, mailbox features and linked-mailbox references. These serialize both
 * ways, but assigning them records nothing.
 */
using Newtonsoft.Json;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
	public class ExchangeMailboxParameters : ExchangeMailParameters
	{
		public override ADM_EXCHANGE_MAILPARAMSTYPE_ENUM ParametersType => ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILBOX;

		/// <summary>
		/// Paired with autoReplyConfigurationError and a flag. The error string has its own setter
		/// that leaves the flag untouched, so recording an error does not mark the configuration as
		/// modified.
		/// </summary>
		private ExchangeMailboxAutoReplyConfiguration autoReplyConfiguration                 = default;

		private string                                autoReplyConfigurationError            = default;

		private bool                                  autoReplyConfigurationModificationEnabled = default;

		private ExchangeMailboxCalendarSettings       calendarSettings                   = default;

		private string                                calendarSettingsError              = default;
		private bool                                  calendarSettingsModificationEnabled = default;

		/// <summary>
		/// Untracked: replacing the features array sets no flag, so consumers of the flags cannot
		/// tell whether features were supplied.
		/// </summary>
		private MailboxFeatures.ExchangeMailboxFeature[] mailboxFeatures                   = default;

		/// <summary>
		/// A single object with one flag, so assigning it reports the whole permission set as
		/// changed. Later edits inside the same object do not touch the flag.
		/// </summary>
		private ExchangeFullAccessPermissions         fullAccessPermissions              = default;
		private bool                                  fullAccessPermissionsModificationEnabled = default;

		/// <summary>
		/// Each policy identifier below has its own flag, so assigning one policy leaves the other
		/// four reported as unchanged.
		/// </summary>
		private ExchangeConfigurationObjectIdentifier managedFolderMailboxPolicy            = default;
		private bool managedFolderMailboxPolicyModificationEnabled = default;

		private ExchangeConfigurationObjectIdentifier sharingPolicy                         = default;
		private bool sharingPolicyModificationEnabled = default;

		private ExchangeConfigurationObjectIdentifier roleAssignmentPolicy                  = default;
		private bool roleAssignmentPolicyModificationEnabled = default;

		private ExchangeConfigurationObjectIdentifier retentionPolicy                       = default;
		private bool retentionPolicyModificationEnabled = default;

		private ExchangeConfigurationObjectIdentifier addressBookPolicy                     = default;
		private bool addressBookPolicyModificationEnabled = default;

		/// <summary>
		/// Storage quotas, the database and usage data have no flags, so assigning them is not
		/// reported as a modification by this class.
		/// </summary>
		private ExchangeMailboxStorageQuotas          storageQuotas                      = default;

		private string storageDatabase                                      = default;

		private ExchangeMailboxUsageInfo              usageInfo                          = default;

		private string                                usageInfoError                     = default;

		private ExchangeCalendarPermission[]          calendarPermissions                = default;
		private bool                                  calendarPermissionsModificationEnabled = default;

		/// <summary>
		/// Assigning null still raises the flag. The getter returns null both for an explicit null
		/// and for an omitted value, and only the flag tells them apart.
		/// </summary>
		private DirectoryObjectReferenceDto[]         mailboxMembers                     = default;
		private bool                                  mailboxMembersModificationEnabled  = default;

		/// <summary>
		/// The linked mailbox, master account and trusted domains are stored without flags and
		/// serialized like any other public property.
		/// </summary>
		private DirectoryObjectReferenceDto           linkedMailbox                      = default;

		private DirectoryObjectReferenceDto           linkedMasterAccount                = default;

		private string[]                              linkedMailboxTrustedDomains        = default;

		/// <summary>
		/// Both the flag and the value are written before the setter returns, and an assignment can
		/// never lower the flag.
		/// </summary>
		public ExchangeMailboxAutoReplyConfiguration AutoReplyConfiguration
		{
			get     => autoReplyConfiguration;
			set
			{
				autoReplyConfigurationModificationEnabled = true;
				autoReplyConfiguration = value;
			}
		}

		public string AutoReplyConfigurationError
		{
			get     => autoReplyConfigurationError;
			set     { autoReplyConfigurationError = value; }
		}

		/// <summary>
		/// JSON-ignored, so a client cannot send this flag directly. It becomes true only through
		/// the AutoReplyConfiguration setter, including during deserialization.
		/// </summary>
		[JsonIgnore]
		public bool AutoReplyConfigurationModificationEnabled => autoReplyConfigurationModificationEnabled;

		public ExchangeMailboxCalendarSettings CalendarSettings
		{
			get     => calendarSettings;
			set
			{
				calendarSettingsModificationEnabled = true;
				calendarSettings = value;
			}
		}

		/// <summary>
		/// Kept separate from CalendarSettings, so an error can be set without raising
		/// calendarSettingsModificationEnabled.
		/// </summary>
		public string CalendarSettingsError
		{
			get     => calendarSettingsError;
			set     { calendarSettingsError = value; }
		}

		[JsonIgnore]
		public bool CalendarSettingsModificationEnabled => calendarSettingsModificationEnabled;

		public MailboxFeatures.ExchangeMailboxFeature[] MailboxFeatures
		{
			get     => mailboxFeatures;
			set     { mailboxFeatures = value; }
		}

		public ExchangeFullAccessPermissions FullAccessPermissions
		{
			get     => fullAccessPermissions;
			set
			{
				fullAccessPermissionsModificationEnabled = true;
				fullAccessPermissions = value;
			}
		}

		[JsonIgnore]
		public bool FullAccessPermissionsModificationEnabled => fullAccessPermissionsModificationEnabled;

		public ExchangeConfigurationObjectIdentifier ManagedFolderMailboxPolicy
		{
			get     => managedFolderMailboxPolicy;
			set
			{
				managedFolderMailboxPolicyModificationEnabled = true;
				managedFolderMailboxPolicy = value;
			}
		}

		[JsonIgnore]
		public bool ManagedFolderMailboxPolicyModificationEnabled => managedFolderMailboxPolicyModificationEnabled;

		/// <summary>
		/// Same pattern as the other policies: once this setter runs,
		/// SharingPolicyModificationEnabled reports true for the object's lifetime.
		/// </summary>
		public ExchangeConfigurationObjectIdentifier SharingPolicy
		{
			get     => sharingPolicy;
			set
			{
				sharingPolicyModificationEnabled = true;
				sharingPolicy = value;
			}
		}

		[JsonIgnore]
		public bool SharingPolicyModificationEnabled => sharingPolicyModificationEnabled;

		public ExchangeConfigurationObjectIdentifier RoleAssignmentPolicy
		{
			get     => roleAssignmentPolicy;
			set
			{
				roleAssignmentPolicyModificationEnabled = true;
				roleAssignmentPolicy = value;
			}
		}

		[JsonIgnore]
		public bool RoleAssignmentPolicyModificationEnabled => roleAssignmentPolicyModificationEnabled;

		public ExchangeConfigurationObjectIdentifier RetentionPolicy
		{
			get     => retentionPolicy;
			set
			{
				retentionPolicyModificationEnabled = true;
				retentionPolicy = value;
			}
		}

		[JsonIgnore]
		public bool RetentionPolicyModificationEnabled => retentionPolicyModificationEnabled;

		public ExchangeConfigurationObjectIdentifier AddressBookPolicy
		{
			get     => addressBookPolicy;
			set
			{
				addressBookPolicyModificationEnabled = true;
				addressBookPolicy = value;
			}
		}

		[JsonIgnore]
		public bool AddressBookPolicyModificationEnabled => addressBookPolicyModificationEnabled;

		public ExchangeMailboxStorageQuotas StorageQuotas
		{
			get     => storageQuotas;
			set     { storageQuotas = value; }
		}

		public string StorageDatabase
		{
			get     => storageDatabase;
			set     { storageDatabase = value; }
		}

		public ExchangeMailboxUsageInfo UsageInfo
		{
			get     => usageInfo;
			set     { usageInfo = value; }
		}

		public string UsageInfoError
		{
			get     => usageInfoError;
			set     { usageInfoError = value; }
		}

		/// <summary>
		/// A later read returns the same array instance that was assigned; the class keeps no copy.
		/// </summary>
		public ExchangeCalendarPermission[] CalendarPermissions
		{
			get     => calendarPermissions;
			set
			{
				calendarPermissionsModificationEnabled = true;
				calendarPermissions = value;
			}
		}

		[JsonIgnore] 
		public bool CalendarPermissionsModificationEnabled => calendarPermissionsModificationEnabled;

		public DirectoryObjectReferenceDto[] MailboxMembers
		{
			get     => mailboxMembers;
			set
			{
				mailboxMembersModificationEnabled = true;
				mailboxMembers = value;
			}
		}

		[JsonIgnore] 
		public bool MailboxMembersModificationEnabled => mailboxMembersModificationEnabled;

		public DirectoryObjectReferenceDto LinkedMailbox
		{
			get     => linkedMailbox;
			set     { linkedMailbox = value; }
		}

		public DirectoryObjectReferenceDto LinkedMasterAccount
		{
			get     => linkedMasterAccount;
			set     { linkedMasterAccount = value; }
		}

		public string[] LinkedMailboxTrustedDomains
		{
			get     => linkedMailboxTrustedDomains;
			set     { linkedMailboxTrustedDomains = value; }
		}
	}
}
