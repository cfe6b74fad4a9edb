/*
 * Assigns a fixed numeric ID to each log message the services can emit and, in Initialize,
 * registers those IDs with the logger. The constants fall into blocks of one hundred, from 1000 up
 * to 2800, plus 2999 for a general unhandled-exception message. Initialize builds one
 * LogMessageDef per entry, holding the ID, its message text and a MessageType severity. It passes
 * the whole array to Logger.RegisterMessages in a single call. This class gives these IDs text and
 * severity only through that call. The aliases bind Strings, AdsiStrings and Microsoft365Strings
 * to the classes in Daldalio.Adaxes.Resources, even though Daldalio.Adaxes.Adsi.Resources is also
 * imported.
 */
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Strings = Daldalio.Adaxes.Resources.Strings;
using AdsiStrings = Daldalio.Adaxes.Resources.AdsiStrings;
using Microsoft365Strings = Daldalio.Adaxes.Resources.Microsoft365Strings;

namespace Daldalio.Adaxes.Utils.SystemLog;

/// <summary>
/// Registers all log messages with unique IDs, emitted by Adaxes services.
/// </summary>
internal static class LogMessagesService
{
    /// <summary>
    /// Unhandled exception occurred.
    /// </summary>
    public const string UnhandledException = "Unhandled exception occurred.";
    /// <summary>
    /// Start of the 1000 block, whose IDs run from 1000 through 1017, so the next free number here
    /// is 1018. Each block stays under one hundred entries, so a new ID can be added without
    /// reaching the next block. These are const fields, so the compiler copies each value into
    /// every place that uses it. Renumbering one therefore changes the ID written for that event,
    /// not just a name.
    /// </summary>
    public const int ErrorCantInitializeManagedDomain = 1000;
    /// <summary>
    /// Initialize registers this ID with Warning severity. The Error prefix in a constant's name
    /// does not decide how the message is classified; the MessageType passed beside it in the array
    /// does. Check the array entry, not the name, before relying on a message's severity.
    /// </summary>
    public const int ErrorGlobalUniversalGroupProperty = 1001;
    public const int ErrorFailedToUpdateRuleBasedGroup = 1002;
    /// <summary>
    /// One of two IDs in the 1000 block registered as Information; the other is 1009. Its text
    /// comes from Strings.ScheduledTaskDeletedTemplate.
    /// </summary>
    public const int ScheduledTaskDeleted = 1003;
    /// <summary>
    /// Registered as a Warning, next to the error entries 1005 to 1007 that Initialize also takes
    /// from the Strings resource class.
    /// </summary>
    public const int WarningScheduledTasksWereTerminated = 1004;
    public const int ErrorExecuteTaskForObj = 1005;
    public const int ErrorRecoverExecutionStatus = 1006;
    public const int ErrorRecoverExecutionStatusRuleBasedGroups = 1007;
    /// <summary>
    /// The IDs 1008 to 1010 take their text from AdsiStrings, which the alias at the top fixes to
    /// the Daldalio.Adaxes.Resources class.
    /// </summary>
    public const int ErrorProtectFromDeletion = 1008;
    public const int InfoExtendingObjectsMerged = 1009;
    /// <summary>
    /// Registered as a Warning, although its neighbour 1009 is Information and its name starts with
    /// Error. The resource property it uses, AdsiStrings.ErrorExtendingObjextsMergeTemplate, must
    /// be spelled exactly as the array shows.
    /// </summary>
    public const int ErrorExtendingObjectsMerge = 1010;
    /// <summary>
    /// Registered as an Error with Strings.IncorrectGeneratePasswordParamLength. Unlike most of its
    /// neighbours, the property name carries no Template suffix.
    /// </summary>
    public const int IncorrectGeneratePasswordParamLength = 1011;
    public const int ErrorUpdateGlobalSchema = 1012;
    public const int ErrorUpdateManagedDomainCache = 1013;
    public const int ErrorUpdatePartitionCache = 1014;
    public const int ErrorFetchAdaxesCustomAttributes = 1015;
    /// <summary>
    /// From this entry on, the array lines carry no trailing ID comment, unlike the entries for
    /// 1000 through 1015. The constant name is then the only link between an array line and its
    /// number, so search by the constant when tracing an ID to its text.
    /// </summary>
    public const int ErrorSavingLastKnownGoodManagedDomainInfo = 1016;
    /// <summary>
    /// Forms a pair with 1016, one ID for saving and one for loading. Both take their text from
    /// ConfigurationStrings with Error severity, so the log shows which direction failed.
    /// </summary>
    public const int ErrorLoadingLastKnownGoodManagedDomainInfo = 1017;
    /// <summary>
    /// Start of the 1100 block, whose IDs run from 1100 through 1124, so the next free number is
    /// 1125. Its text comes from six resource classes: ConfigurationStrings, Strings,
    /// ManagementStrings, AdsiStrings, LoggingStrings and ServerInfoStrings.
    /// </summary>
    public const int ErrorValidateDomainServiceAccount = 1100;
    public const int ErrorCreateOrUpdateScpDomain = 1101;
    public const int ErrorDeleteScpDomain = 1102;
    /// <summary>
    /// The IDs 1101 to 1104 come in create-or-update, delete, update and remove forms. 1101 to 1103
    /// take their text from ConfigurationStrings, while 1104 takes it from Strings.
    /// </summary>
    public const int ErrorUpdateScpCurrentComputer = 1103;
    public const int ErrorRemoveScpCurrentComputer = 1104;
    public const int ErrorPublishSelfServiceClientSettingsViaScp = 1105;
    public const int ErrorNetShareGetInfo = 1106;
    /// <summary>
    /// One of four Warnings in the 1100 block; the others are 1119, 1123 and 1124. The rest of the
    /// block is registered as Error.
    /// </summary>
    public const int WarningNotEnoughPermToAccessCurrentHomeDirectory = 1107;
    /// <summary>
    /// 1108 and 1109 are separate IDs with separate templates, one for creating the directory and
    /// one for moving it. A caller must pick the one that matches the operation that stopped.
    /// </summary>
    public const int ErrorCantCreateHomeDirectoryAttributeNotSpecified = 1108;
    public const int ErrorCantMoveHomeDirectoryAttributeNotSpecified = 1109;
    public const int ErrorFailedToMoveFile = 1110;
    /// <summary>
    /// Kept apart from 1110 so that a failure on one file and a failure listing several files have
    /// different IDs and templates. Both templates come from AdsiStrings.
    /// </summary>
    public const int ErrorFailedToMoveFollowingFiles = 1111;
    public const int ErrorDeleteDirectory = 1112;
    public const int ErrorCalculatePwdExpireDate = 1113;
    public const int ErrorGetEffectivePasswordPolicy = 1114;
    public const int ErrorGetDomainPasswordPolicy = 1115;
    public const int ErrorCalculateIsRecycleBinEnabled = 1116;
    public const int ErrorGetForestTrustedRelationship = 1117;
    public const int ErrorObjectDomainNotUpdate = 1118;
    /// <summary>
    /// Registered with LoggingStrings.Warnings, the same text that Initialize gives ID 1610. Only
    /// the ID tells these two events apart in the log, so the two numbers must not be merged.
    /// </summary>
    public const int WarningBuildServiceDirectorySchema = 1119;
    public const int ErrorFailedToUpdateSchemaInformation = 1120;
    public const int ErrorUpdateDirectoryServerInfoCache = 1121;
    public const int ErrorUpdateLdapConnectionPoolCache = 1122;
    /// <summary>
    /// Registered as a Warning with ServerInfoStrings.ErrorCantLoadQueryPoliciesTemplate, despite
    /// the Error prefix in both names.
    /// </summary>
    public const int ErrorCantLoadQueryPolicies = 1123;
    /// <summary>
    /// Last ID of the 1100 block. A new entry for this area would take 1125.
    /// </summary>
    public const int WarningVlvSearchFailed = 1124;
    /// <summary>
    /// Start of the 1200 block, whose IDs run from 1200 through 1214, so the next free number is
    /// 1215. 1200 and 1201 take their text from AdsiStrings, 1209 from Strings, and the rest from
    /// DirectoryStrings.
    /// </summary>
    public const int ErrorCreateUserAzureAD = 1200;
    public const int ErrorCreateGroupAzureAD = 1201;
    public const int ErrorDeleteSyncedUser = 1202;
    public const int ErrorDeleteSyncedGroup = 1203;
    public const int WarnCacheNotUpdated = 1204;
    public const int AzureAdObjectCacheUpdated = 1205;
    public const int ErrorUpdateAzureADObjectCache = 1206;
    /// <summary>
    /// 1207 and 1208 are a Warning pair with separate DirectoryStrings templates, one for the other
    /// server version and one for this one. Their order in the array matches their numbers.
    /// </summary>
    public const int WarnCacheCanBeUpdatedOtherSrvVersion = 1207;
    public const int WarnCacheCanBeUpdatedThisSrvVersion = 1208;
    /// <summary>
    /// The constant holds ID 1209 and is registered as an Error with
    /// Strings.DeletedObjectsCleanupLogMessageErrors. It is the only entry in the block whose text
    /// does not come from DirectoryStrings or AdsiStrings.
    /// </summary>
    public const int DeletedObjectsCleanupLogMessageErrors = 1209;
    public const int ErrorSyncResourceCapacityToBackend = 1210;
    /// <summary>
    /// Registered with Error severity and DirectoryStrings.SyncStopped, whose property name has no
    /// Template suffix.
    /// </summary>
    public const int SyncStopped = 1211;
    /// <summary>
    /// 1212 to 1214 cover backup, restore and deletion of configuration data. Each has its own ID
    /// and its own DirectoryStrings text, and all three are registered as Error.
    /// </summary>
    public const int ErrorBackupConfiguration = 1212;
    public const int ErrorRestoreConfiguration = 1213;
    public const int ErrorDeleteConfigurationData = 1214;
    /// <summary>
    /// Start of the 1300 block, whose IDs run from 1300 through 1320, so the next free number is
    /// 1321. Initialize registers every ID in this block with Error severity.
    /// </summary>
    public const int ErrorUpdateManagedDomainExtraDataCache = 1300;
    public const int ErrorUpdateTenantInfo = 1301;
    public const int ErrorUpdateTenantData = 1302;
    /// <summary>
    /// The extra space before the value has no effect; the ID is 1303, which follows 1301 and 1302
    /// in the Microsoft365Strings group.
    /// </summary>
    public const int ErrorRefreshO365TenantCache =  1303;
    /// <summary>
    /// 1304 to 1306 separate credential added, changed and deleted. They take their text from
    /// Strings, while the neighbouring IDs 1301 to 1303 and 1307 use Microsoft365Strings.
    /// </summary>
    public const int ErrorHandleCredentialAdded = 1304;
    public const int ErrorHandleCredentialChanged = 1305;
    public const int ErrorHandleCredentialDeleted = 1306;
    /// <summary>
    /// Registered with Microsoft365Strings.ErrorSaveImmutableIDTemplate. The casing of the constant
    /// name and of the resource property differ, so a search for one name will not find the other.
    /// </summary>
    public const int ErrorSaveImmutableId = 1307;
    public const int ErrorToDetermineWhetherExchangeInstalled = 1308;
    public const int ErrorDetermineHasHybridConfiguration = 1309;
    public const int ErrorSortExchangeServers = 1310;
    /// <summary>
    /// 1309 to 1317 take their text from AdsiStrings. Several of them, such as 1311 and 1312, use
    /// Template properties, while 1309, 1314 and 1315 use plain ones.
    /// </summary>
    public const int ErrorExecuteExchangeOperation = 1311;
    public const int ErrorSyncSendAsPermission = 1312;
    public const int ErrorChangesToMailboxWereNotSync = 1313;
    public const int ErrorInitExchangeConfigurationCache = 1314;
    public const int ErrorReloadExchangeConfigCache = 1315;
    public const int ErrorInstallModule = 1316;
    public const int ErrorEstablishRemotePowerShell = 1317;
    /// <summary>
    /// 1318 to 1320 go back to Strings for their text. They end the 1300 block at 1320.
    /// </summary>
    public const int ErrorFindAdminGroupOfExchangeServer = 1318;
    public const int ErrorGetLegacyExchangeDnOfAdminGroup = 1319;
    public const int ErrorGetUnusedLegacyExchangeDn = 1320;
    /// <summary>
    /// Start of the 1400 block, whose IDs run from 1400 through 1407, so the next free number is
    /// 1408. Every entry here takes its text from PasswordSelfServiceStrings. This first ID is
    /// registered as a Warning.
    /// </summary>
    public const int EnrollInvitationNotSendNoEmail = 1400;
    public const int ErrorSendPwdResetNotification = 1401;
    /// <summary>
    /// 1402 to 1405 are all registered as Warnings, and 1406 as Information, so only 1401 and 1407
    /// in this block are Errors.
    /// </summary>
    public const int WarningsResolvePssEnrollmentInvitationValueReferences = 1402;
    public const int WarningSendResetPwdNotification = 1403;
    public const int WarningsSmsSendOccurred = 1404;
    public const int WarningsEmailVerificationCodeSendOccurred = 1405;
    /// <summary>
    /// The ID name is used as it stands. It is registered as Information with
    /// PasswordSelfServiceStrings.EntraSyncronizationCompleteMessage, the only Message-suffixed
    /// property in the block.
    /// </summary>
    public const int EntraSyncronizationComplete = 1406;
    public const int ErrorAddObjectToPssReport = 1407;
    /// <summary>
    /// Start of the 1500 block, whose IDs run from 1500 through 1511, so the next free number is
    /// 1512. 1500 to 1507 use AccessControlStrings, 1508 and 1509 use Strings, and 1510 and 1511
    /// use AdsiStrings. This first ID is registered as a Warning despite its Error prefix.
    /// </summary>
    public const int ErrorAccessTokenDomainGroups = 1500;
    public const int ErrorAuthFailedInvalidIdToken = 1501;
    public const int ErrorSaveAuthTicketInvalidation = 1502;
    public const int ErrorDeleteOutdatedAuthTicketInvalidations = 1503;
    public const int ErrorUpdateCacheAuthTicketInvalidations = 1504;
    public const int ErrorUpdateAccessTokenCache = 1505;
    public const int ErrorDeleteExpiredAccountTokens = 1506;
    public const int ErrorRefreshRolesCache = 1507;
    public const int ErrorFailedToCreateClientContextForUser = 1508;
    public const int ErrorMaintainScopeCache = 1509;
    /// <summary>
    /// 1510 and 1511 are a pair for a custom command that is being deleted, with text from
    /// AdsiStrings. IDs 1902 and 1903 follow the same two-step pattern for report categories.
    /// </summary>
    public const int ErrorCantGetCustomCommandIdOnDeletion = 1510;
    public const int ErrorDeleteCustomCommandPermissions = 1511;
    /// <summary>
    /// Start of the 1600 block, whose IDs run from 1600 through 1612, so the next free number is
    /// 1613. Most of its text comes from Strings; 1610 uses LoggingStrings and 1612 uses
    /// BackendStrings.
    /// </summary>
    public const int ErrorProcessApprovalRequest = 1600;
    public const int ApprovalRequestMaintenancePendingWarning = 1601;
    public const int ErrorCheckPendingApprovalRequestCount = 1602;
    /// <summary>
    /// 1603 to 1608 alternate. Each failed-send Error (1603, 1605, 1607) is followed by a Warning
    /// for a missing email address (1604, 1606, 1608). Initialize registers those three Warnings
    /// even though their names start with Error.
    /// </summary>
    public const int ErrorFailedToSendApprovalRequestNotificationTo = 1603;
    public const int ErrorEmailForApproverIsNotSpecified = 1604;
    public const int ErrorFailedToSendApprovalRequestProcessedNotification = 1605;
    public const int ErrorEmailForApprovalRequestorIsNotSpecified = 1606;
    public const int ErrorFailedToSendApprovalRequestFailedNotification = 1607;
    public const int ErrorEmailForRequestorOfFailedOperationIsNotSpecified = 1608;
    public const int ErrorFailedToSendApprovalInvitation = 1609;
    /// <summary>
    /// Shares LoggingStrings.Warnings with ID 1119. The two events reach the log with identical
    /// text and differ only in their number.
    /// </summary>
    public const int WarningApprovalRequestNotificationValueReferences = 1610;
    public const int ErrorUpdateDescriptionOfOperationToApprove = 1611;
    /// <summary>
    /// The only Information entry in the 1600 block. Its text comes from
    /// BackendStrings.DefaultApprovalNotificationSettingsApplied.
    /// </summary>
    public const int DefaultApprovalNotificationSettingsApplied = 1612;
    /// <summary>
    /// Start of the 1700 block, whose IDs run from 1700 through 1713, so the next free number is
    /// 1714. Every entry in this block takes its text from LoggingStrings.
    /// </summary>
    public const int ErrorSaveLogRecordsExternalDb = 1700;
    public const int ErrorFailedToLogOperationToDb = 1701;
    public const int ErrorOccuredWhilePreparingToLogLastOperationsDb = 1702;
    public const int ErrorFailedToInsertLogRecordsIntoDatabase = 1703;
    /// <summary>
    /// The only Warning in the 1700 block; the other thirteen IDs here are registered as Error.
    /// </summary>
    public const int ExecutionLogExceedSizeWarn = 1704;
    public const int ErrorEnsureDbStructureIsCorrect = 1705;
    public const int ErrorUpdateReplicationGroupInfo = 1706;
    public const int ErrorDisposeConnection = 1707;
    public const int ErrorSendLogErrorReport = 1708;
    public const int ErrorSendToSyslog = 1709;
    public const int ErrorUpdateLanguageSettings = 1710;
    public const int ErrorUpdateLogSettings = 1711;
    public const int ErrorTruncateDatabase = 1712;
    public const int ErrorRemovePasswordFromLogDb = 1713;
    /// <summary>
    /// The 1800 block has four IDs, 1800 to 1803, so the next free number is 1804. 1800 and 1801
    /// use Strings, and 1802 and 1803 use ManagementStrings.
    /// </summary>
    public const int ErrorFailedToSendSmsTo = 1800;
    public const int SendSmsWarningsEventLog = 1801;
    /// <summary>
    /// Registered as Information, not as a Warning or Error, with
    /// ManagementStrings.LogMessageSendSmsResponseTemplate. The next ID, 1803, is the Error for
    /// parsing that response.
    /// </summary>
    public const int LogMessageSendSmsResponse = 1802;
    public const int ErrorParseSendSmsResponse = 1803;
    /// <summary>
    /// The 1900 block has four IDs, 1900 to 1903. 1900 and 1901 use ReportStrings, and 1902 and
    /// 1903 use AdsiStrings, matching the shape of 1510 and 1511.
    /// </summary>
    public const int ErrorGenerateReportByScheduledTask = 1900;
    public const int ErrorFailedToLoadPinnedReport = 1901;
    public const int ErrorCantGetReportCategoryIdOnDeletion = 1902;
    public const int ErrorDeleteReportCategoryPermissions = 1903;
    /// <summary>
    /// Start of the 2000 block, whose IDs run from 2000 through 2017, so the next free number is
    /// 2018. Initialize registers every ID in this block as Error.
    /// </summary>
    public const int ErrorCreateSecurityRole = 2000;
    public const int ErrorCreatePropertyPattern = 2001;
    public const int ErrorCreateBusinessRule = 2002;
    public const int ErrorCreateCustomCommand = 2003;
    public const int ErrorCreateScheduledTask = 2004;
    public const int ErrorCreateReport = 2005;
    public const int ErrorCreateReportCategory = 2006;
    /// <summary>
    /// 2005 to 2007 and 2013 to 2014 take their text from ReportStrings. The surrounding creation
    /// IDs use BuiltinConfigStrings.
    /// </summary>
    public const int ErrorCreateReportOverview = 2007;
    public const int ErrorCreateBuiltinContainerForSecurityRoles = 2008;
    public const int ErrorCreateBuiltinContainerForPropertyPatterns = 2009;
    public const int ErrorCreateBuiltinContainerForBusinessRules = 2010;
    public const int ErrorCreateBuiltinContainerForCustomCommands = 2011;
    public const int ErrorCreateBuiltinContainerForScheduledTasks = 2012;
    public const int ErrorCreateReportContainer = 2013;
    public const int ErrorCreateReportSchedule = 2014;
    /// <summary>
    /// Registered with Strings.ErrorFailedToCreateContainerTemplate, a general container message,
    /// instead of a ReportStrings template like 2013 and 2014.
    /// </summary>
    public const int ErrorCreateReportCategoryContainer = 2015;
    public const int ErrorCreateWebUiType = 2016;
    /// <summary>
    /// Last ID of the 2000 block, taking its text from
    /// BuiltinConfigStrings.ErrorDeleteConfigObjectTemplate.
    /// </summary>
    public const int ErrorDeleteConfigObject = 2017;
    /// <summary>
    /// Start of the 2100 block, whose IDs run from 2100 through 2125, so the next free number is
    /// 2126. Every entry in this block takes its text from Strings.
    /// </summary>
    public const int ErrorCommandFailedToExecute = 2100;
    /// <summary>
    /// Despite its Template suffix, this constant holds the numeric ID 2101. The text comes from
    /// the Strings property of the same name, and the ID is registered as Information.
    /// </summary>
    public const int AsyncCommandExecutedLogMsgTemplate = 2101;
    public const int CheckConditionWarningEventLog = 2102;
    /// <summary>
    /// 2103 to 2105 give the same failure its own ID for business rules, custom commands and
    /// scheduled tasks. Each has a separate Strings template.
    /// </summary>
    public const int ErrorCantExecuteBusinessRuleActionNoSuchObject = 2103;
    public const int ErrorCantExecuteCustomCommandActionNoSuchObject = 2104;
    public const int ErrorCantExecuteScheduledTaskActionNoSuchObject = 2105;
    public const int ErrorInterruptedCommandExecutionReport = 2106;
    public const int ErrorUnhandledExceptionThrownWhileProcessingCommand = 2107;
    /// <summary>
    /// Separate from 2107 so that a failure while a command is processed and a failure in the queue
    /// have different IDs. Both are registered as Error.
    /// </summary>
    public const int ErrorUnhandledExceptionThrownWhileProcessingCommandInQueue = 2108;
    public const int ExtProgramOutputLogMessage = 2109;
    /// <summary>
    /// 2109 and 2110 are both Information, one for program output and one for the empty case. The
    /// caller chooses which ID to log, since the registration only maps each ID to its template.
    /// </summary>
    public const int ExtProgramOutputLogMessageEmpty = 2110;
    public const int PowershellScriptOutputLogMessage = 2111;
    /// <summary>
    /// Registered as Information, the same severity as the output messages 2109 to 2111 next to it.
    /// </summary>
    public const int PsScriptExecutionTookLongerAndTerminatedNoOutput = 2112;
    public const int ErrorFailedToRecoverCommandQueueCommands = 2113;
    public const int ErrorFailedToExecuteRecoveredQueueCommands = 2114;
    /// <summary>
    /// 2115 and 2116 are the Information entries for restore and backup. Their Strings properties
    /// drop the Info prefix, for example Strings.PendingOperationHaveBeenRestored.
    /// </summary>
    public const int InfoPendingOperationHaveBeenRestored = 2115;
    public const int InfoPendingOperationHaveBeenBackedUp = 2116;
    public const int ErrorBackupPendingOperations = 2117;
    /// <summary>
    /// Registered with Strings.ErrorCommandDeserializationActionLogMessageWithXmlTemplate as an
    /// Error.
    /// </summary>
    public const int ErrorCommandDeserializationActionLogMessageWithXml = 2118;
    public const int ErrorLoadDelayedCommand = 2119;
    /// <summary>
    /// 2120 and 2121 are the only Warnings from 2113 to 2125.
    /// </summary>
    public const int WarningProcessorSetIncorrectCommandState = 2120;
    public const int WarningProcessorSetIncorrectExecutionStage = 2121;
    /// <summary>
    /// Registered with the Strings property ErrorCmmandProcessorThrewExceptionTemplate. The
    /// property name is spelled differently from this constant, which matters when searching by
    /// name.
    /// </summary>
    public const int ErrorCommandProcessorThrewException = 2122;
    public const int ErrorRestorePendingOperations = 2123;
    public const int WarningInvalidLastProcessorsOrderAttribute = 2124;
    /// <summary>
    /// The Template suffix belongs to the constant's name; its value is the ID 2125, the last one
    /// in the 2100 block.
    /// </summary>
    public const int ErrorCommandQuitHandlerThrownExceptionTemplate = 2125;
    /// <summary>
    /// Start of the 2200 block, whose IDs run from 2200 through 2213, so the next free number is
    /// 2214. 2200 to 2208 repeat a group of three: a Warning, an action Error and a condition
    /// Error. The groups start at 2200 for rules, 2203 for custom commands and 2206 for scheduled
    /// tasks.
    /// </summary>
    public const int WarningResolveValueRefsInRuleAction = 2200;
    public const int ErrorProcessActionValRefsLogger = 2201;
    public const int ErrorProcessConditionValRefsLogger = 2202;
    public const int WarningResolveValueRefsInCmdAction = 2203;
    public const int ErrorProcessCustomCommandActionValRefsLogger = 2204;
    public const int ErrorProcessCustomCommandConditionValRefsLogger = 2205;
    /// <summary>
    /// Third group of three. The offset from 2206 picks the kind: 2206 is the Warning, 2207 the
    /// action Error and 2208 the condition Error.
    /// </summary>
    public const int WarningResolveValueRefsInScheduledTask = 2206;
    public const int ErrorProcessScheduledTaskActionValRefsLogger = 2207;
    public const int ErrorProcessScheduledTaskConditionValRefsLogger = 2208;
    /// <summary>
    /// The only ID in the 2200 block outside the three-part groups and the property pattern
    /// entries. It is registered as an Error with Strings.ErrorFailedToProcessValRefsTemplate.
    /// </summary>
    public const int ErrorFailedToProcessValRefs = 2209;
    /// <summary>
    /// 2210 to 2213 give singular and plural forms their own IDs and PropertyPatternsStrings
    /// templates. All four are registered as Warnings despite their Error prefix.
    /// </summary>
    public const int ErrorInvalidReferenceInPropertyPattern = 2210;
    public const int ErrorInvalidReferencesInPropertyPattern = 2211;
    public const int ErrorCyclicalReferenceInPropertyPattern = 2212;
    public const int ErrorCyclicalReferencesInPropertyPattern = 2213;
    /// <summary>
    /// Start of the 2300 block, whose IDs run from 2300 through 2330, so the next free number is
    /// 2331. With thirty-one entries it is the largest block.
    /// </summary>
    public const int ErrorCantCreateRestApiConfig = 2300;
    public const int ErrorCantCreateAdmcSettings = 2301;
    /// <summary>
    /// 2302 to 2305 are Information entries for settings objects and containers. 2302 and 2303 take
    /// their text from BackendStrings, and 2304 and 2305 from Strings.
    /// </summary>
    public const int InfoServiceSettingsObjCreated = 2302;
    public const int InfoConfigurationSetSettingsObjectWasCreated = 2303;
    public const int InfoContainerWasCreated = 2304;
    public const int ContainerWasRemoved = 2305;
    public const int ErrorRegisterDefaultAdminDomain = 2306;
    public const int ErrorRegisterWebUI = 2307;
    public const int ErrorFailedVerifyAdaxesServiceVersion = 2308;
    public const int ErrorUpdateMaxVersionInConfigSet = 2309;
    /// <summary>
    /// Registered as a Warning with Strings.LegacyAdaxesServiceNotifyTeamplate. That property name
    /// must stay spelled as the array shows.
    /// </summary>
    public const int LegacyAdaxesServiceNotify = 2310;
    public const int ErrorLoadLocalConfigurationData = 2311;
    public const int ErrorSaveLocalConfigurationData = 2312;
    /// <summary>
    /// 2313 and 2314 are registered as Information, not as Warnings.
    /// </summary>
    public const int BackendSchemaIsOutOfDate = 2313;
    public const int DirectorySchemaIsOutOfDate = 2314;
    public const int InfoTombstoneLifetimeHasBeenChanged = 2315;
    public const int ErrorChangeTombstoneLifetime = 2316;
    public const int ErrorAddingServiceAdminToConfigurationSet = 2317;
    public const int InfoLocalPartitionCreated = 2318;
    /// <summary>
    /// 2319 to 2321 are three Warnings for one failed creation, each with its own BackendStrings
    /// template. 2318 before them is the Information entry for success.
    /// </summary>
    public const int WarningErrorCreateLocalPartitionUnavailable = 2319;
    public const int WarningErrorCreateLocalPartitionUntrusted = 2320;
    public const int WarningErrorCreateLocalPartitionUnknown = 2321;
    /// <summary>
    /// 2322 to 2325 pair a success Information entry with a failure Error entry, twice in a row.
    /// All four take their text from Strings.
    /// </summary>
    public const int LocalPartitionWasDeleted = 2322;
    public const int FailedDeleteLocalPartition = 2323;
    public const int AdamWasUninstalled = 2324;
    public const int ErrorRemoveAdam = 2325;
    public const int WarningInstanceRemoveConfSet = 2326;
    /// <summary>
    /// Registered with BackendStrings.ErrorVerifyRoleOwnerTemplate. The resource name lacks part of
    /// this constant's name, so trace it by the constant.
    /// </summary>
    public const int ErrorVerifyFsmoRoleOwner = 2327;
    public const int InfoServerRoleMayBeRemoved = 2328;
    public const int InfoRoleTransferred = 2329;
    public const int ErrorTransferRole = 2330;
    /// <summary>
    /// Start of the 2400 block, whose IDs run from 2400 through 2412, so the next free number is
    /// 2413. Every entry here takes its text from ManagementStrings. 2400 and 2401 are singular and
    /// plural forms with separate templates.
    /// </summary>
    public const int ErrorPublishMasterKeyForAdaxesService = 2400;
    public const int ErrorPublishMasterKeyForAdaxesServices = 2401;
    public const int ErrorObtainMasterKeyNoServicesToAuthorize = 2402;
    public const int ErrorRenewReplicableSecureStorageMasterKey = 2403;
    public const int ErrorSearchUnusedMasterKeys = 2404;
    public const int ErrorDeleteMasterKeyForAdaxesService = 2405;
    /// <summary>
    /// 2406 lists the multi-server form before the single-server one. The Warning pair 2408 and
    /// 2409 lists single before multi, so the numbers do not line up by position.
    /// </summary>
    public const int ErrorDecryptMasterKeyMultiServer = 2406;
    public const int ErrorDecryptMasterKeySingleServer = 2407;
    public const int WarningMasterKeyNotUpdatedSingle = 2408;
    public const int WarningMasterKeyNotUpdatedMulti = 2409;
    public const int ErrorCantGetDataFromSecureStorage = 2410;
    public const int ErrorUpdateDataInSecureStorage = 2411;
    /// <summary>
    /// The only Information entry in the 2400 block. Its ManagementStrings property keeps the Info
    /// prefix, unlike most Information entries elsewhere.
    /// </summary>
    public const int InfoSecureStorageResetOnRequest = 2412;
    /// <summary>
    /// Start of the 2500 block, whose IDs run from 2500 through 2524, so the next free number is
    /// 2525.
    /// </summary>
    public const int ErrorServiceInitialization = 2500;
    public const int ErrorServiceTerminatedWithError = 2501;
    public const int ErrorCantFindWebUI = 2502;
    public const int ErrorRetrieveWebUIInfo = 2503;
    public const int ErrorFaildUpdateServiceAdminCache = 2504;
    public const int ErrorFetchUnmanagedUserAccounts = 2505;
    public const int ErrorRefreshUnmanagedAccountCache = 2506;
    public const int ErrorReloadConfigParamCache = 2507;
    /// <summary>
    /// Like 2510 and 2511, this constant ends in Template but holds a plain ID, here 2508. The
    /// Template-named text is the ManagementStrings property passed beside it.
    /// </summary>
    public const int ErrorParseConfigurationParameterTemplate = 2508;
    public const int ErrorOpenPowerShellTraceFile = 2509;
    public const int InitFileParameterMoreOneTemplate = 2510;
    public const int ErrorParameterNotValidCultureTemplate = 2511;
    public const int ErrorReadAdaxesServiceMonitoringData = 2512;
    public const int ErrorPublishAdaxesServiceMonitoringData = 2513;
    public const int ErrorFailedToMigratePropertyPatterns = 2514;
    /// <summary>
    /// The only Warning in the 2500 block apart from 2517.
    /// </summary>
    public const int WarningControlCodeNotNone = 2515;
    /// <summary>
    /// 2516 is the only entry that uses PerformanceCountersStrings, and 2517 the only one that uses
    /// RemotingStrings.
    /// </summary>
    public const int ErrorPerformanceCountersCategoryDoesNotExist = 2516;
    public const int WarningClientSponsorHasExpired = 2517;
    /// <summary>
    /// 2518 to 2522 cover loading, saving, deleting, orphan cleanup and the credential cache. Each
    /// uses its own Strings template, and all are registered as Error.
    /// </summary>
    public const int ErrorLoadCredentials = 2518;
    public const int ErrorSaveCredentials = 2519;
    public const int ErrorDeleteCredentials = 2520;
    public const int ErrorCleanOrphanedCredentials = 2521;
    public const int ErrorUpdateCredentialCache = 2522;
    /// <summary>
    /// 2523 and 2524 are singular and plural forms with separate PropertyPatternsStrings templates.
    /// Both are registered as Error.
    /// </summary>
    public const int ErrorDeserializeConstraint = 2523;
    public const int ErrorDeserializeConstraints = 2524;
    /// <summary>
    /// Start of the 2600 block, whose IDs run from 2600 through 2620, so the next free number is
    /// 2621. Start and completion pairs such as 2600 with 2601, and 2610 with 2611, are all
    /// registered as Information.
    /// </summary>
    public const int ApprovalRequestMaintenanceLogMessageStarted = 2600;
    public const int ApprovalRequestMaintenanceLogMessageCompleted = 2601;
    public const int OrphanedCommandsRemoved = 2602;
    public const int ErrorCleanupOrphanedCommands = 2603;
    /// <summary>
    /// 2604 is registered as Error and 2605 as Warning. The severity follows the outcome named,
    /// even though both take their text from Strings.
    /// </summary>
    public const int ApprovalRequestStampCompletedWithErrors = 2604;
    public const int ApprovalRequestStampCompletedWithWarnings = 2605;
    public const int ExtendingPropsSyncCompleted = 2606;
    public const int ExtendingPropsSyncFailed = 2607;
    /// <summary>
    /// 2608 and 2609 are both registered as Error, each with its own Strings property.
    /// </summary>
    public const int EntraAppClientSecretExpiringException = 2608;
    public const int EntraAppClientSecretPermissionError = 2609;
    public const int RevokeUnusedAuthenticatorApplicationsTaskStarted = 2610;
    public const int RevokeUnusedAuthenticatorApplicationsTaskFinished = 2611;
    /// <summary>
    /// 2612 to 2614 cover started, finished and aborted, all registered as Information. The aborted
    /// entry uses Microsoft365Strings.ExchangeStampTaskAbordedTemplate, spelled as shown.
    /// </summary>
    public const int ExchangeStampTaskStarted = 2612;
    public const int ExchangeStampTaskFinished = 2613;
    public const int ExchangeStampTaskAborted = 2614;
    public const int ErrorStampExchangeOnlineProperties = 2615;
    public const int ErrorSaveTask = 2616;
    /// <summary>
    /// Registered with LoggingStrings.ErrorFailedToCleanupSMTPClientsPool. The casing of that
    /// property differs from this constant.
    /// </summary>
    public const int ErrorFailedToCleanupSmtpClientsPool = 2617;
    public const int ErrorExecuteTasks = 2618;
    public const int ErrorExecuteTask = 2619;
    /// <summary>
    /// Last ID of the 2600 block. 2618 to 2620 take their text from Strings templates.
    /// </summary>
    public const int ErrorCleanup = 2620;
    /// <summary>
    /// The 2700 block has five IDs, 2700 to 2704, so the next free number is 2705. 2700 is the only
    /// Warning. 2701 to 2703 use BackendStrings, and 2704 uses LoggingStrings.
    /// </summary>
    public const int ErrorFailedToMigrateFromTemplate = 2700;
    public const int ErrorReadMailSettingsFromConfig = 2701;
    public const int ErrorMigrateMailSettingsFromConfig = 2702;
    public const int ErrorDeleteMailSettingsFromConfig = 2703;
    public const int ErrorMigrateLogRecordsToNewDb = 2704;
    /// <summary>
    /// Start of the 2800 block, whose IDs run from 2800 through 2813, so the next free number is
    /// 2814. All entries except 2811 take their text from LicensingStrings.
    /// </summary>
    public const int WarningLicenseViolated = 2800;
    public const int WarningLicenseViolatedWithinSpan = 2801;
    /// <summary>
    /// The only Information entry in the 2800 block.
    /// </summary>
    public const int LicenseIsAbsent = 2802;
    public const int ErrorCheckLicenseChanged = 2803;
    public const int ErrorVersionNotCompatible = 2804;
    public const int ErrorInvalidLicenseKey = 2805;
    public const int ErrorInvalidLicenseXml = 2806;
    public const int ErrorLicenseNotVerified = 2807;
    /// <summary>
    /// 2808 is registered as a Warning and 2809 as an Error. 2812 and 2813 repeat that split
    /// between a Warning before expiry and an Error after it.
    /// </summary>
    public const int LicenseSoonExpire = 2808;
    public const int LicenseKeyExpired = 2809;
    public const int ErrorLoadLicense = 2810;
    /// <summary>
    /// Sits in the 2800 block but takes its text from
    /// Strings.ErrorFailedToSendMailNotificationToTemplate rather than LicensingStrings.
    /// </summary>
    public const int ErrorFailedToSendMailNotificationTo = 2811;
    public const int LicenseEvaluationSoonExpire = 2812;
    /// <summary>
    /// Last ID of the 2800 block. UnhandledExceptionId stands apart at 2999, well above 2813. It is
    /// the one entry whose text is a string constant in this class instead of a resource property.
    /// </summary>
    public const int LicenseEvaluationExpired = 2813;

