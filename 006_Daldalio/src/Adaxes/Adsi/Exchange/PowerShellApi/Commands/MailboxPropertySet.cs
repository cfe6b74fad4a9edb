/*
 * Holds the mailbox-specific values on top of the mail recipient set. The constructor registers
 * one PSProperty per name constant, each with the converter that fits its value type, and the
 * typed accessors below read and write those same entries by key, so the constants must stay in
 * step between the two. When a command is built, ToPSCommandParameters first lets the base class
 * add its parameters and then may add the ManagedFolderMailboxPolicyAllowed switch.
 * AddPropertyNamesWithObjectIds extends the base list in the same base-first way.
 */
using System.Management.Automation;
using Daldalio.Adaxes.Adsi.PowerShell;
using PSProperty = Daldalio.Adaxes.Adsi.PowerShell.PSProperty;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	/// <summary>
	/// Inherits the recipient properties and their parameter handling from
	/// MailRecipientPropertySet; both overrides here call the base version first and then add
	/// mailbox-only items.
	/// </summary>
	internal class MailboxPropertySet : MailRecipientPropertySet
	{
		/// <summary>
		/// Each constant serves both as the key into Properties and as the name given to the
		/// PSProperty created for it, so renaming one changes the name the property is registered
		/// and looked up under.
		/// </summary>
		public const string DeliverToMailboxAndForwardName = "DeliverToMailboxAndForward";
		public const string ForwardingAddressName = "ForwardingAddress";
		public const string ForwardingSmtpAddressName = "ForwardingSmtpAddress";
		public const string ArchiveQuotaName = "ArchiveQuota";
		public const string ArchiveWarningQuotaName = "ArchiveWarningQuota";
		public const string ArchiveNameName = "ArchiveName";
		public const string ArchiveGuidName = "ArchiveGuid";
		public const string ArchiveDatabaseName = "ArchiveDatabase";
		public const string ArchiveStateName = "ArchiveState";
		public const string SharingPolicyName = "SharingPolicy";

		/// <summary>
		/// The quota limits are registered with ByteQuantifiedSizePSPropertyConverter, while the
		/// UseDatabaseQuotaDefaults flag is created with its name only.
		/// </summary>
		public const string UseDatabaseQuotaDefaultsName = "UseDatabaseQuotaDefaults";
		public const string IssueWarningQuotaName = "IssueWarningQuota";
		public const string ProhibitSendQuotaName = "ProhibitSendQuota";
		public const string ProhibitSendReceiveQuotaName = "ProhibitSendReceiveQuota";

		public const string UseDatabaseRetentionDefaultsName = "UseDatabaseRetentionDefaults";
		public const string RetainDeletedItemsForName = "RetainDeletedItemsFor";
		public const string RetainDeletedItemsUntilBackupName = "RetainDeletedItemsUntilBackup";

		// ApplyMandatoryProperties is not in the list, as it's never used

		public const string ManagedFolderMailboxPolicyName = "ManagedFolderMailboxPolicy";
		// ManagedFolderMailboxPolicyAllowed is not in the list, as it's not actually a property. Handled in ToPSCommandParameters

		public const string StartDateForRetentionHoldName = "StartDateForRetentionHold";
		public const string EndDateForRetentionHoldName = "EndDateForRetentionHold";
		public const string RetentionHoldEnabledName = "RetentionHoldEnabled";
		public const string LitigationHoldEnabledName = "LitigationHoldEnabled";
		public const string RetentionCommentName = "RetentionComment";
		public const string RetentionUrlName = "RetentionUrl";
		public const string LitigationHoldDateName = "LitigationHoldDate";
		public const string LitigationHoldOwnerName = "LitigationHoldOwner";
		public const string LitigationHoldDurationName = "LitigationHoldDuration";

		public const string UMEnabledName = "UMEnabled";

		public const string RoleAssignmentPolicyName = "RoleAssignmentPolicy";

		// AddressBookPolicy doesn't likely need to be in the set, as it doesn't make much sense to use it for creation: AB policy
		// replaces all address lists with the ones defined by policy, hence won't have any effect without initial recipient filter
		// W/o filter, it's connected to global address list and hence can't be connected to anything more.
        public const string AddressBookPolicyName = "AddressBookPolicy";

		public const string RetentionPolicyName = "RetentionPolicy";

		public const string DatabaseName = "Database";

		public const string ResourceCapacityName = "ResourceCapacity";

		public const string UserPrincipalNameName = "UserPrincipalName";

		/// <summary>
		/// Registers every mailbox property once. Entries created with the name only get no
		/// converter argument, while the others pick one by value type: quotas as
		/// ByteQuantifiedSize, hold dates as DateTime, RetainDeletedItemsFor as TimeSpan.
		/// </summary>
		public MailboxPropertySet()
		{
			Properties.Add(DeliverToMailboxAndForwardName, new PSProperty(DeliverToMailboxAndForwardName));
			Properties.Add(ForwardingAddressName, new PSProperty(ForwardingAddressName, StringPSPropertyConverter.Instance));
			Properties.Add(ForwardingSmtpAddressName, new PSProperty(ForwardingSmtpAddressName, StringPSPropertyConverter.Instance));

			Properties.Add(SharingPolicyName, new PSProperty(SharingPolicyName, StringPSPropertyConverter.Instance));

			// ArchiveName is registered with the strings converter and exposed as the string[]
			// ArchiveNames, so the value is a list rather than a single name.
			Properties.Add(ArchiveNameName, new PSProperty(ArchiveNameName, PrimitivesPSPropertyConverter.StringsConverter));

			Properties.Add(ArchiveGuidName, new PSProperty(ArchiveGuidName));
			Properties.Add(ArchiveDatabaseName, new PSProperty(ArchiveDatabaseName, StringPSPropertyConverter.Instance));
			// ArchiveStateConverter and LitigationHoldDurationPropertyConverter are static fields
			// declared further down. C# runs static initializers before any instance constructor,
			// so both are already set when this line runs.
			Properties.Add(ArchiveStateName, new PSProperty(ArchiveStateName, ArchiveStateConverter));
			Properties.Add(ArchiveQuotaName, new PSProperty(ArchiveQuotaName, ByteQuantifiedSizePSPropertyConverter.Instance));
			Properties.Add(ArchiveWarningQuotaName, new PSProperty(ArchiveWarningQuotaName, ByteQuantifiedSizePSPropertyConverter.Instance));

			Properties.Add(UseDatabaseQuotaDefaultsName, new PSProperty(UseDatabaseQuotaDefaultsName));
			Properties.Add(IssueWarningQuotaName, new PSProperty(IssueWarningQuotaName, ByteQuantifiedSizePSPropertyConverter.Instance));
			Properties.Add(ProhibitSendQuotaName, new PSProperty(ProhibitSendQuotaName, ByteQuantifiedSizePSPropertyConverter.Instance));
			Properties.Add(ProhibitSendReceiveQuotaName, new PSProperty(ProhibitSendReceiveQuotaName, ByteQuantifiedSizePSPropertyConverter.Instance));

			Properties.Add(UseDatabaseRetentionDefaultsName, new PSProperty(UseDatabaseRetentionDefaultsName));
			Properties.Add(RetainDeletedItemsForName, new PSProperty(RetainDeletedItemsForName, TimeSpanPropertyConverter.Instance));
			Properties.Add(RetainDeletedItemsUntilBackupName, new PSProperty(RetainDeletedItemsUntilBackupName));

			Properties.Add(RetentionHoldEnabledName, new PSProperty(RetentionHoldEnabledName));
			Properties.Add(StartDateForRetentionHoldName, new PSProperty(StartDateForRetentionHoldName, DateTimePropertyConverter.Instance));
			Properties.Add(EndDateForRetentionHoldName, new PSProperty(EndDateForRetentionHoldName, DateTimePropertyConverter.Instance));
			Properties.Add(LitigationHoldEnabledName, new PSProperty(LitigationHoldEnabledName));
			Properties.Add(RetentionCommentName, new PSProperty(RetentionCommentName));
			Properties.Add(RetentionUrlName, new PSProperty(RetentionUrlName));
			Properties.Add(LitigationHoldDateName, new PSProperty(LitigationHoldDateName));
			Properties.Add(LitigationHoldOwnerName, new PSProperty(LitigationHoldOwnerName));
			// Uses the shared static converter instance, so every MailboxPropertySet object passes
			// the same LitigationHoldDurationPropertyConverter.
			Properties.Add(LitigationHoldDurationName, new PSProperty(LitigationHoldDurationName, LitigationHoldDurationPropertyConverter));
			Properties.Add(ManagedFolderMailboxPolicyName, new PSProperty(ManagedFolderMailboxPolicyName, StringPSPropertyConverter.Instance));

			Properties.Add(UMEnabledName, new PSProperty(UMEnabledName));

			Properties.Add(RoleAssignmentPolicyName, new PSProperty(RoleAssignmentPolicyName, StringPSPropertyConverter.Instance));
			Properties.Add(AddressBookPolicyName, new PSProperty(AddressBookPolicyName, StringPSPropertyConverter.Instance));
			Properties.Add(RetentionPolicyName, new PSProperty(RetentionPolicyName, StringPSPropertyConverter.Instance));
			Properties.Add(DatabaseName, new PSProperty(DatabaseName, StringPSPropertyConverter.Instance));

			// The int converter matches the int? type of the ResourceCapacity accessor below.
			Properties.Add(ResourceCapacityName, new PSProperty(ResourceCapacityName, PrimitivesPSPropertyConverter.IntConverter));

			// UserPrincipalName is registered like the others, but it has only a getter below, so
			// within this type it is filled only through its Properties entry.
			Properties.Add(UserPrincipalNameName, new PSProperty(UserPrincipalNameName, PrimitivesPSPropertyConverter.StringConverter));
		}

		protected override void AddPropertyNamesWithObjectIds(System.Collections.Generic.List<string> canonicalNameParameterNames)
		{
			// The base names are added first and the same list is extended in place, so the caller
			// ends up with the recipient names plus ForwardingAddress.
			base.AddPropertyNamesWithObjectIds(canonicalNameParameterNames);

			// These properties are not in the list, because for whatever reason
			// the mailbox properties have this kind of parameters cn'ted, whereas
			// mail contact properties don't have them cn'ted
			canonicalNameParameterNames.Add(ForwardingAddressName);
		}

		/// <summary>
		/// Readonly statics, created once per type and reused by every constructor call.
		/// </summary>
		static readonly EnumPSPropertyConverter ArchiveStateConverter = new EnumPSPropertyConverter(typeof(ArchiveState));
        static readonly LitigationHoldDurationPropertyConverter LitigationHoldDurationPropertyConverter = new LitigationHoldDurationPropertyConverter();

		public override void ToPSCommandParameters(PSCommand psCommand)
		{
			// Base parameters are added before the mailbox-specific switch. The switch is added by
			// name only, which with PSCommand.AddParameter makes it a switch parameter without a
			// value.
			base.ToPSCommandParameters(psCommand);

			// The entry is registered by the constructor under ManagedFolderMailboxPolicyName.
			// Assigning through the ManagedFolderMailboxPolicy accessor writes this same entry,
			// whose IsValueModified flag decides whether the switch is added.
			PSProperty managedFolderMailboxPolicyProperty = Properties[ManagedFolderMailboxPolicyName];

			// Only when value modified, if it was just read from DC, nothing changed. This may matter if policy doesn't exist in the cluster
			// but existed in AD DC. Once it's committed, we don't want to reset it, so should not add -ManagedFolderMailboxPolicyAllowed
			if (managedFolderMailboxPolicyProperty.IsValueModified)
				psCommand.AddParameter("ManagedFolderMailboxPolicyAllowed");
		}

		#region MailRecipient

		/// <summary>
		/// Boolean flags in this file are read through GetValueAsBoolean, or GetValueAs&lt;bool&gt;
		/// for LitigationHoldEnabled, and are written back as the boxed bool.
		/// </summary>
		public bool DeliverToMailboxAndForward
		{
			get { return Properties[DeliverToMailboxAndForwardName].GetValueAsBoolean(); }
			set { Properties[DeliverToMailboxAndForwardName].Value = value; }
		}

		/// <summary>
		/// A user identity or null.
		/// </summary>
		public string ForwardingAddress
		{
			// This is a direct cast, so the stored value must be a string or null. Any other type
			// in the entry throws InvalidCastException here instead of being converted.
			get { return (string)Properties[ForwardingAddressName].Value; }
			set { Properties[ForwardingAddressName].Value = value; }
		}

		/// <summary>
		/// An SMTP address or null.
		/// </summary>
		public string ForwardingSmtpAddress
		{
			get { return (string)Properties[ForwardingSmtpAddressName].Value; }
			set { Properties[ForwardingSmtpAddressName].Value = value; }
		}

		/// <summary>
		/// The setter writes the entry that ToPSCommandParameters checks when it decides whether to
		/// add -ManagedFolderMailboxPolicyAllowed.
		/// </summary>
		public string ManagedFolderMailboxPolicy
		{
			get { return (string)Properties[ManagedFolderMailboxPolicyName].Value; }
			set { Properties[ManagedFolderMailboxPolicyName].Value = value; }
		}

		public bool RetentionHoldEnabled
		{
			get { return Properties[RetentionHoldEnabledName].GetValueAsBoolean(); }
			set { Properties[RetentionHoldEnabledName].Value = value; }
		}

		public System.DateTime? StartDateForRetentionHold
		{
			// Unboxing cast: null gives a null DateTime?, a boxed DateTime gives its value, and
			// any other stored type throws InvalidCastException.
			get { return (System.DateTime?)Properties[StartDateForRetentionHoldName].Value; }
			set { Properties[StartDateForRetentionHoldName].Value = value; }
		}

		public System.DateTime? EndDateForRetentionHold
		{
			get { return (System.DateTime?)Properties[EndDateForRetentionHoldName].Value; }
			set { Properties[EndDateForRetentionHoldName].Value = value; }
		}

		public bool LitigationHoldEnabled
		{
			get { return Properties[LitigationHoldEnabledName].GetValueAs<bool>(); }
			set { Properties[LitigationHoldEnabledName].Value = value; }
		}

		public System.DateTime? LitigationHoldDate
		{
			get { return Properties[LitigationHoldDateName].GetValueAs<System.DateTime?>(); }
            // LitigationHoldDate, LitigationHoldOwner, ArchiveDatabase, ArchiveState and Database
            // have internal setters, so code outside this assembly can only read them.
            internal set { Properties[LitigationHoldDateName].Value = value; }
		}

        public string LitigationHoldOwner
        {
			get { return Properties[LitigationHoldOwnerName].GetValueAs<string>(); }
			internal set { Properties[LitigationHoldOwnerName].Value = value; }
		}

        public string RetentionComment
        {
			get { return Properties[RetentionCommentName].GetValueAs<string>(); }
			set { Properties[RetentionCommentName].Value = value; }
		}

        public string RetentionUrl
        {
			get { return Properties[RetentionUrlName].GetValueAs<string>(); }
			set { Properties[RetentionUrlName].Value = value; }
		}

		public int LitigationHoldDuration
		{
			// The entry is stored through the dedicated LitigationHoldDurationPropertyConverter
			// registered in the constructor, while this accessor exposes it as a plain int.
			get { return Properties[LitigationHoldDurationName].GetValueAs<int>(); }
			set { Properties[LitigationHoldDurationName].Value = value; }
		}

		#endregion

		#region Quota

		public bool UseDatabaseQuotaDefaults
		{
			get { return Properties[UseDatabaseQuotaDefaultsName].GetValueAsBoolean(); }
			set { Properties[UseDatabaseQuotaDefaultsName].Value = value; }
		}

		public System.Nullable<ByteQuantifiedSize> IssueWarningQuota
		{
			// The three quota limits share ByteQuantifiedSizePSPropertyConverter. The cast to
			// ByteQuantifiedSize? yields null when the entry holds null and throws if it holds any
			// other type.
			get { return (System.Nullable<ByteQuantifiedSize>)Properties[IssueWarningQuotaName].Value; }
			set { Properties[IssueWarningQuotaName].Value = value; }
		}

		public System.Nullable<ByteQuantifiedSize> ProhibitSendQuota
		{
			get { return (System.Nullable<ByteQuantifiedSize>)Properties[ProhibitSendQuotaName].Value; }
			set { Properties[ProhibitSendQuotaName].Value = value; }
		}

		public System.Nullable<ByteQuantifiedSize> ProhibitSendReceiveQuota
		{
			get { return (System.Nullable<ByteQuantifiedSize>)Properties[ProhibitSendReceiveQuotaName].Value; }
			set { Properties[ProhibitSendReceiveQuotaName].Value = value; }
		}

		#endregion

		#region Retention

		public bool UseDatabaseRetentionDefaults
		{
			get { return Properties[UseDatabaseRetentionDefaultsName].GetValueAsBoolean(); }
			set { Properties[UseDatabaseRetentionDefaultsName].Value = value; }
		}

		/// <summary>
		/// Returns the time retention period or null for unlimited period.
		/// </summary>
		public System.Nullable<System.TimeSpan> RetainDeletedItemsFor
		{
			// The converter registered for this entry is TimeSpanPropertyConverter, and the cast
			// expects a boxed TimeSpan or null.
			get { return (System.Nullable<System.TimeSpan>)Properties[RetainDeletedItemsForName].Value; }
			set { Properties[RetainDeletedItemsForName].Value = value; }
		}

		public bool RetainDeletedItemsUntilBackup
		{
			get { return Properties[RetainDeletedItemsUntilBackupName].GetValueAsBoolean(); }
			set { Properties[RetainDeletedItemsUntilBackupName].Value = value; }
		}

		#endregion

		#region Archive

		public System.Nullable<ByteQuantifiedSize> ArchiveQuota
		{
			// Archive quotas use the same size converter and the same nullable cast as the mailbox
			// quotas above.
			get { return (System.Nullable<ByteQuantifiedSize>)Properties[ArchiveQuotaName].Value; }
			set { Properties[ArchiveQuotaName].Value = value; }
		}

		public System.Nullable<ByteQuantifiedSize> ArchiveWarningQuota
		{
			get { return (System.Nullable<ByteQuantifiedSize>)Properties[ArchiveWarningQuotaName].Value; }
			set { Properties[ArchiveWarningQuotaName].Value = value; }
		}

		public System.Nullable<System.Guid> ArchiveGuid
		{
			get { return (System.Nullable<System.Guid>)Properties[ArchiveGuidName].Value; }
			set { Properties[ArchiveGuidName].Value = value; }
		}

		/// <summary>
		/// Plural name over the ArchiveName entry. The cast requires a string[] or null, so a
		/// single string stored there would throw InvalidCastException.
		/// </summary>
		public string[] ArchiveNames
		{
			get { return (string[])Properties[ArchiveNameName].Value; }
			set { Properties[ArchiveNameName].Value = value; }
		}

		public string ArchiveDatabase
		{
			get { return Properties[ArchiveDatabaseName].GetValueAs<string>(); }
			internal set { Properties[ArchiveDatabaseName].Value = value; }
		}

		public ArchiveState ArchiveState
		{
			// Registered with the EnumPSPropertyConverter built for ArchiveState, which matches
			// the enum type returned here.
			get { return Properties[ArchiveStateName].GetValueAs<ArchiveState>(); }
			internal set { Properties[ArchiveStateName].Value = value; }
		}

		#endregion

		#region Sharing

		public string SharingPolicy
		{
			// The same direct string cast as ForwardingAddress, so a non-string value in the entry
			// throws rather than converting.
			get { return (string)Properties[SharingPolicyName].Value; }
			set { Properties[SharingPolicyName].Value = value; }
		}

		#endregion

		public bool UMEnabled
		{
			get { return Properties[UMEnabledName].GetValueAsBoolean(); }
			set { Properties[UMEnabledName].Value = value; }
		}

		public string RoleAssignmentPolicy
		{
			get { return Properties[RoleAssignmentPolicyName].GetValueAs<string>(); }
			set { Properties[RoleAssignmentPolicyName].Value = value; }
		}

		public string AddressBookPolicy
		{
			get { return Properties[AddressBookPolicyName].GetValueAs<string>(); }
			set { Properties[AddressBookPolicyName].Value = value; }
		}

		public string RetentionPolicy
		{
			get { return Properties[RetentionPolicyName].GetValueAs<string>(); }
			set { Properties[RetentionPolicyName].Value = value; }
		}

		public string Database
		{
			get { return Properties[DatabaseName].GetValueAs<string>(); }
			internal set { Properties[DatabaseName].Value = value; }
		}

		public int? ResourceCapacity
		{
			get { return Properties[ResourceCapacityName].GetValueAs<int?>(); }
			set { Properties[ResourceCapacityName].Value = value; }
		}

		public string UserPrincipalName
		{
			// With no setter, callers of this type can only read the value.
			get { return Properties[UserPrincipalNameName].GetValueAs<string>(); }
		}
	}
}
