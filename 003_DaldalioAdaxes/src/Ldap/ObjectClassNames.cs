/*
 * Holds the directory object class names this code matches against or assigns, as compile-time
 * string constants. They come in two groups: standard directory, Exchange and related classes
 * first, then classes whose names carry the "adm-" prefix. Three static sets are built from these
 * constants when the type is initialized. Each set compares case-insensitively, so callers can
 * test a class value read from an entry for membership whatever its casing. Nothing here has
 * methods; the sets are single shared instances that every caller reads.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Ldap
{
	/// <summary>
	/// Defines common constants for LDAP object class names.
	/// </summary>
	public static class ObjectClassNames
	{
		// Adsi
		public const string BuiltinDomain = "builtinDomain";
		/// <summary>
		/// Each public const is copied into the calling code at compile time, so changing a value
		/// here has no effect on callers in other assemblies until they are rebuilt against the new
		/// value.
		/// </summary>
		public const string Container = "container";
		/// <summary>
		/// Group is one of the ten entries of GroupMemberTypes below, so a membership check against
		/// that set accepts an entry whose class is group.
		/// </summary>
		public const string Group = "group";
		public const string Person = "person";
		public const string OrganizationalPerson = "organizationalPerson";
		/// <summary>
		/// User is in GroupMemberTypes, but Person, OrganizationalPerson and InetOrgPerson are not,
		/// so a check against that set with "inetOrgPerson" returns false even though the entry may
		/// also carry user-like classes.
		/// </summary>
		public const string User = "user";
		public const string InetOrgPerson = "inetOrgPerson";
		public const string Computer = "computer";
		public const string Contact = "contact";
		public const string OrganizationalUnit = "organizationalUnit";
		public const string Organization = "organization";
		public const string ForeignSecurityPrincipal = "foreignSecurityPrincipal";
		public const string PhysicalLocation = "physicalLocation";
		/// <summary>
		/// Values keep the exact casing written here; only the sets at the end compare ignoring
		/// case, so a plain == or string.Equals without a comparer between "top" and "Top" is
		/// false.
		/// </summary>
		public const string Top = "top";
		public const string Leaf = "leaf";
		public const string ConnectionPoint = "connectionPoint";
		public const string ServiceConnectionPoint = "serviceConnectionPoint";
		public const string Server = "server";
		public const string Site = "site";
		public const string SiteLink = "siteLink";
		public const string CrossRef = "crossRef";
		public const string CrossRefContainer = "crossRefContainer";
		public const string DomainDns = "domainDns";
		public const string Domain = "domain";
		public const string ControlAccessRight = "controlAccessRight";
		public const string GroupPolicyContainer = "groupPolicyContainer";
		/// <summary>
		/// The value mixes upper and lower case ("nTDSDSA"), so an ordinal, case-sensitive
		/// comparison with any other spelling fails; use an OrdinalIgnoreCase comparer, as the sets
		/// below do, when matching values read back from entries.
		/// </summary>
		public const string NtdsDsa = "nTDSDSA";
		public const string Volume = "volume";
		public const string Country = "country";
		public const string DnsNode = "dnsNode";
		public const string DnsZone = "dnsZone";
		public const string Locality = "locality";
		public const string PrintQueue = "printQueue";
		public const string TrustedDomain = "trustedDomain";
		/// <summary>
		/// These three service account names are the whole of ServiceAccountTypes, and all three
		/// are also entries of GroupMemberTypes; adding a fourth kind here requires adding it to
		/// both sets by hand.
		/// </summary>
		public const string MsDsManagedServiceAccount = "msDS-ManagedServiceAccount";
		public const string MsDsGroupManagedServiceAccount = "msDS-GroupManagedServiceAccount";
		public const string MsDsDelegatedManagedServiceAccount = "msDS-DelegatedManagedServiceAccount";
		public const string PKICertificateTemplate = "pKICertificateTemplate";
		public const string InfrastructureUpdate = "infrastructureUpdate";
		public const string RidManager = "rIDManager";
		public const string Dmd = "dMD";
		public const string SamServer = "samServer";
		public const string Configuration = "configuration";
		/// <summary>
		/// Names from here to MsExchExchangeServerRecipient mix Exchange classes with others such
		/// as addressBookContainer and mTA; the position of a constant carries no meaning, and
		/// nothing in this class depends on the order.
		/// </summary>
		public const string MsExchAdminGroup = "msExchAdminGroup";
		public const string MsExchConfigurationContainer = "msExchConfigurationContainer";
		public const string MsExchOrganizationContainer = "msExchOrganizationContainer";
		public const string MsExchExchangeServer = "msExchExchangeServer";
		public const string MsExchPrivateMDB = "msExchPrivateMDB";
		public const string MsExchPublicMDB = "msExchPublicMDB";
		public const string MsExchStorageGroup = "msExchStorageGroup";
		public const string MsExchDynamicDistributionList = "msExchDynamicDistributionList";
		public const string MsExchAcceptedDomain = "msExchAcceptedDomain";
		public const string AddressBookContainer = "addressBookContainer";
		public const string ExpansionServer = "expansionServer";
		public const string MsExchRecipientPolicy = "msExchRecipientPolicy";
		public const string MTA = "mTA";
		public const string MsExchRBACPolicy = "msExchRBACPolicy";
		public const string MsExchAddressBookMailboxPolicy = "msExchAddressBookMailboxPolicy";
		public const string MsExchFedOrgId = "msExchFedOrgId";
		public const string MsExchMailboxRecipientTemplate = "msExchMailboxRecipientTemplate";
		public const string MsExchMobileMailboxPolicy = "msExchMobileMailboxPolicy";
		public const string MsExchUMDialPlan = "msExchUMDialPlan";
		public const string MsExchUMRecipientTemplate = "msExchUMRecipientTemplate";
		public const string MsExchSharingPolicy = "msExchSharingPolicy";
		public const string MsExchManagedFolderPolicy = "msExchManagedFolderPolicy";
		public const string MsExchActiveSyncPolicy = "msExchActiveSyncPolicy";
		public const string MsExchOWAMailboxPolicy = "msExchOWAMailboxPolicy";
		public const string MsExchWebServicesVirtualDirectory = "msExchWebServicesVirtualDirectory";
		public const string MsRtcSipPool = "msRTCSIP-Pool";
		/// <summary>
		/// Several values contain hyphens, which C# identifiers cannot hold, so the constant name
		/// drops them (msDS-AppData becomes MsDSAppData); search for a class by its string value
		/// rather than by guessing the identifier.
		/// </summary>
		public const string MsDSAppData = "msDS-AppData";
		public const string MsDsQuotaContainer = "msDS-QuotaContainer";
		public const string MsDsDevice = "msDS-Device";
		public const string MsmqQueue = "mSMQQueue";
		public const string MsmqConfiguration = "mSMQConfiguration";
		public const string MsmqGroup = "msMQ-Group";
		public const string ExchangeAdminService = "exchangeAdminService";
		public const string MsExchSystemMailbox = "msExchSystemMailbox";
		public const string MsExchExchangeServerRecipient = "msExchExchangeServerRecipient";
		public const string Device = "device";
		public const string AttributeSchema = "attributeSchema";
		public const string ClassSchema = "classSchema";
		
		// Adm
		public const string AdmSerializedObject = "adm-SerializedObject";
		/// <summary>
		/// Like AdmSerializedObject above, every value from here to the last constant starts with
		/// "adm-", which keeps these names apart from the standard names in the first group.
		/// </summary>
		public const string AdmEnqueuedCommand = "adm-EnqueuedCommand";
		public const string AdmDelayedCommand = "adm-DelayedCommand";
		public const string AdmPipelineProcessor = "adm-PipelineProcessor";
		public const string AdmBusinessRule = "adm-BusinessRule";

		/// <summary>
		/// AdmCondition and the condition names that follow are not the only ones; others such as
		/// AdmScriptCondition and AdmHasM365AccountCondition sit far down the list, so look for
		/// related names by suffix, not by position.
		/// </summary>
		public const string AdmCondition = "adm-Condition";
		public const string AdmAttributeOperatorValueCondition = "adm-AttributeOperatorValueCondition";
		public const string AdmAccountStatusCondition = "adm-AccountStatusCondition";
		public const string AdmLocationCondition = "adm-LocationCondition";
		public const string AdmAttributeChangedCondition = "adm-AttributeChangedCondition";
		public const string AdmGroupMembershipCondition = "adm-GroupMembershipCondition";
		public const string AdmOperationResultCondition = "adm-OperationResultCondition";
		public const string AdmAccountPasswordExpirationCondition = "adm-AccountPasswordExpirationCondition";
		public const string AdmInactiveAccountCondition = "adm-InactiveAccountCondition";

		/// <summary>
		/// As with conditions, names ending in Action are spread through the rest of the list after
		/// AdmAction, not kept in one block.
		/// </summary>
		public const string AdmAction = "adm-Action";
		public const string AdmSetPropertiesAction = "adm-SetPropertiesAction";
		public const string AdmChangeGroupMembershipAction = "adm-ChangeGroupMembershipAction";
		public const string AdmCopyMoveAction = "adm-CopyMoveAction";
		public const string AdmGetPropertiesAction = "adm-GetPropertiesAction";
		public const string AdmSearchAction = "adm-SearchAction";
		public const string AdmCollectionItem = "adm-CollectionItem";
		public const string AdmServiceLog = "adm-ServiceLog";
		public const string AdmTop = "adm-Top";
		public const string AdmCustomAttributes = "adm-CustomAttributes";
		public const string AdmUser = "adm-User";
		public const string AdmResourceMailboxExtendingObject = "adm-ResourceMailboxExtendingObject";
		public const string AdmScheduledTaskExtendingObject = "adm-ScheduledTaskExtendingObject";
		public const string AdmGroupManagedServiceAccountExtendingObject = "adm-GroupManagedServiceAccountExtendingObject";
		public const string AdmDelegatedManagedServiceAccountExtendingObject = "adm-DelegatedManagedServiceAccountExtendingObject";
		public const string AdmTrusteeMembershipCondition = "adm-TrusteeMembershipCondition";
		public const string AdmTrusteeRoleCondition = "adm-TrusteeRoleCondition";
		public const string AdmTrusteeUserCondition = "adm-TrusteeUserCondition";
		public const string AdmTrusteeBusinessUnitCondition = "adm-TrusteeBusinessUnitCondition";
		public const string AdmActivityScopeItem = "adm-ActivityScopeItem";
		public const string AdmBusinessUnit = "adm-BusinessUnit";
		public const string AdmBusinessUnitQueries = "adm-BusinessUnitQueries";
		public const string AdmConditionedActionsContainer = "adm-ConditionedActionsContainer";
		public const string AdmRole = "adm-Role";
		public const string AdmCreateObjectAction = "adm-CreateObjectAction";
		public const string AdmDeleteObjectAction = "adm-DeleteObjectAction";
		public const string AdmActionLogInfo = "adm-ActionLogInfo";
		public const string AdmModificationLogInfo = "adm-ModificationLogInfo";
		public const string AdmGroup = "adm-Group";
		public const string AdmExtendingObject = "adm-ExtendingObject";
		public const string AdmExtendingGroup = "adm-ExtendingGroup";
		public const string AdmManagedDomainsContainer = "adm-ManagedDomainsContainer";
		public const string AdmManagedDomain = "adm-ManagedDomain";
		public const string AdmManagedDomainSyncRoot = "adm-ManagedDomainSyncRoot";
		public const string AdmManageableObject = "adm-ManageableObject";
		public const string AdmCancelOperationAction = "adm-CancelOperationAction";
		public const string AdmRolePermission = "adm-RolePermission";
		public const string AdmRoleAssignment = "adm-RoleAssignment";
		public const string AdmComparePropertyAction = "adm-ComparePropertyAction";
		public const string AdmApprovalRequest = "adm-ApprovalRequest";
		public const string AdmRequestApprovalAction = "adm-RequestApprovalAction";
		public const string AdmWebUISettings = "adm-WebUISettings";
	    public const string AdmProcessSearchResultsAction = "adm-ProcessSearchResultsAction";
		public const string AdmCreateHomeDirectoryAction = "adm-CreateHomeDirectoryAction";
		public const string AdmArchiveHomeDirectoryAction = "adm-ArchiveHomeDirectoryAction";
		public const string AdmDeleteHomeDirectoryAction = "adm-DeleteHomeDirectoryAction";
		public const string AdmMoveHomeDirectoryAction = "adm-MoveHomeDirectoryAction";
		public const string AdmShareHomeDirectoryAction = "adm-ShareHomeDirectoryAction";
		public const string AdmDeleteHomeDirectoryShareAction = "adm-DeleteHomeDirectoryShareAction";
		public const string AdmPropertyPattern = "adm-PropertyPattern";
		public const string AdmPropertyPatternItem = "adm-PropertyPatternItem";
		public const string AdmResetPasswordAction = "adm-ResetPasswordAction";
		public const string AdmChangePasswordAction = "adm-ChangePasswordAction";
		public const string AdmApprovalRequestInfoAction = "adm-ApprovalRequestInfoAction";
		public const string AdmSetExchangeMailParametersAction = "adm-SetExchangeMailParametersAction";
		public const string AdmMoveExchangeMailboxAction = "adm-MoveExchangeMailboxAction";
		public const string AdmExportExchangeMailboxAction = "adm-ExportExchangeMailboxAction";
		public const string AdmServiceSettings = "adm-ServiceSettings";
		public const string AdmConfigurationSetSettings = "adm-ConfigurationSetSettings";
		public const string AdmApprovalRequestContainer = "adm-ApprovalRequestContainer";
		public const string AdmPropertyPatternContainer = "adm-PropertyPatternContainer";
		public const string AdmBuiltinObjectContainer = "adm-BuiltinObjectContainer";
		public const string AdmRunScriptAction = "adm-RunScriptAction";
		public const string AdmConfigurationObjectContainer = "adm-ConfigurationObjectContainer";
		public const string AdmExchangeTaskAction = "adm-ExchangeTaskAction";
		public const string AdmMailboxEnabledCondition = "adm-MailboxEnabledCondition";
		public const string AdmMailEnabledCondition = "adm-MailEnabledCondition";
		public const string AdmSendMailNotificationAction = "adm-SendMailNotificationAction";

	    /// <summary>
	    /// Any code that references the constant below gets a compiler warning carrying this
	    /// message; since the attribute sets no error flag, the build still succeeds and the value
	    /// is unchanged.
	    /// </summary>
	    [Obsolete("Deprecated since Adaxes 2026.2.")]			
		public const string AdmMailboxStoragePropertyPatterntItem = "adm-MailboxStoragePropertyPatterntItem";

		public const string AdmUsernamePropertyPatternItem = "adm-UsernamePropertyPatternItem";
		public const string AdmCustomCommand = "adm-CustomCommand";
		public const string AdmCustomCommandAction = "adm-CustomCommandAction";
		public const string AdmUnmanagedAccountsHolder = "adm-UnmanagedAccountsHolder";
		public const string AdmPasswordSelfServicePolicyContainer = "adm-PasswordSelfServicePolicyContainer";
		public const string AdmSmsSettings = "adm-SmsSettings";
		public const string AdmPasswordSelfServicePolicy = "adm-PasswordSelfServicePolicy";
		public const string AdmPasswordSelfServiceStatistics = "adm-PasswordSelfServiceStatistics";
		public const string AdmSendSmsAction = "adm-SendSmsAction";
		public const string AdmCrossServiceSyncRoot = "adm-CrossServiceSyncRoot";
		public const string AdmSelfServiceClientSettings = "adm-SelfServiceClientSettings";
		public const string AdmSelfServiceClientEntraIdSync = "adm-SelfServiceClientEntraIdSync";
		public const string AdmScheduledTask = "adm-ScheduledTask";
		public const string AdmScheduledTaskAction = "adm-ScheduledTaskAction";
		public const string AdmScriptCondition = "adm-ScriptCondition";
		public const string AdmSetAccountOptionsAction = "adm-SetAccountOptionsAction";
		public const string AdmAccountOptionsCondition = "adm-AccountOptionsCondition";
		public const string AdmLyncEnableDisableAction = "adm-LyncEnableDisableAction";
		public const string AdmCloudServicesContainer = "adm-CloudServicesContainer";
		public const string AdmO365Container = "adm-O365Container";
		public const string AdmO365Tenant = "adm-O365Tenant";
		public const string AdmO365Sku = "adm-O365Sku";
		public const string AdmO365TenantStampTask = "adm-O365TenantStampTask";
		public const string AdmModifyO365AccountAction = "adm-ModifyO365AccountAction";
		public const string AdmO365LicenseCondition = "adm-O365LicenseCondition";
		public const string AdmReport = "adm-Report";
		public const string AdmReportCustomColumn = "adm-ReportCustomColumn";
		public const string AdmWebUIConfigurationContainer = "adm-WebUIConfigurationContainer";
		public const string AdmWebUITypeConfiguration = "adm-WebUITypeConfiguration";
		public const string AdmWebUICommonSignInConfiguration = "adm-WebUICommonSignInConfiguration";
		public const string AdmClientAppsContainer = "adm-ClientAppsContainer";
		public const string AdmClientApp = "adm-ClientApp";
		public const string AdmRestApiClientApp = "adm-RestApiClientApp";
		public const string AdmAdmcClientApp = "adm-AdmcClientApp";
		public const string AdmGenerateReportAction = "adm-GenerateReportAction";
		public const string AdmBuildReportOverviewAction = "adm-BuildReportOverviewAction";
		public const string AdmReportDocumentAction = "adm-ReportDocumentAction";
		public const string AdmReportCategoryContainer = "adm-ReportCategoryContainer";
		public const string AdmReportCategory = "adm-ReportCategory";
		public const string AdmReportOverview = "adm-ReportOverview";
		public const string AdmReportScheduledTask = "adm-ReportScheduledTask";
		public const string AdmReportsRootContainer = "adm-ReportsRootContainer";
		public const string AdmScheduledReportInfo = "adm-ScheduledReportInfo";
		public const string AdmRestoreDeletedObjectAction = "adm-RestoreDeletedObjectAction";
		public const string AdmPinnedReport = "adm-PinnedReport";
		public const string AdmPinnedReportContainer = "adm-PinnedReportContainer";
		public const string AdmSelfScheduleReportAction = "adm-SelfScheduleReportAction";
		public const string AdmConfigObjectWithId = "adm-ConfigObjectWithId";
		public const string AdmParameterOperatorValueCondition = "adm-ParameterOperatorValueCondition";
		public const string AdmCancelMeetingsAction = "adm-CancelMeetingsAction";
		public const string AdmConvertMailboxAction = "adm-ConvertMailboxAction";
		public const string AdmObjectExistsCondition = "adm-ObjectExistsCondition";
		public const string AdmSpecificObjectCondition = "adm-SpecificObjectCondition";
		public const string AdmBusinessUnitMembershipCondition = "adm-BusinessUnitMembershipCondition";
		public const string AdmMemberBusinessUnitMembershipCondition = "adm-MemberBusinessUnitMembershipCondition";
		public const string AdmMemberGroupMembershipCondition = "adm-MemberGroupMembershipCondition";
		public const string AdmMemberSpecificObjectCondition = "adm-MemberSpecificObjectCondition";
		public const string AdmServiceMonitoringData = "adm-ServiceMonitoringData";
		public const string AdmTrusteeOwnerCondition = "adm-TrusteeOwnerCondition";
		public const string AdmDestinationLocationCondition = "adm-DestinationLocationCondition";
		public const string AdmManagedDomainBackup = "adm-ManagedDomainBackup";
		public const string AdmSyncPendingPropertiesObject = "adm-SyncPendingPropertiesObject";
		public const string AdmAccountTokenContainer = "adm-AccountTokenContainer";
		public const string AdmAccountToken = "adm-AccountToken";
		public const string AdmAzureTop = "adm-AzureTop";
		public const string AdmAzureSyncedObject = "adm-AzureSyncedObject";
		public const string AdmAzureSyncedUser = "adm-AzureSyncedUser";
		public const string AdmAzureSyncedGroup = "adm-AzureSyncedGroup";
		public const string AdmAzureDomainDns = "adm-AzureDomainDns";
		public const string AdmAzureOrganizationalUnit = "adm-AzureOrganizationalUnit";
		public const string AdmAzureDeletedObjectContainer = "adm-AzureDeletedObjectContainer";
		public const string AdmAzureSyncSchemaUpdateContainer = "adm-AzureSyncSchemaUpdateContainer";
		public const string AdmAzureSyncSchemaUpdate = "adm-AzureSyncSchemaUpdate";
		/// <summary>
		/// These five mailbox names make up ArtificialMailboxTypes. Room, equipment and linked
		/// mailboxes are also in GroupMemberTypes; public folder and system mailboxes are not, so a
		/// membership check rejects those two.
		/// </summary>
		public const string AdmRoomMailbox = "adm-RoomMailbox";
		public const string AdmEquipmentMailbox = "adm-EquipmentMailbox";
		public const string AdmLinkedMailbox = "adm-LinkedMailbox";
		public const string AdmPublicFolderMailbox = "adm-PublicFolderMailbox";
		public const string AdmSystemMailbox = "adm-SystemMailbox";
		public const string AdmMemberAttributeOperatorValueCondition = "adm-MemberAttributeOperatorValueCondition";
		public const string AdmDirectoryTypeCondition = "adm-DirectoryTypeCondition";
		public const string AdmUnlockAccountAction = "adm-UnlockAccountAction";
		public const string AdmMailSettingsContainer = "adm-MailSettingsContainer";
		public const string AdmKeyInfoContainer = "adm-KeyInfoContainer";
		public const string AdmKeyInfo = "adm-KeyInfo";
		public const string AdmEncryptedData = "adm-EncryptedData";
		public const string AdmAuthTicketIdInvalidation = "adm-AuthTicketIdInvalidation";
		public const string AdmAuthTicketCustomInvalidation = "adm-AuthTicketCustomInvalidation";
		public const string AdmAuthTicketInvalidationContainer = "adm-AuthTicketInvalidationContainer";
		public const string AdmPostponedOperation = "adm-PostponedOperation";
		public const string AdmRevokeM365SignInSessionsAction = "adm-RevokeM365SignInSessionsAction";
		public const string AdmResetMfaAction = "adm-ResetMfaAction";
		public const string AdmHasM365AccountCondition = "adm-HasM365AccountCondition";

		/// <summary>
		/// The collection initializer calls Add once per constant when the type is first
		/// initialized, with an OrdinalIgnoreCase comparer, so Contains("ADM-ROOMMAILBOX") returns
		/// true. The readonly modifier fixes only the reference; the set object itself is one
		/// shared instance whose contents every caller sees.
		/// </summary>
		public static readonly HashSet<string> ArtificialMailboxTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			AdmRoomMailbox,
			AdmEquipmentMailbox,
			AdmLinkedMailbox,
			AdmPublicFolderMailbox,
			AdmSystemMailbox
		};

		/// <summary>
		/// Exposed through the ISet&lt;string&gt; interface instead of HashSet, but the underlying
		/// object is still the HashSet created here, so lookups keep its ignore-case comparer:
		/// Contains("msds-groupmanagedserviceaccount") returns true.
		/// </summary>
		public static readonly ISet<string> ServiceAccountTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			MsDsManagedServiceAccount,
			MsDsGroupManagedServiceAccount,
			MsDsDelegatedManagedServiceAccount
		};

		/// <summary>
		/// Ten entries: user, group, computer, contact, three adm- mailbox kinds and the three msDS
		/// service account kinds. Contains("CONTACT") is true and Contains("person") is false. The
		/// initializers use only const strings, so the order of the static fields has no effect on
		/// their values. A repeated name in the list would make that Add return false without an
		/// error, leaving the count lower.
		/// </summary>
		public static readonly HashSet<string> GroupMemberTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			User,
			Group,
			Computer,
			Contact,
			AdmLinkedMailbox,
			AdmRoomMailbox,
			AdmEquipmentMailbox,
			MsDsManagedServiceAccount,
			MsDsGroupManagedServiceAccount,
			MsDsDelegatedManagedServiceAccount
		};
	}
}