    /// <summary>
    /// GENERAL PURPOSE unhandled exception message.
    /// </summary>
    public const int UnhandledExceptionId = 2999;
        
    /// <summary>
    /// Registers log messages in the logger.
    /// </summary>
    public static void Initialize()
    {
        // Each entry holds an ID, the text passed for it and a severity. The text is whatever the
        // resource property returns when Initialize builds this array. The entries follow
        // ascending ID order, ending with 2999. For example, the entry for 1003 pairs
        // ScheduledTaskDeleted with Strings.ScheduledTaskDeletedTemplate and Information. A new
        // constant needs its own entry here to get text and severity from this class.
        var messageDefs = new LogMessageDef[]
        {
            new(ErrorCantInitializeManagedDomain, ConfigurationStrings.ErrorCantInitializeManagedDomainTemplate, Adaxes.MessageType.Error), //1000
            new(ErrorGlobalUniversalGroupProperty, AccessControlStrings.ErrorGlobalUniversalGroupPropertyTemplate, Adaxes.MessageType.Warning), //1001
            new(ErrorFailedToUpdateRuleBasedGroup, Strings.ErrorFailedToUpdateRuleBasedGroupTemplate, MessageType.Error),  //1002
            new(ScheduledTaskDeleted, Strings.ScheduledTaskDeletedTemplate, MessageType.Information),  //1003
            new(WarningScheduledTasksWereTerminated, Strings.WarningScheduledTasksWereTerminatedTemplate, MessageType.Warning), //1004
            new(ErrorExecuteTaskForObj, Strings.ErrorExecuteTaskForObjTemplate, MessageType.Error), //1005
            new(ErrorRecoverExecutionStatus, Strings.ErrorRecoverExecutionStatus, MessageType.Error), //1006
            new(ErrorRecoverExecutionStatusRuleBasedGroups, Strings.ErrorRecoverExecutionStatusRuleBasedGroupsTemplate, MessageType.Error), //1007
            new(ErrorProtectFromDeletion, AdsiStrings.ErrorProtectFromDeletion, MessageType.Error), //1008
            new(InfoExtendingObjectsMerged, AdsiStrings.InfoExtendingObjectsMergedTemplate, MessageType.Information), //1009
            new(ErrorExtendingObjectsMerge, AdsiStrings.ErrorExtendingObjextsMergeTemplate, MessageType.Warning), //1010
            new(IncorrectGeneratePasswordParamLength, Strings.IncorrectGeneratePasswordParamLength, MessageType.Error), //1011
            new(ErrorUpdateGlobalSchema, Strings.ErrorUpdateGlobalSchema, MessageType.Error), //1012
            new(ErrorUpdateManagedDomainCache, ConfigurationStrings.ErrorUpdateManagedDomainCache, MessageType.Error), //1013
            new(ErrorUpdatePartitionCache, AdsiStrings.ErrorUpdatePartitionCache, MessageType.Error), //1014
            new(ErrorFetchAdaxesCustomAttributes, Strings.ErrorFetchAdaxesCustomAttributes, MessageType.Error), //1015
            new(ErrorSavingLastKnownGoodManagedDomainInfo, ConfigurationStrings.ErrorSavingLastKnownGoodManagedDomainInfoTemplate, MessageType.Error),
            new(ErrorLoadingLastKnownGoodManagedDomainInfo, ConfigurationStrings.ErrorLoadingLastKnownGoodManagedDomainInfoTemplate, MessageType.Error),
            new(ErrorValidateDomainServiceAccount, ConfigurationStrings.ErrorValidateDomainServiceAccountTemplate, MessageType.Error),
            new(ErrorCreateOrUpdateScpDomain, ConfigurationStrings.ErrorCreateOrUpdateScpDomainTemplate, MessageType.Error),
            new(ErrorDeleteScpDomain, ConfigurationStrings.ErrorDeleteScpDomainTemplate, MessageType.Error),
            new(ErrorUpdateScpCurrentComputer, ConfigurationStrings.ErrorUpdateScpCurrentComputer, MessageType.Error),
            new(ErrorRemoveScpCurrentComputer, Strings.ErrorRemoveScpCurrentComputer, MessageType.Error),
            new(ErrorPublishSelfServiceClientSettingsViaScp, ManagementStrings.ErrorPublishSelfServiceClientSettingsViaSCP, MessageType.Error),
            new(ErrorNetShareGetInfo, Strings.ErrorNetShareGetInfoTemplate, MessageType.Error),
            new(WarningNotEnoughPermToAccessCurrentHomeDirectory, Strings.WarningNotEnoughPermToAccessCurrentHomeDirectoryTemplate, MessageType.Warning),
            new(ErrorCantCreateHomeDirectoryAttributeNotSpecified, Strings.ErrorCantCreateHomeDirectoryAttributeNotSpecifiedTemplate, MessageType.Error),
            new(ErrorCantMoveHomeDirectoryAttributeNotSpecified, Strings.ErrorCantMoveHomeDirectoryAttributeNotSpecifiedTemplate, MessageType.Error),
            new(ErrorFailedToMoveFile, AdsiStrings.ErrorFailedToMoveFileTemplate, MessageType.Error),
            new(ErrorFailedToMoveFollowingFiles, AdsiStrings.ErrorFailedToMoveFollowingFilesTemplate, MessageType.Error),
            new(ErrorDeleteDirectory, AdsiStrings.ErrorDeleteDirectoryTemplate, MessageType.Error),
            new(ErrorCalculatePwdExpireDate, AdsiStrings.ErrorCalculatePwdExpireDateTemplate, MessageType.Error),
            new(ErrorGetEffectivePasswordPolicy, Strings.ErrorGetEffectivePasswordPolicyTemplate, MessageType.Error),
            new(ErrorGetDomainPasswordPolicy, Strings.ErrorGetDomainPasswordPolicyTemplate, MessageType.Error),
            new(ErrorCalculateIsRecycleBinEnabled, AdsiStrings.ErrorCalculateIsRecycleBinEnabledTemplate, MessageType.Error),
            new(ErrorGetForestTrustedRelationship, Strings.ErrorGetForestTrustedRelationshipTemplate, MessageType.Error),
            new(ErrorObjectDomainNotUpdate, AdsiStrings.ErrorObjectDomainNotUpdateTemplate, MessageType.Error),
            new(WarningBuildServiceDirectorySchema, LoggingStrings.Warnings, MessageType.Warning),
            new(ErrorFailedToUpdateSchemaInformation, ServerInfoStrings.ErrorFailedToUpdateSchemaInformationTemplate, MessageType.Error),
            new(ErrorUpdateDirectoryServerInfoCache, Strings.ErrorUpdateDirectoryServerInfoCache, MessageType.Error),
            new(ErrorUpdateLdapConnectionPoolCache, Strings.ErrorUpdateLdapConnectionPoolCache, MessageType.Error),
            new(ErrorCantLoadQueryPolicies, ServerInfoStrings.ErrorCantLoadQueryPoliciesTemplate, MessageType.Warning),
            new(WarningVlvSearchFailed, Strings.WarningVlvSearchFailedTemplate, MessageType.Warning),
            new(ErrorCreateUserAzureAD, AdsiStrings.ErrorCreateUserAzureADTemplate, MessageType.Error),
            new(ErrorCreateGroupAzureAD, AdsiStrings.ErrorCreateGroupAzureADTemplate, MessageType.Error),
            new(ErrorDeleteSyncedUser, DirectoryStrings.ErrorDeleteSyncedUserTemplate, MessageType.Error),
            new(ErrorDeleteSyncedGroup, DirectoryStrings.ErrorDeleteSyncedGroupTemplate, MessageType.Error),
            new(WarnCacheNotUpdated, DirectoryStrings.WarnCacheNotUpdatedTemplate, MessageType.Warning),
            new(AzureAdObjectCacheUpdated, DirectoryStrings.AzureADObjectCacheUpdatedTemplate, MessageType.Error),
            new(ErrorUpdateAzureADObjectCache, DirectoryStrings.ErrorUpdateAzureADObjectCacheTemplate, MessageType.Error),
            new(WarnCacheCanBeUpdatedOtherSrvVersion, DirectoryStrings.WarnCacheCanBeUpdatedOtherSrvVersionTemplate, MessageType.Warning),
            new(WarnCacheCanBeUpdatedThisSrvVersion, DirectoryStrings.WarnCacheCanBeUpdatedThisSrvVersionTemplate, MessageType.Warning),
            new(DeletedObjectsCleanupLogMessageErrors, Strings.DeletedObjectsCleanupLogMessageErrors, MessageType.Error),
            new(ErrorSyncResourceCapacityToBackend, DirectoryStrings.ErrorSyncResourceCapacityToBackendTemplate, MessageType.Error),
            new(SyncStopped, DirectoryStrings.SyncStopped, MessageType.Error),
            new(ErrorBackupConfiguration, DirectoryStrings.ErrorBackupConfiguration, MessageType.Error),
            new(ErrorRestoreConfiguration, DirectoryStrings.ErrorRestoreConfiguration, MessageType.Error),
            new(ErrorDeleteConfigurationData, DirectoryStrings.ErrorDeleteConfigurationData, MessageType.Error),
            new(ErrorUpdateManagedDomainExtraDataCache, ConfigurationStrings.ErrorUpdateManagedDomainExtraDataCache, MessageType.Error),
            new(ErrorUpdateTenantInfo, Microsoft365Strings.ErrorUpdateTenantInfoTemplate, MessageType.Error),
            new(ErrorUpdateTenantData, Microsoft365Strings.ErrorUpdateTenantDataTemplate, MessageType.Error),
            new(ErrorRefreshO365TenantCache, Microsoft365Strings.ErrorRefreshO365TenantCache, MessageType.Error),
            new(ErrorHandleCredentialAdded, Strings.ErrorHandleCredentialAddedTemplate, MessageType.Error),
            new(ErrorHandleCredentialChanged, Strings.ErrorHandleCredentialChangedTemplate, MessageType.Error),
            new(ErrorHandleCredentialDeleted, Strings.ErrorHandleCredentialDeletedTemplate, MessageType.Error),
            new(ErrorSaveImmutableId, Microsoft365Strings.ErrorSaveImmutableIDTemplate, MessageType.Error),
            new(ErrorToDetermineWhetherExchangeInstalled, Strings.ErrorToDetermineWhetherExchangeInstalled, MessageType.Error),
            new(ErrorDetermineHasHybridConfiguration, AdsiStrings.ErrorDetermineHasHybridConfiguration, MessageType.Error),
            new(ErrorSortExchangeServers, AdsiStrings.ErrorSortExchangeServersTemplate, MessageType.Error),
            new(ErrorExecuteExchangeOperation, AdsiStrings.ErrorExecuteExchangeOperationTemplate, MessageType.Error),
            new(ErrorSyncSendAsPermission, AdsiStrings.ErrorSyncSendAsPermissionTemplate, MessageType.Error),
            new(ErrorChangesToMailboxWereNotSync, AdsiStrings.ErrorChangesToMailboxWereNotSyncTemplate, MessageType.Error),
            new(ErrorInitExchangeConfigurationCache, AdsiStrings.ErrorInitExchangeConfigurationCache, MessageType.Error),
            new(ErrorReloadExchangeConfigCache, AdsiStrings.ErrorReloadExchangeConfigCache, MessageType.Error),
            new(ErrorInstallModule, AdsiStrings.ErrorInstallModuleTemplate, MessageType.Error),
            new(ErrorEstablishRemotePowerShell, AdsiStrings.ErrorEstablishRemotePowerShellTemplate, MessageType.Error),
            new(ErrorFindAdminGroupOfExchangeServer, Strings.ErrorFindAdminGroupOfExchangeServerTemplate, MessageType.Error),
            new(ErrorGetLegacyExchangeDnOfAdminGroup, Strings.ErrorGetLegacyExchangeDnOfAdminGroupTemplate, MessageType.Error),
            new(ErrorGetUnusedLegacyExchangeDn, Strings.ErrorGetUnusedLegacyExchangeDN, MessageType.Error),
            new(EnrollInvitationNotSendNoEmail, PasswordSelfServiceStrings.EnrollInvitationNotSendNoEmailTemplate, MessageType.Warning),
            new(ErrorSendPwdResetNotification, PasswordSelfServiceStrings.ErrorSendPwdResetNotificationTemplate, MessageType.Error),
            new(WarningsResolvePssEnrollmentInvitationValueReferences, PasswordSelfServiceStrings.WarningsResolveValRefsTemplate, MessageType.Warning),
            new(WarningSendResetPwdNotification, PasswordSelfServiceStrings.WarningSendResetPwdNotification, MessageType.Warning),
            new(WarningsSmsSendOccurred, PasswordSelfServiceStrings.WarningsSmsSendOccurredTemplate, MessageType.Warning),
            new(WarningsEmailVerificationCodeSendOccurred, PasswordSelfServiceStrings.WarningsEmailVerificationCodeSendOccurredTemplate, MessageType.Warning),
            new(EntraSyncronizationComplete, PasswordSelfServiceStrings.EntraSyncronizationCompleteMessage, MessageType.Information),
            new(ErrorAddObjectToPssReport, PasswordSelfServiceStrings.ErrorAddObjectToPssReportTemplate, MessageType.Error),
            new(ErrorAccessTokenDomainGroups, AccessControlStrings.ErrorAccessTokenDomainGroupsTemplate, MessageType.Warning),
            new(ErrorAuthFailedInvalidIdToken, AccessControlStrings.ErrorAuthFailedInvalidIdTokenTemplate, MessageType.Error),
            new(ErrorSaveAuthTicketInvalidation, AccessControlStrings.ErrorSaveAuthTicketInvalidation, MessageType.Error),
            new(ErrorDeleteOutdatedAuthTicketInvalidations, AccessControlStrings.ErrorDeleteOutdatedAuthTicketInvalidations, MessageType.Error),
            new(ErrorUpdateCacheAuthTicketInvalidations, AccessControlStrings.ErrorUpdateCacheAuthTicketInvalidations, MessageType.Error),
            new(ErrorUpdateAccessTokenCache, AccessControlStrings.ErrorUpdateAccessTokenCache, MessageType.Error),
            new(ErrorDeleteExpiredAccountTokens, AccessControlStrings.ErrorDeleteExpiredAccountTokens, MessageType.Error),
            new(ErrorRefreshRolesCache, AccessControlStrings.ErrorRefreshRolesCache, MessageType.Error),
            new(ErrorFailedToCreateClientContextForUser, Strings.ErrorFailedToCreateClientContextForUser, MessageType.Error),
            new(ErrorMaintainScopeCache, Strings.ErrorMaintainScopeCacheTemplate, MessageType.Error),
            new(ErrorCantGetCustomCommandIdOnDeletion, AdsiStrings.ErrorCantGetCustomCommandIdOnDeletion, MessageType.Error),
            new(ErrorDeleteCustomCommandPermissions, AdsiStrings.ErrorDeleteCustomCommandPermissions, MessageType.Error),
            new(ErrorProcessApprovalRequest, Strings.ErrorProcessApprovalRequestTemplate, MessageType.Error),
            new(ApprovalRequestMaintenancePendingWarning, Strings.ApprovalRequestMaintenancePendingWarningTemplate, MessageType.Warning),
            new(ErrorCheckPendingApprovalRequestCount, Strings.ErrorCheckPendingApprovalRequestCount, MessageType.Error),
            new(ErrorFailedToSendApprovalRequestNotificationTo, Strings.ErrorFailedToSendApprovalRequestNotificationToTemplate, MessageType.Error),
            new(ErrorEmailForApproverIsNotSpecified, Strings.ErrorEmailForApproverIsNotSpecifiedTemplate, MessageType.Warning),
            new(ErrorFailedToSendApprovalRequestProcessedNotification, Strings.ErrorFailedToSendApprovalRequestProcessedNotificationTemplate, MessageType.Error),
            new(ErrorEmailForApprovalRequestorIsNotSpecified, Strings.ErrorEmailForApprovalRequestorIsNotSpecifiedTemplate, MessageType.Warning),
            new(ErrorFailedToSendApprovalRequestFailedNotification, Strings.ErrorFailedToSendApprovalRequestFailedNotificationTemplate, MessageType.Error),
            new(ErrorEmailForRequestorOfFailedOperationIsNotSpecified, Strings.ErrorEmailForRequestorOfFailedOperationIsNotSpecifiedTemplate, MessageType.Warning),
            new(ErrorFailedToSendApprovalInvitation, Strings.ErrorFailedToSendApprovalInvitation, MessageType.Error),
            new(WarningApprovalRequestNotificationValueReferences, LoggingStrings.Warnings, MessageType.Warning),
            new(ErrorUpdateDescriptionOfOperationToApprove, Strings.ErrorUpdateDescriptionOfOperationToApprove, MessageType.Error),
            new(DefaultApprovalNotificationSettingsApplied, BackendStrings.DefaultApprovalNotificationSettingsApplied, MessageType.Information),
            new(ErrorSaveLogRecordsExternalDb, LoggingStrings.ErrorSaveLogRecordsExternalDB, MessageType.Error),
            new(ErrorFailedToLogOperationToDb, LoggingStrings.ErrorFailedToLogOperationToDbTemplate, MessageType.Error),
            new(ErrorOccuredWhilePreparingToLogLastOperationsDb, LoggingStrings.ErrorOccuredWhilePreparingToLogLastOperationsDb, MessageType.Error),
            new(ErrorFailedToInsertLogRecordsIntoDatabase, LoggingStrings.ErrorFailedToInsertLogRecordsIntoDatabase, MessageType.Error),
            new(ExecutionLogExceedSizeWarn, LoggingStrings.ExecutionLogExceedSizeWarnTemplate, MessageType.Warning),
            new(ErrorEnsureDbStructureIsCorrect, LoggingStrings.ErrorEnsureDBStructureIsCorrect, MessageType.Error),
            new(ErrorUpdateReplicationGroupInfo, LoggingStrings.ErrorUpdateReplicationGroupInfo, MessageType.Error),
            new(ErrorDisposeConnection, LoggingStrings.ErrorDisposeConnection, MessageType.Error),
            new(ErrorSendLogErrorReport, LoggingStrings.ErrorSendLogErrorReportTemplate, MessageType.Error),
            new(ErrorSendToSyslog, LoggingStrings.ErrorSendToSyslogTemplate, MessageType.Error),
            new(ErrorUpdateLanguageSettings, LoggingStrings.ErrorUpdateLanguageSettings, MessageType.Error),
            new(ErrorUpdateLogSettings, LoggingStrings.ErrorUpdateLogSettings, MessageType.Error),
            new(ErrorTruncateDatabase, LoggingStrings.ErrorTruncateDatabase, MessageType.Error),
            new(ErrorRemovePasswordFromLogDb, LoggingStrings.ErrorRemovePasswordFromLogDB, MessageType.Error),
            new(ErrorFailedToSendSmsTo, Strings.ErrorFailedToSendSmsToTemplate, MessageType.Error),
            new(SendSmsWarningsEventLog, Strings.SendSmsWarningsEventLogTemplate, MessageType.Warning),
            new(LogMessageSendSmsResponse, ManagementStrings.LogMessageSendSmsResponseTemplate, MessageType.Information),
            new(ErrorParseSendSmsResponse, ManagementStrings.ErrorParseSendSmsResponseTemplate, MessageType.Error),
            new(ErrorGenerateReportByScheduledTask, ReportStrings.ErrorGenerateReportByScheduledTaskTemplate, MessageType.Error),
            new(ErrorFailedToLoadPinnedReport, ReportStrings.ErrorFailedToLoadPinnedReportTemplate, MessageType.Error),
            new(ErrorCantGetReportCategoryIdOnDeletion, AdsiStrings.ErrorCantGetReportCategoryIdOnDeletion, MessageType.Error),
            new(ErrorDeleteReportCategoryPermissions, AdsiStrings.ErrorDeleteReportCategoryPermissions, MessageType.Error),
            new(ErrorCreateSecurityRole, BuiltinConfigStrings.ErrorCreateSecurityRoleTemplate, MessageType.Error),
            new(ErrorCreatePropertyPattern, BuiltinConfigStrings.ErrorCreatePropertyPatternTemplate, MessageType.Error),
            new(ErrorCreateBusinessRule, BuiltinConfigStrings.ErrorCreateBusinessRuleTemplate, MessageType.Error),
            new(ErrorCreateCustomCommand, BuiltinConfigStrings.ErrorCreateCustomCommandTemplate, MessageType.Error),
            new(ErrorCreateScheduledTask, BuiltinConfigStrings.ErrorCreateScheduledTaskTemplate, MessageType.Error),
            new(ErrorCreateReport, ReportStrings.ErrorCreateReportTemplate, MessageType.Error),
            new(ErrorCreateReportCategory, ReportStrings.ErrorCreateReportCategoryTemplate, MessageType.Error),
            new(ErrorCreateReportOverview, ReportStrings.ErrorCreateReportOverviewTemplate, MessageType.Error),
            new(ErrorCreateBuiltinContainerForSecurityRoles, BuiltinConfigStrings.ErrorCreateBuiltinContainerForSecurityRoles, MessageType.Error),
            new(ErrorCreateBuiltinContainerForPropertyPatterns, BuiltinConfigStrings.ErrorCreateBuiltinContainerForPropertyPatterns, MessageType.Error),
            new(ErrorCreateBuiltinContainerForBusinessRules, BuiltinConfigStrings.ErrorCreateBuiltinContainerForBusinessRules, MessageType.Error),
            new(ErrorCreateBuiltinContainerForCustomCommands, BuiltinConfigStrings.ErrorCreateBuiltinContainerForCustomCommands, MessageType.Error),
            new(ErrorCreateBuiltinContainerForScheduledTasks, BuiltinConfigStrings.ErrorCreateBuiltinContainerForScheduledTasks, MessageType.Error),
            new(ErrorCreateReportContainer, ReportStrings.ErrorCreateReportContainerTemplate, MessageType.Error),
            new(ErrorCreateReportSchedule, ReportStrings.ErrorCreateReportScheduleTemplate, MessageType.Error),
            new(ErrorCreateReportCategoryContainer, Strings.ErrorFailedToCreateContainerTemplate, MessageType.Error),
            new(ErrorCreateWebUiType, BuiltinConfigStrings.ErrorCreateWebUITypeTemplate, MessageType.Error),
            new(ErrorDeleteConfigObject, BuiltinConfigStrings.ErrorDeleteConfigObjectTemplate, MessageType.Error),
            new(ErrorCommandFailedToExecute, Strings.ErrorCommandFailedToExecuteTemplate, MessageType.Error),
            new(AsyncCommandExecutedLogMsgTemplate, Strings.AsyncCommandExecutedLogMsgTemplate, MessageType.Information),
            new(CheckConditionWarningEventLog, Strings.CheckConditionWarningEventLogTemplate, MessageType.Warning),
            new(ErrorCantExecuteBusinessRuleActionNoSuchObject, Strings.ErrorCantExecuteBusinessRuleActionNoSuchObjectTemplate, MessageType.Error),
            new(ErrorCantExecuteCustomCommandActionNoSuchObject, Strings.ErrorCantExecuteCustomCommandActionNoSuchObjectTemplate, MessageType.Error),
            new(ErrorCantExecuteScheduledTaskActionNoSuchObject, Strings.ErrorCantExecuteScheduledTaskActionNoSuchObjectTemplate, MessageType.Error),
            new(ErrorInterruptedCommandExecutionReport, Strings.ErrorInterruptedCommandExecutionReportTemplate, MessageType.Error),
            new(ErrorUnhandledExceptionThrownWhileProcessingCommand, Strings.ErrorUnhandledExceptionThrownWhileProcessingCommand, MessageType.Error),
            new(ErrorUnhandledExceptionThrownWhileProcessingCommandInQueue, Strings.ErrorUnhandledExceptionThrownWhileProcessingCommandInQueue, MessageType.Error),
            new(ExtProgramOutputLogMessage, Strings.ExtProgramOutputLogMessageTemplate, MessageType.Information),
            new(ExtProgramOutputLogMessageEmpty, Strings.ExtProgramOutputLogMessageEmptyTemplate, MessageType.Information),
            new(PowershellScriptOutputLogMessage, Strings.PowershellScriptOutputLogMessageTemplate, MessageType.Information),
            new(PsScriptExecutionTookLongerAndTerminatedNoOutput, Strings.PsScriptExecutionTookLongerAndTerminatedNoOutputTemplate, MessageType.Information),
            new(ErrorFailedToRecoverCommandQueueCommands, Strings.ErrorFailedToRecoverCommandQueueCommands, MessageType.Error),
            new(ErrorFailedToExecuteRecoveredQueueCommands, Strings.ErrorFailedToExecuteRecoveredQueueCommands, MessageType.Error),
            new(InfoPendingOperationHaveBeenRestored, Strings.PendingOperationHaveBeenRestored, MessageType.Information),
            new(InfoPendingOperationHaveBeenBackedUp, Strings.PendingOperationHaveBeenBackedUp, MessageType.Information),
            new(ErrorBackupPendingOperations, Strings.ErrorBackupPendingOperations, MessageType.Error),
            new(ErrorCommandDeserializationActionLogMessageWithXml, Strings.ErrorCommandDeserializationActionLogMessageWithXmlTemplate, MessageType.Error),
            new(ErrorLoadDelayedCommand, Strings.ErrorLoadDelayedCommandTemplate, MessageType.Error),
            new(WarningProcessorSetIncorrectCommandState, Strings.WarningProcessorSetIncorrectCommandStateTemplate, MessageType.Warning),
            new(WarningProcessorSetIncorrectExecutionStage, Strings.WarningProcessorSetIncorrectExecutionStageTemplate, MessageType.Warning),
            new(ErrorCommandProcessorThrewException, Strings.ErrorCmmandProcessorThrewExceptionTemplate, MessageType.Error),
            new(ErrorRestorePendingOperations, Strings.ErrorRestorePendingOperations, MessageType.Error),
            new(WarningInvalidLastProcessorsOrderAttribute, Strings.ErrorInvalidLastProcessorsOrderAttributeTemplate, MessageType.Error),
            new(ErrorCommandQuitHandlerThrownExceptionTemplate, Strings.ErrorCommandQuitHandlerThrownExceptionTemplate, MessageType.Error),
            new(WarningResolveValueRefsInRuleAction, Strings.WarningResolveValueRefsInRuleActionTemplate, MessageType.Warning),
            new(ErrorProcessActionValRefsLogger, Strings.ErrorProcessActionValRefsLoggerTemplate, MessageType.Error),
            new(ErrorProcessConditionValRefsLogger, Strings.ErrorProcessConditionValRefsLoggerTemplate, MessageType.Error),
            new(WarningResolveValueRefsInCmdAction, Strings.WarningResolveValueRefsInCmdActionTemplate, MessageType.Warning),
            new(ErrorProcessCustomCommandActionValRefsLogger, Strings.ErrorProcessCustomCommandActionValRefsLoggerTemplate, MessageType.Error),
            new(ErrorProcessCustomCommandConditionValRefsLogger, Strings.ErrorProcessCustomCommandConditionValRefsLoggerTemplate, MessageType.Error),
            new(WarningResolveValueRefsInScheduledTask, Strings.WarningResolveValueRefsInScheduledTaskTemplate, MessageType.Warning),
            new(ErrorProcessScheduledTaskActionValRefsLogger, Strings.ErrorProcessScheduledTaskActionValRefsLoggerTemplate, MessageType.Error),
            new(ErrorProcessScheduledTaskConditionValRefsLogger, Strings.ErrorProcessScheduledTaskConditionValRefsLoggerTemplate, MessageType.Error),
            new(ErrorFailedToProcessValRefs, Strings.ErrorFailedToProcessValRefsTemplate, MessageType.Error),
            new(ErrorInvalidReferenceInPropertyPattern, PropertyPatternsStrings.ErrorInvalidReferenceTemplate, MessageType.Warning),
            new(ErrorInvalidReferencesInPropertyPattern, PropertyPatternsStrings.ErrorInvalidReferencesTemplate, MessageType.Warning),
            new(ErrorCyclicalReferenceInPropertyPattern, PropertyPatternsStrings.ErrorCyclicalReferenceTemplate, MessageType.Warning),
            new(ErrorCyclicalReferencesInPropertyPattern, PropertyPatternsStrings.ErrorCyclicalReferencesTemplate, MessageType.Warning),
            new(ErrorCantCreateRestApiConfig, ManagementStrings.ErrorCantCreateRestApiConfig, MessageType.Error),
            new(ErrorCantCreateAdmcSettings, ManagementStrings.ErrorCantCreateAdmcSettings, MessageType.Error),
            new(InfoServiceSettingsObjCreated, BackendStrings.ServiceSettingsObjCreated, MessageType.Information),
            new(InfoConfigurationSetSettingsObjectWasCreated, BackendStrings.ConfigurationSetSettingsObjectWasCreated, MessageType.Information),
            new(InfoContainerWasCreated, Strings.ContainerWasCreatedTemplate, MessageType.Information),
            new(ContainerWasRemoved, Strings.ContainerWasRemovedTemplate, MessageType.Information),
            new(ErrorRegisterDefaultAdminDomain, Strings.ErrorRegisterDefaultAdminDomain, MessageType.Error),
            new(ErrorRegisterWebUI, Strings.ErrorRegisterWebUI, MessageType.Error),
            new(ErrorFailedVerifyAdaxesServiceVersion, Strings.ErrorFailedVerifyAdaxesServiceVersion, MessageType.Error),
            new(ErrorUpdateMaxVersionInConfigSet, Strings.ErrorUpdateMaxVersionInConfigSet, MessageType.Error),
            new(LegacyAdaxesServiceNotify, Strings.LegacyAdaxesServiceNotifyTeamplate, MessageType.Warning),
            new(ErrorLoadLocalConfigurationData, Strings.ErrorLoadLocalConfigurationDataTemplate, MessageType.Error),
            new(ErrorSaveLocalConfigurationData, Strings.ErrorSaveLocalConfigurationDataTemplate, MessageType.Error),
            new(BackendSchemaIsOutOfDate, Strings.BackendSchemaIsOutOfDateTemplate, MessageType.Information),
            new(DirectorySchemaIsOutOfDate, Strings.DirectorySchemaIsOutOfDateTemplate, MessageType.Information),
            new(InfoTombstoneLifetimeHasBeenChanged, BackendStrings.TombstoneLifetimeHasBeenChanged, MessageType.Information),
            new(ErrorChangeTombstoneLifetime, BackendStrings.ErrorChangeTombstoneLifetime, MessageType.Error),
            new(ErrorAddingServiceAdminToConfigurationSet, BackendStrings.ErrorAddingServiceAdminList, MessageType.Error),
            new(InfoLocalPartitionCreated, BackendStrings.LocalPartitionCreatedTemplate, MessageType.Information),
            new(WarningErrorCreateLocalPartitionUnavailable, BackendStrings.ErrorCreateLocalPartitionUnavailableTemplate, MessageType.Warning),
            new(WarningErrorCreateLocalPartitionUntrusted, BackendStrings.ErrorCreateLocalPartitionUntrustedTemplate, MessageType.Warning),
            new(WarningErrorCreateLocalPartitionUnknown, BackendStrings.ErrorCreateLocalPartitionUnknownTemplate, MessageType.Warning),
            new(LocalPartitionWasDeleted, Strings.LocalPartitionWasDeleted, MessageType.Information),
            new(FailedDeleteLocalPartition, Strings.FailedDeleteLocalPartition, MessageType.Error),
            new(AdamWasUninstalled, Strings.AdamWasUninstalled, MessageType.Information),
            new(ErrorRemoveAdam, Strings.ErrorRemoveAdamTemplate, MessageType.Error),
            new(WarningInstanceRemoveConfSet, BackendStrings.WarningInstanceRemoveConfSetTemplate, MessageType.Warning),
            new(ErrorVerifyFsmoRoleOwner, BackendStrings.ErrorVerifyRoleOwnerTemplate, MessageType.Error),
            new(InfoServerRoleMayBeRemoved, BackendStrings.ServerRoleMayBeRemovedTemplate, MessageType.Information),
            new(InfoRoleTransferred, BackendStrings.RoleTransferedTemplate, MessageType.Information),
            new(ErrorTransferRole, BackendStrings.ErrorTransferRoleTemplate, MessageType.Error),
            new(ErrorPublishMasterKeyForAdaxesService, ManagementStrings.ErrorPublishMasterKeyForAdaxesServiceTemplate,  MessageType.Error),
            new(ErrorPublishMasterKeyForAdaxesServices, ManagementStrings.ErrorPublishMasterKeyForAdaxesServices,MessageType.Error),
            new(ErrorObtainMasterKeyNoServicesToAuthorize, ManagementStrings.ErrorObtainMasterKeyNoServicesToAuthorize,MessageType.Error),
            new(ErrorRenewReplicableSecureStorageMasterKey, ManagementStrings.ErrorRenewReplicableSecureStorageMasterKey,MessageType.Error),
            new(ErrorSearchUnusedMasterKeys, ManagementStrings.ErrorSearchUnusedMasterKeys,MessageType.Error),
            new(ErrorDeleteMasterKeyForAdaxesService, ManagementStrings.ErrorDeleteMasterKeyForAdaxesServiceTemplate,  MessageType.Error),
            new(ErrorDecryptMasterKeyMultiServer, ManagementStrings.ErrorDecryptMasterKeyMultiServerTemplate,  MessageType.Error),
            new(ErrorDecryptMasterKeySingleServer, ManagementStrings.ErrorDecryptMasterKeySingleServerTemplate,  MessageType.Error),
            new(WarningMasterKeyNotUpdatedSingle, ManagementStrings.WarningMasterKeyNotUpdatedSingleTemplate,  MessageType.Warning),
            new(WarningMasterKeyNotUpdatedMulti, ManagementStrings.WarningMasterKeyNotUpdatedMultiTemplate,  MessageType.Warning),
            new(ErrorCantGetDataFromSecureStorage, ManagementStrings.ErrorCantGetDataFromSecureStorageTemplate,  MessageType.Error),
            new(ErrorUpdateDataInSecureStorage, ManagementStrings.ErrorUpdateDataInSecureStorageTemplate,  MessageType.Error),
            new(InfoSecureStorageResetOnRequest, ManagementStrings.InfoSecureStorageResetOnRequest,  MessageType.Information),
            new(ErrorServiceInitialization, Strings.ErrorServiceInitialization, MessageType.Error),
            new(ErrorServiceTerminatedWithError, Strings.ErrorServiceTerminatedWithErrorTemplate, MessageType.Error),
            new(ErrorCantFindWebUI, ManagementStrings.ErrorCantFindWebUI, MessageType.Error),
            new(ErrorRetrieveWebUIInfo, ManagementStrings.ErrorRetrieveWebUIInfo, MessageType.Error),
            new(ErrorFaildUpdateServiceAdminCache, ManagementStrings.ErrorFaildUpdateServiceAdminCache, MessageType.Error),
            new(ErrorFetchUnmanagedUserAccounts, ManagementStrings.ErrorFetchUnmanagedUserAccounts, MessageType.Error),
            new(ErrorRefreshUnmanagedAccountCache, ManagementStrings.ErrorRefreshUnmanagedAccountCache, MessageType.Error),
            new(ErrorReloadConfigParamCache, ManagementStrings.ErrorReloadConfigParamCache, MessageType.Error),
            new(ErrorParseConfigurationParameterTemplate, ManagementStrings.ErrorParseConfigurationParameterTemplate, MessageType.Error),
            new(ErrorOpenPowerShellTraceFile, AdsiStrings.ErrorOpenPowerShellTraceFileTemplate, MessageType.Error),
            new(InitFileParameterMoreOneTemplate, Strings.InitFileParameterMoreOneTemplate, MessageType.Error),
            new(ErrorParameterNotValidCultureTemplate, Strings.ErrorParameterNotValidCultureTemplate, MessageType.Error),
            new(ErrorReadAdaxesServiceMonitoringData, ManagementStrings.ErrorReadAdaxesServiceMonitoringData, MessageType.Error),
            new(ErrorPublishAdaxesServiceMonitoringData, ManagementStrings.ErrorPublishAdaxesServiceMonitoringData, MessageType.Error),
            new(ErrorFailedToMigratePropertyPatterns, Strings.ErrorFailedToMigratePropertyPatterns, MessageType.Error),
            new(WarningControlCodeNotNone, Strings.WarningControlCodeNotNoneTemplate, MessageType.Warning),
            new(ErrorPerformanceCountersCategoryDoesNotExist, PerformanceCountersStrings.ErrorCategoryDoesNotExist, MessageType.Error),
            new(WarningClientSponsorHasExpired, RemotingStrings.WarningClientSponsorHasExpiredTemplate, MessageType.Warning),
            new(ErrorLoadCredentials, Strings.ErrorLoadCredentialsTemplate, MessageType.Error),
            new(ErrorSaveCredentials, Strings.ErrorSaveCredentialsTemplate, MessageType.Error),
            new(ErrorDeleteCredentials, Strings.ErrorDeleteCredentialsTemplate, MessageType.Error),
            new(ErrorCleanOrphanedCredentials, Strings.ErrorCleanOrphanedCredentialsTemplate, MessageType.Error),
            new(ErrorUpdateCredentialCache, Strings.ErrorUpdateCredentialCacheTemplate, MessageType.Error),
            new(ErrorDeserializeConstraint, PropertyPatternsStrings.ErrorDeserializeConstraintTemplate, MessageType.Error),
            new(ErrorDeserializeConstraints, PropertyPatternsStrings.ErrorDeserializeConstraintsTemplate, MessageType.Error),
            new(ApprovalRequestMaintenanceLogMessageStarted, Strings.ApprovalRequestMaintenanceLogMessageStarted, MessageType.Information),
            new(ApprovalRequestMaintenanceLogMessageCompleted, Strings.ApprovalRequestMaintenanceLogMessageCompleted, MessageType.Information),
            new(OrphanedCommandsRemoved, Strings.OrphanedCommandsRemovedTemplate, MessageType.Information),
            new(ErrorCleanupOrphanedCommands, Strings.ErrorCleanupOrphanedCommands, MessageType.Error),
            new(ApprovalRequestStampCompletedWithErrors, Strings.ApprovalRequestStampCompletedWithErrors, MessageType.Error),
            new(ApprovalRequestStampCompletedWithWarnings, Strings.ApprovalRequestStampCompletedWithWarnings, MessageType.Warning),
            new(ExtendingPropsSyncCompleted, DirectoryStrings.ExtendingPropsSyncCompleted, MessageType.Information),
            new(ExtendingPropsSyncFailed, DirectoryStrings.ExtendingPropsSyncFailed, MessageType.Error),
            new(EntraAppClientSecretExpiringException, Strings.EntraAppClientSecretExpiringException, MessageType.Error),
            new(EntraAppClientSecretPermissionError, Strings.EntraAppClientSecretPermissionError, MessageType.Error),
            new(RevokeUnusedAuthenticatorApplicationsTaskStarted, Strings.RevokeUnusedAuthenticatorApplicationsTaskStarted, MessageType.Information),
            new(RevokeUnusedAuthenticatorApplicationsTaskFinished, Strings.RevokeUnusedAuthenticatorApplicationsTaskFinished, MessageType.Information),
            new(ExchangeStampTaskStarted, Microsoft365Strings.ExchangeStampTaskStartedTemplate, MessageType.Information),
            new(ExchangeStampTaskFinished, Microsoft365Strings.ExchangeStampTaskFinishedTemplate, MessageType.Information),
            new(ExchangeStampTaskAborted, Microsoft365Strings.ExchangeStampTaskAbordedTemplate, MessageType.Information),
            new(ErrorStampExchangeOnlineProperties, AdsiStrings.ErrorStampExchangeOnlinePropertiesTemplate, MessageType.Error),
            new(ErrorSaveTask, Microsoft365Strings.ErrorSaveTaskTemplate, MessageType.Error),
            new(ErrorFailedToCleanupSmtpClientsPool, LoggingStrings.ErrorFailedToCleanupSMTPClientsPool, MessageType.Error),
            new(ErrorExecuteTasks, Strings.ErrorExecuteTasksTemplate, MessageType.Error),
            new(ErrorExecuteTask, Strings.ErrorExecuteTaskTemplate, MessageType.Error),
            new(ErrorCleanup, Strings.ErrorCleanupTemplate, MessageType.Error),
            new(ErrorFailedToMigrateFromTemplate, Strings.ErrorFailedToMigrateFromTemplate, MessageType.Warning),
            new(ErrorReadMailSettingsFromConfig, BackendStrings.ErrorReadMailSettingsFromConfig, MessageType.Error),
            new(ErrorMigrateMailSettingsFromConfig, BackendStrings.ErrorMigrateMailSettingsFromConfig, MessageType.Error),
            new(ErrorDeleteMailSettingsFromConfig, BackendStrings.ErrorDeleteMailSettingsFromConfig, MessageType.Error),
            new(ErrorMigrateLogRecordsToNewDb, LoggingStrings.ErrorMigrateLogRecordsToNewDB, MessageType.Error),
            new(WarningLicenseViolated, LicensingStrings.WarningLicenseViolated, MessageType.Warning),
            new(WarningLicenseViolatedWithinSpan, LicensingStrings.WarningLicenseViolatedWithinSpanTemplate, MessageType.Warning),
            new(LicenseIsAbsent, LicensingStrings.LicenseIsAbsent, MessageType.Information),
            new(ErrorCheckLicenseChanged, LicensingStrings.ErrorCheckLicenseChanged, MessageType.Error),
            new(ErrorVersionNotCompatible, LicensingStrings.ErrorVersionNotCompatible, MessageType.Error),
            new(ErrorInvalidLicenseKey, LicensingStrings.ErrorInvalidLicenseKey, MessageType.Error),
            new(ErrorInvalidLicenseXml, LicensingStrings.ErrorInvalidLicenseXml, MessageType.Error),
            new(ErrorLicenseNotVerified, LicensingStrings.ErrorLicenseNotVerified, MessageType.Error),
            new(LicenseSoonExpire, LicensingStrings.LicenseSoonExpireTemplate, MessageType.Warning),
            new(LicenseKeyExpired, LicensingStrings.LicenseKeyExpired, MessageType.Error),
            new(ErrorLoadLicense, LicensingStrings.ErrorLoadLicenseTemplate, MessageType.Error),
            new(ErrorFailedToSendMailNotificationTo, Strings.ErrorFailedToSendMailNotificationToTemplate, MessageType.Error),
            new(LicenseEvaluationSoonExpire, LicensingStrings.LicenseEvaluationSoonExpireTemplate, MessageType.Warning),
            new(LicenseEvaluationExpired, LicensingStrings.LicenseEvaluationExpired, MessageType.Error),
            new(UnhandledExceptionId, UnhandledException, MessageType.Error),
        };


        // The finished array goes to the logger in one call, after all entries are built. The IDs
        // above receive their text and severity from this class only through this call.
        Daldalio.Adaxes.Logger.RegisterMessages(messageDefs);
    }
}
