/*
 * Defines PowerShell-facing Exchange enums for directory rights and inheritance, mailbox and
 * folder permissions, calendar processing, auto-reply state, recipient kinds, unified messaging,
 * archives, move requests and mobile devices. It also defines two command interfaces that add
 * DomainController and Identity settings to a PowerShell command. Flag enums combine bits with OR;
 * the others hold one value.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	/// <summary>
	/// Not flags: values run positionally from 0 to 4 and only one applies at a time.
	/// </summary>
	public enum ActiveDirectorySecurityInheritance
	{
		None,
		All,
		Descendents,
		SelfAndChildren,
		Children
	}

	[System.Flags]
	public enum ActiveDirectoryRights
	{
		CreateChild = 0x0001,
		DeleteChild = 0x0002,
		ListChildren = 0x0004,
		Self = 0x0008,
		ReadProperty = 0x0010,
		WriteProperty = 0x0020,
		DeleteTree = 0x0040,
		ListObject = 0x0080,
		ExtendedRight = 0x0100,
		Delete = 0x00010000,
		ReadControl = 0x00020000,
		WriteDacl = 0x00040000,
		WriteOwner = 0x00080000,
		Synchronize = 0x00100000,
		AccessSystemSecurity = 0x01000000,
		/// <summary>
		/// ReadControl, ListObject, ReadProperty and ListChildren together: 0x20000 + 0x80 + 0x10 +
		/// 0x4 = 0x20094.
		/// </summary>
		GenericRead = 0x00020094,
		/// <summary>
		/// ReadControl, WriteProperty and Self together: 0x20000 + 0x20 + 0x8 = 0x20028.
		/// </summary>
		GenericWrite = 0x00020028,
		/// <summary>
		/// ReadControl plus ListChildren: 0x20000 + 0x4.
		/// </summary>
		GenericExecute = 0x00020004,
		/// <summary>
		/// Every bit from CreateChild to ExtendedRight (0x1FF) plus Delete, ReadControl, WriteDacl
		/// and WriteOwner (0xF0000); Synchronize and AccessSystemSecurity are not included.
		/// </summary>
		GenericAll = 0x000F01FF
	}

	[System.Flags]
	public enum CalendarProcessingFlags
	{
		None = 0,
		AutoUpdate = 1,
		AutoAccept = 2
	}

	public enum ExternalAudience
	{
		None = 0,
		Known = 1,
		All = 2
	}

	internal interface IDomainControllerPowerShellCommand : PowerShell.IPowerShellCommand
	{
		string DomainController { get; set; }
	}

	/// <summary>
	/// Implementers carry Identity here and DomainController through the base interface.
	/// </summary>
	internal interface IIdentityPowerShellCommand : IDomainControllerPowerShellCommand, PowerShell.IPowerShellCommand
	{
		string Identity { get; set; }
	}

	public enum MailboxFolderAccessRight
	{
		None,
		AvailabilityOnly,
		LimitedDetails,
		Reviewer,
		Editor,
		/// <summary>
		/// Custom is 1000 while the named levels run from 0 to 4, so a range check on 0..4 leaves
		/// it out.
		/// </summary>
		Custom = 1000
	}

	[System.Flags]
	public enum MailboxFolderSharingPermissionFlags
	{
		None = 0,
		Delegate = 1,
		CanViewPrivateItems = 2,
		/// <summary>
		/// The top bit of an int: 0x80000000 exceeds int.MaxValue, so the cast needs unchecked and
		/// yields int.MinValue.
		/// </summary>
		UnknownFlagsExist = unchecked((int)0x80000000)
	}

	[System.Flags]
	public enum MailboxRights
	{
		FullAccess = 0x0001,
		SendAs = 0x0002,
		ExternalAccount = 0x0004,
		/// <summary>
		/// These four sit on the same bits as Delete, ReadControl, WriteDacl and WriteOwner in
		/// ActiveDirectoryRights.
		/// </summary>
		DeleteItem = 0x00010000,
		ReadPermission = 0x00020000,
		ChangePermission = 0x00040000,
		ChangeOwner = 0x00080000
	}

	public enum OofState
	{
		Disabled = 0,
		Enabled = 1,
		Scheduled = 2,
	}
	
	public enum RecipientAccessRight
	{
		SendAs = 0
	}

	public enum RecipientType
	{
		Invalid = 0,
		User = 1,
		UserMailbox = 2,
		MailUser = 3,
		Contact = 4,
		MailContact = 5,
		Group = 6,
		MailUniversalDistributionGroup = 7,
		MailUniversalSecurityGroup = 8,
		MailNonUniversalGroup = 9,
		DynamicDistributionGroup = 10,
		PublicFolder = 11,
		PublicDatabase = 12,
		SystemAttendantMailbox = 13,
		SystemMailbox = 14,
		MicrosoftExchange = 15,
		Computer = 16
	}

	public enum SecurityPrincipalType
	{
		None,
		User,
		Group,
		Computer,
		WellknownSecurityPrincipal,
		UniversalSecurityGroup,
		GlobalSecurityGroup
	}

	public enum UMUriType
	{
		/// <summary>
		/// Numbering starts at 1, so default(UMUriType) is 0 and has no name; the same holds for
		/// UMVoIPSecurityType.
		/// </summary>
		TelExtn = 1,
		E164 = 2,
		SipName = 3
	}
	
	public enum UMVoIPSecurityType
	{
		SIPSecured = 1,
		Unsecured = 2,
		Secured = 3
	}

	public enum ArchiveState
	{
		None = 0,
		Local = 1,
		HostedProvisioned = 2,
		HostedPending = 3,
		OnPremise = 4
	}

	public enum PSRecipientTypeDetails
	{
		None,
		UserMailbox = 1,
		LinkedMailbox,
		SharedMailbox,
		LegacyMailbox,
		RoomMailbox,
		EquipmentMailbox,
		MailContact,
		MailUser,
		MailUniversalDistributionGroup,
		MailNonUniversalGroup,
		MailUniversalSecurityGroup,
		DynamicDistributionGroup,
		PublicFolder,
		SystemAttendantMailbox,
		SystemMailbox,
		MailForestContact,
		User,
		Contact,
		UniversalDistributionGroup,
		UniversalSecurityGroup,
		NonUniversalGroup,
		DisabledUser,
		MicrosoftExchange,
		ArbitrationMailbox,
		MailboxPlan,
		LinkedUser,
		RoomList,
		DiscoveryMailbox,
		RoleGroup,
		RemoteUserMailbox,
		Computer,
		RemoteRoomMailbox,
		RemoteEquipmentMailbox,
		RemoteSharedMailbox,
		PublicFolderMailbox,
		TeamMailbox,
		RemoteTeamMailbox,
		MonitoringMailbox,
		GroupMailbox,
		AllUniqueRecipientTypes,
		GuestMailUser,
		/// <summary>
		/// Members above take implicit sequential values, UserMailbox 1 through GuestMailUser 41,
		/// so inserting one shifts every later value; Unknown is pinned at 1000.
		/// </summary>
		Unknown =0x3e8
	}

	public enum RequestStatus
	{
		None =  0,
		Queued =  1,
		InProgress =  2,
		AutoSuspended =  3,
		CompletionInProgress =  4,
		/// <summary>
		/// Values jump from 4 to 10, and Suspended and Failed sit at 98 and 99, so the numbers are
		/// not contiguous.
		/// </summary>
		Completed =  10,
		CompletedWithWarning =  11,
		Suspended =  98,
		Failed =  99
	}

	public enum DeviceAccessState 
	{
		Unknown = 0,
		Allowed = 1,
		Blocked = 2,
		Quarantined = 3,
		DeviceDiscovery = 4
	}

	public enum DevicePolicyApplicationStatus
	{
		Unknown = 0,
		NotApplied = 1,
		AppliedInFull = 2,
		PartiallyApplied = 3,
		ExternallyManaged = 4,
	}

	public enum DeviceRemoteWipeStatus 
	{
		Unknown = 0,
		DeviceOk = 1,
		DeviceBlocked = 2,
		DeviceWipePending = 3,
		DeviceWipeSucceeded = 4,
		AccountOnlyDeviceWipePending = 5,
		AccountOnlyDeviceWipeSucceeded = 6,
	}
}
