/*
 * Gathers string constants under one class, each taking its value from a constant of
 * AttributeNames, so callers can name these properties here while the LDAP text itself is defined
 * in one place. Every member is a compile-time const. C# copies its string into each assembly that
 * uses it, so a change to an AttributeNames value reaches those callers only when they are
 * rebuilt.
 */
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Utils
{
	/// <summary>
	/// LDAP names of the directory properties the product gives a syntax of its own. Each name is
	/// the one <see cref="AttributeNames"/> declares.
	/// </summary>
	public static class PropertyNames
	{
		/// <summary>
		/// Members are kept in case-insensitive order of their C# names: IPPhone follows
		/// InstanceType, and mS_DS_ConsistencyGuid follows Mobile. A new entry belongs at its
		/// sorted place. A constant's name need not match the AttributeNames member it reads; only
		/// the string value counts at run time.
		/// </summary>
		public const string AccountExpires = AttributeNames.AccountExpires;
		/// <summary>
		/// This and many constants below read an AttributeNames member whose name starts with Adm,
		/// but the constant is written without that prefix. Searching the code by one spelling will
		/// not find uses of the other, though both yield one string.
		/// </summary>
		public const string ApprovalRequestorGuid = AttributeNames.AdmApprovalRequestorGuid;
		public const string ApprovalState = AttributeNames.AdmApprovalState;
		public const string AssistantEmail = AttributeNames.AdmAssistantEmail;
		public const string AssistantParentDN = AttributeNames.AdmAssistantParentDN;
		public const string AssistantUserName = AttributeNames.AdmAssistantUserName;
		/// <summary>
		/// This identifier differs from its source AttributeSecurityGuid only in letter case. C#
		/// identifiers are case-sensitive, so these are two distinct symbols holding the same
		/// string, and the same holds for NetbootGUID, SchemaIDGUID, SiteFolderGUID and SiteGUID.
		/// </summary>
		public const string AttributeSecurityGUID = AttributeNames.AttributeSecurityGuid;
		public const string AzureUserPrincipalName = AttributeNames.AdmAzureUserPrincipalName;
		public const string BusinessUnitMembersGuid = AttributeNames.AdmBusinessUnitMembersGuid;
		/// <summary>
		/// This, ManagedPasswordInterval, SupportedEncryptionTypes and UserAccountControlComputed
		/// read members whose names begin with MsDs. The MsDs part appears only on the right-hand
		/// side.
		/// </summary>
		public const string DelegatedMsaState = AttributeNames.MsDsDelegatedMSAState;
		public const string DelivContLength = AttributeNames.DelivContLength;
		public const string DirectoryType = AttributeNames.AdmDirectoryType;
		public const string DistinguishedName = AttributeNames.DistinguishedName;
		public const string DomainDN = AttributeNames.AdmDomainDN;
		/// <summary>
		/// The Exchange constants read members named with MSExch or MsExch. The differing case is
		/// in the AttributeNames identifiers and is kept as they are spelled.
		/// </summary>
		public const string ExchangeEdgeSyncSourceGuid = AttributeNames.MSExchEdgeSyncSourceGuid;
		public const string ExchangeMasterAccountSid = AttributeNames.MsExchMasterAccountSid;
		public const string ExchangeOnPremiseObjectGuid = AttributeNames.MSExchOnPremiseObjectGuid;
		public const string ExchangeOnPremisesOrganizationGuid = AttributeNames.MSExchOnPremisesOrganizationGuid;
		public const string ExchangeRecipientDisplayType = AttributeNames.MsExchRecipientDisplayType;
		public const string ExchangeRecipientTypeDetails = AttributeNames.MsExchRecipientTypeDetails;
		public const string ExchangeRemoteRecipientType = AttributeNames.MsExchRemoteRecipientType;
		public const string FacsimileTelephoneNumber = AttributeNames.FacsimileTelephoneNumber;
		public const string GroupMembershipRulesXml = AttributeNames.AdmGroupMembershipRulesXml;
		public const string GroupMembershipType = AttributeNames.AdmGroupMembershipType;
		public const string GroupMembershipUpdateScheduleXml = AttributeNames.AdmGroupMembershipUpdateScheduleXml;
		public const string GroupType = AttributeNames.GroupType;
		public const string HomePhone = AttributeNames.HomePhone;
		/// <summary>
		/// Initiator, InitiatorAssistant, InitiatorManager and InitiatorSecretary each carry the
		/// DN, Email, ParentDN and UserName set, and Initiator adds DomainDN. Assistant, ManagedBy,
		/// Manager and Secretary carry Email, ParentDN and UserName with no DN entry. Member
		/// carries Email and UserName.
		/// </summary>
		public const string InitiatorAssistantDN = AttributeNames.AdmInitiatorAssistantDN;
		public const string InitiatorAssistantEmail = AttributeNames.AdmInitiatorAssistantEmail;
		public const string InitiatorAssistantParentDN = AttributeNames.AdmInitiatorAssistantParentDN;
		public const string InitiatorAssistantUserName = AttributeNames.AdmInitiatorAssistantUserName;
		public const string InitiatorDN = AttributeNames.AdmInitiatorDN;
		public const string InitiatorDomainDN = AttributeNames.AdmInitiatorDomainDN;
		public const string InitiatorEmail = AttributeNames.AdmInitiatorEmail;
		public const string InitiatorManagerDN = AttributeNames.AdmInitiatorManagerDN;
		public const string InitiatorManagerEmail = AttributeNames.AdmInitiatorManagerEmail;
		public const string InitiatorManagerParentDN = AttributeNames.AdmInitiatorManagerParentDN;
		public const string InitiatorManagerUserName = AttributeNames.AdmInitiatorManagerUserName;
		public const string InitiatorParentDN = AttributeNames.AdmInitiatorParentDN;
		public const string InitiatorSecretaryDN = AttributeNames.AdmInitiatorSecretaryDN;
		public const string InitiatorSecretaryEmail = AttributeNames.AdmInitiatorSecretaryEmail;
		public const string InitiatorSecretaryParentDN = AttributeNames.AdmInitiatorSecretaryParentDN;
		public const string InitiatorSecretaryUserName = AttributeNames.AdmInitiatorSecretaryUserName;
		public const string InitiatorUserName = AttributeNames.AdmInitiatorUserName;
		public const string InstanceType = AttributeNames.InstanceType;
		public const string IPPhone = AttributeNames.IPPhone;
		public const string JpegPhoto = AttributeNames.JpegPhoto;
		public const string LogonHours = AttributeNames.LogonHours;
		public const string MachineRole = AttributeNames.MachineRole;
		public const string Mail = AttributeNames.Mail;
		public const string ManagedByEmail = AttributeNames.AdmManagedByEmail;
		public const string ManagedByParentDN = AttributeNames.AdmManagedByParentDN;
		public const string ManagedByUserName = AttributeNames.AdmManagedByUserName;
		public const string ManagedObjectsGuid = AttributeNames.AdmManagedObjectsGuid;
		public const string ManagedPasswordInterval = AttributeNames.MsDsManagedPasswordInterval;
		public const string ManagerEmail = AttributeNames.AdmManagerEmail;
		public const string ManagerParentDN = AttributeNames.AdmManagerParentDN;
		public const string ManagerUserName = AttributeNames.AdmManagerUserName;
		public const string MemberEmail = AttributeNames.AdmMemberEmail;
		public const string MemberUserName = AttributeNames.AdmMemberUserName;
		public const string Mobile = AttributeNames.Mobile;
		/// <summary>
		/// This name keeps its mixed case and underscores while its source is MsDsConsistencyGuid.
		/// Renaming it changes the identifier every caller compiles against, not the LDAP string.
		/// </summary>
		public const string mS_DS_ConsistencyGuid = AttributeNames.MsDsConsistencyGuid;
		public const string NetbootGUID = AttributeNames.NetbootGuid;
		/// <summary>
		/// The three O365 constants read AdmO365 members. Like the other Adm-sourced names, they
		/// drop the prefix here.
		/// </summary>
		public const string O365AccountInitialPassword = AttributeNames.AdmO365AccountInitialPassword;
		public const string O365AccountLicenses = AttributeNames.AdmO365AccountLicenses;
		public const string O365AccountLocation = AttributeNames.AdmO365AccountLocation;
		public const string ObjectGuid = AttributeNames.ObjectGuid;
		public const string OtherFacsimileTelephoneNumber = AttributeNames.OtherFacsimileTelephoneNumber;
		public const string OtherHomePhone = AttributeNames.OtherHomePhone;
		public const string OtherIPPhone = AttributeNames.OtherIPPhone;
		public const string OtherMobile = AttributeNames.OtherMobile;
		public const string OtherPager = AttributeNames.OtherPager;
		public const string OtherTelephone = AttributeNames.OtherTelephone;
		public const string Pager = AttributeNames.Pager;
		public const string ParentDN = AttributeNames.AdmParentDN;
		public const string Photo = AttributeNames.Photo;
		public const string ProcessedByGuid = AttributeNames.AdmProcessedByGuid;
		public const string SamAccountName = AttributeNames.SamAccountName;
		public const string SamAccountType = AttributeNames.SamAccountType;
		public const string SchemaIDGUID = AttributeNames.SchemaIdGuid;
		public const string SecretaryEmail = AttributeNames.AdmSecretaryEmail;
		public const string SecretaryParentDN = AttributeNames.AdmSecretaryParentDN;
		public const string SecretaryUserName = AttributeNames.AdmSecretaryUserName;
		public const string SiteFolderGUID = AttributeNames.SiteFolderGuid;
		public const string SiteGUID = AttributeNames.SiteGuid;
		public const string SubmissionContLength = AttributeNames.SubmissionContLength;
		public const string SupportedEncryptionTypes = AttributeNames.MsDsSupportedEncryptionTypes;
		public const string SystemFlags = AttributeNames.SystemFlags;
		public const string TargetObjectGuid = AttributeNames.AdmTargetObjectGuid;
		public const string TargetObjectParentGuid = AttributeNames.AdmTargetObjectParentGuid;
		public const string TelephoneNumber = AttributeNames.TelephoneNumber;
		public const string UnicodePwd = AttributeNames.UnicodePwd;
		public const string UserAccountControl = AttributeNames.UserAccountControl;
		public const string UserAccountControlComputed = AttributeNames.MsDsUserAccountControlComputed;
		public const string UserOrGroupThatCanJoinComputerToDomain = AttributeNames.AdmUserOrGroupThatCanJoinComputerToDomain;
		public const string UserParameters = AttributeNames.UserParameters;
		public const string UserPrincipalName = AttributeNames.UserPrincipalName;
		public const string UserWorkstations = AttributeNames.UserWorkstations;
	}
}
