namespace Daldalio.Adaxes.Web.Migration.Resources {
    internal partial class OldConfigurationStrings {

        internal static string Countries_ME {
            get {
                return ResourceManager.GetString("Countries_ME", resourceCulture);
            }
        }
        
        internal static string Countries_MF {
            get {
                return ResourceManager.GetString("Countries_MF", resourceCulture);
            }
        }
        
        internal static string Countries_MG {
            get {
                return ResourceManager.GetString("Countries_MG", resourceCulture);
            }
        }
        
        internal static string Countries_MH {
            get {
                return ResourceManager.GetString("Countries_MH", resourceCulture);
            }
        }
        
        internal static string Countries_MK {
            get {
                return ResourceManager.GetString("Countries_MK", resourceCulture);
            }
        }
        
        internal static string Countries_ML {
            get {
                return ResourceManager.GetString("Countries_ML", resourceCulture);
            }
        }
        
        internal static string Countries_MM {
            get {
                return ResourceManager.GetString("Countries_MM", resourceCulture);
            }
        }
        
        internal static string Countries_MN {
            get {
                return ResourceManager.GetString("Countries_MN", resourceCulture);
            }
        }
        
        internal static string Countries_MO {
            get {
                return ResourceManager.GetString("Countries_MO", resourceCulture);
            }
        }
        
        internal static string Countries_MP {
            get {
                return ResourceManager.GetString("Countries_MP", resourceCulture);
            }
        }
        
        internal static string Countries_MQ {
            get {
                return ResourceManager.GetString("Countries_MQ", resourceCulture);
            }
        }
        
        internal static string Countries_MR {
            get {
                return ResourceManager.GetString("Countries_MR", resourceCulture);
            }
        }
        
        internal static string Countries_MS {
            get {
                return ResourceManager.GetString("Countries_MS", resourceCulture);
            }
        }
        
        internal static string Countries_MT {
            get {
                return ResourceManager.GetString("Countries_MT", resourceCulture);
            }
        }
        
        internal static string Countries_MU {
            get {
                return ResourceManager.GetString("Countries_MU", resourceCulture);
            }
        }
        
        internal static string Countries_MV {
            get {
                return ResourceManager.GetString("Countries_MV", resourceCulture);
            }
        }
        
        internal static string Countries_MW {
            get {
                return ResourceManager.GetString("Countries_MW", resourceCulture);
            }
        }
        
        internal static string Countries_MX {
            get {
                return ResourceManager.GetString("Countries_MX", resourceCulture);
            }
        }
        
        internal static string Countries_MY {
            get {
                return ResourceManager.GetString("Countries_MY", resourceCulture);
            }
        }
        
        internal static string Countries_MZ {
            get {
                return ResourceManager.GetString("Countries_MZ", resourceCulture);
            }
        }
        
        internal static string Countries_NA {
            get {
                return ResourceManager.GetString("Countries_NA", resourceCulture);
            }
        }
        
        internal static string Countries_NC {
            get {
                return ResourceManager.GetString("Countries_NC", resourceCulture);
            }
        }
        
        internal static string Countries_NE {
            get {
                return ResourceManager.GetString("Countries_NE", resourceCulture);
            }
        }
        
        internal static string Countries_NF {
            get {
                return ResourceManager.GetString("Countries_NF", resourceCulture);
            }
        }
        
        internal static string Countries_NG {
            get {
                return ResourceManager.GetString("Countries_NG", resourceCulture);
            }
        }
        
        internal static string Countries_NI {
            get {
                return ResourceManager.GetString("Countries_NI", resourceCulture);
            }
        }
        
        internal static string Countries_NL {
            get {
                return ResourceManager.GetString("Countries_NL", resourceCulture);
            }
        }
        
        internal static string Countries_NO {
            get {
                return ResourceManager.GetString("Countries_NO", resourceCulture);
            }
        }
        
        internal static string Countries_NP {
            get {
                return ResourceManager.GetString("Countries_NP", resourceCulture);
            }
        }
        
        internal static string Countries_NR {
            get {
                return ResourceManager.GetString("Countries_NR", resourceCulture);
            }
        }
        
        internal static string Countries_NU {
            get {
                return ResourceManager.GetString("Countries_NU", resourceCulture);
            }
        }
        
        internal static string Countries_NZ {
            get {
                return ResourceManager.GetString("Countries_NZ", resourceCulture);
            }
        }
        
        internal static string Countries_OM {
            get {
                return ResourceManager.GetString("Countries_OM", resourceCulture);
            }
        }
        
        internal static string Countries_PA {
            get {
                return ResourceManager.GetString("Countries_PA", resourceCulture);
            }
        }
        
        internal static string Countries_PE {
            get {
                return ResourceManager.GetString("Countries_PE", resourceCulture);
            }
        }
        
        internal static string Countries_PF {
            get {
                return ResourceManager.GetString("Countries_PF", resourceCulture);
            }
        }
        
        internal static string Countries_PG {
            get {
                return ResourceManager.GetString("Countries_PG", resourceCulture);
            }
        }
        
        internal static string Countries_PH {
            get {
                return ResourceManager.GetString("Countries_PH", resourceCulture);
            }
        }
        
        internal static string Countries_PK {
            get {
                return ResourceManager.GetString("Countries_PK", resourceCulture);
            }
        }
        
        internal static string Countries_PL {
            get {
                return ResourceManager.GetString("Countries_PL", resourceCulture);
            }
        }
        
        internal static string Countries_PM {
            get {
                return ResourceManager.GetString("Countries_PM", resourceCulture);
            }
        }
        
        internal static string Countries_PN {
            get {
                return ResourceManager.GetString("Countries_PN", resourceCulture);
            }
        }
        
        internal static string Countries_PR {
            get {
                return ResourceManager.GetString("Countries_PR", resourceCulture);
            }
        }
        
        internal static string Countries_PS {
            get {
                return ResourceManager.GetString("Countries_PS", resourceCulture);
            }
        }
        
        internal static string Countries_PT {
            get {
                return ResourceManager.GetString("Countries_PT", resourceCulture);
            }
        }
        
        internal static string Countries_PW {
            get {
                return ResourceManager.GetString("Countries_PW", resourceCulture);
            }
        }
        
        internal static string Countries_PY {
            get {
                return ResourceManager.GetString("Countries_PY", resourceCulture);
            }
        }
        
        internal static string Countries_QA {
            get {
                return ResourceManager.GetString("Countries_QA", resourceCulture);
            }
        }
        
        internal static string Countries_RE {
            get {
                return ResourceManager.GetString("Countries_RE", resourceCulture);
            }
        }
        
        internal static string Countries_RO {
            get {
                return ResourceManager.GetString("Countries_RO", resourceCulture);
            }
        }
        
        internal static string Countries_RS {
            get {
                return ResourceManager.GetString("Countries_RS", resourceCulture);
            }
        }
        
        internal static string Countries_RU {
            get {
                return ResourceManager.GetString("Countries_RU", resourceCulture);
            }
        }
        
        internal static string Countries_RW {
            get {
                return ResourceManager.GetString("Countries_RW", resourceCulture);
            }
        }
        
        internal static string Countries_SA {
            get {
                return ResourceManager.GetString("Countries_SA", resourceCulture);
            }
        }
        
        internal static string Countries_SB {
            get {
                return ResourceManager.GetString("Countries_SB", resourceCulture);
            }
        }
        
        internal static string Countries_SC {
            get {
                return ResourceManager.GetString("Countries_SC", resourceCulture);
            }
        }
        
        internal static string Countries_SD {
            get {
                return ResourceManager.GetString("Countries_SD", resourceCulture);
            }
        }
        
        internal static string Countries_SE {
            get {
                return ResourceManager.GetString("Countries_SE", resourceCulture);
            }
        }
        
        internal static string Countries_SG {
            get {
                return ResourceManager.GetString("Countries_SG", resourceCulture);
            }
        }
        
        internal static string Countries_SH {
            get {
                return ResourceManager.GetString("Countries_SH", resourceCulture);
            }
        }
        
        internal static string Countries_SI {
            get {
                return ResourceManager.GetString("Countries_SI", resourceCulture);
            }
        }
        
        internal static string Countries_SJ {
            get {
                return ResourceManager.GetString("Countries_SJ", resourceCulture);
            }
        }
        
        internal static string Countries_SK {
            get {
                return ResourceManager.GetString("Countries_SK", resourceCulture);
            }
        }
        
        internal static string Countries_SL {
            get {
                return ResourceManager.GetString("Countries_SL", resourceCulture);
            }
        }
        
        internal static string Countries_SM {
            get {
                return ResourceManager.GetString("Countries_SM", resourceCulture);
            }
        }
        
        internal static string Countries_SN {
            get {
                return ResourceManager.GetString("Countries_SN", resourceCulture);
            }
        }
        
        internal static string Countries_SO {
            get {
                return ResourceManager.GetString("Countries_SO", resourceCulture);
            }
        }
        
        internal static string Countries_SR {
            get {
                return ResourceManager.GetString("Countries_SR", resourceCulture);
            }
        }
        
        internal static string Countries_ST {
            get {
                return ResourceManager.GetString("Countries_ST", resourceCulture);
            }
        }
        
        internal static string Countries_SV {
            get {
                return ResourceManager.GetString("Countries_SV", resourceCulture);
            }
        }
        
        internal static string Countries_SY {
            get {
                return ResourceManager.GetString("Countries_SY", resourceCulture);
            }
        }
        
        internal static string Countries_SZ {
            get {
                return ResourceManager.GetString("Countries_SZ", resourceCulture);
            }
        }
        
        internal static string Countries_TC {
            get {
                return ResourceManager.GetString("Countries_TC", resourceCulture);
            }
        }
        
        internal static string Countries_TD {
            get {
                return ResourceManager.GetString("Countries_TD", resourceCulture);
            }
        }
        
        internal static string Countries_TF {
            get {
                return ResourceManager.GetString("Countries_TF", resourceCulture);
            }
        }
        
        internal static string Countries_TG {
            get {
                return ResourceManager.GetString("Countries_TG", resourceCulture);
            }
        }
        
        internal static string Countries_TH {
            get {
                return ResourceManager.GetString("Countries_TH", resourceCulture);
            }
        }
        
        internal static string Countries_TJ {
            get {
                return ResourceManager.GetString("Countries_TJ", resourceCulture);
            }
        }
        
        internal static string Countries_TK {
            get {
                return ResourceManager.GetString("Countries_TK", resourceCulture);
            }
        }
        
        internal static string Countries_TL {
            get {
                return ResourceManager.GetString("Countries_TL", resourceCulture);
            }
        }
        
        internal static string Countries_TM {
            get {
                return ResourceManager.GetString("Countries_TM", resourceCulture);
            }
        }
        
        internal static string Countries_TN {
            get {
                return ResourceManager.GetString("Countries_TN", resourceCulture);
            }
        }
        
        internal static string Countries_TO {
            get {
                return ResourceManager.GetString("Countries_TO", resourceCulture);
            }
        }
        
        internal static string Countries_TR {
            get {
                return ResourceManager.GetString("Countries_TR", resourceCulture);
            }
        }
        
        internal static string Countries_TT {
            get {
                return ResourceManager.GetString("Countries_TT", resourceCulture);
            }
        }
        
        internal static string Countries_TV {
            get {
                return ResourceManager.GetString("Countries_TV", resourceCulture);
            }
        }
        
        internal static string Countries_TW {
            get {
                return ResourceManager.GetString("Countries_TW", resourceCulture);
            }
        }
        
        internal static string Countries_TZ {
            get {
                return ResourceManager.GetString("Countries_TZ", resourceCulture);
            }
        }
        
        internal static string Countries_UA {
            get {
                return ResourceManager.GetString("Countries_UA", resourceCulture);
            }
        }
        
        internal static string Countries_UG {
            get {
                return ResourceManager.GetString("Countries_UG", resourceCulture);
            }
        }
        
        internal static string Countries_UM {
            get {
                return ResourceManager.GetString("Countries_UM", resourceCulture);
            }
        }
        
        internal static string Countries_US {
            get {
                return ResourceManager.GetString("Countries_US", resourceCulture);
            }
        }
        
        internal static string Countries_UY {
            get {
                return ResourceManager.GetString("Countries_UY", resourceCulture);
            }
        }
        
        internal static string Countries_UZ {
            get {
                return ResourceManager.GetString("Countries_UZ", resourceCulture);
            }
        }
        
        internal static string Countries_VA {
            get {
                return ResourceManager.GetString("Countries_VA", resourceCulture);
            }
        }
        
        internal static string Countries_VC {
            get {
                return ResourceManager.GetString("Countries_VC", resourceCulture);
            }
        }
        
        internal static string Countries_VE {
            get {
                return ResourceManager.GetString("Countries_VE", resourceCulture);
            }
        }
        
        internal static string Countries_VG {
            get {
                return ResourceManager.GetString("Countries_VG", resourceCulture);
            }
        }
        
        internal static string Countries_VI {
            get {
                return ResourceManager.GetString("Countries_VI", resourceCulture);
            }
        }
        
        internal static string Countries_VN {
            get {
                return ResourceManager.GetString("Countries_VN", resourceCulture);
            }
        }
        
        internal static string Countries_VU {
            get {
                return ResourceManager.GetString("Countries_VU", resourceCulture);
            }
        }
        
        internal static string Countries_WF {
            get {
                return ResourceManager.GetString("Countries_WF", resourceCulture);
            }
        }
        
        internal static string Countries_WS {
            get {
                return ResourceManager.GetString("Countries_WS", resourceCulture);
            }
        }
        
        internal static string Countries_YE {
            get {
                return ResourceManager.GetString("Countries_YE", resourceCulture);
            }
        }
        
        internal static string Countries_YT {
            get {
                return ResourceManager.GetString("Countries_YT", resourceCulture);
            }
        }
        
        internal static string Countries_ZA {
            get {
                return ResourceManager.GetString("Countries_ZA", resourceCulture);
            }
        }
        
        internal static string Countries_ZM {
            get {
                return ResourceManager.GetString("Countries_ZM", resourceCulture);
            }
        }
        
        internal static string Countries_ZW {
            get {
                return ResourceManager.GetString("Countries_ZW", resourceCulture);
            }
        }
        
        internal static string HomeStrings_Actions {
            get {
                return ResourceManager.GetString("HomeStrings_Actions", resourceCulture);
            }
        }
        
        internal static string HomeStrings_ActiveDirectory {
            get {
                return ResourceManager.GetString("HomeStrings_ActiveDirectory", resourceCulture);
            }
        }
        
        internal static string HomeStrings_BusinessUnits {
            get {
                return ResourceManager.GetString("HomeStrings_BusinessUnits", resourceCulture);
            }
        }
        
        internal static string HomeStrings_NoGroupsFound {
            get {
                return ResourceManager.GetString("HomeStrings_NoGroupsFound", resourceCulture);
            }
        }
        
        internal static string HomeStrings_SelectedGroups {
            get {
                return ResourceManager.GetString("HomeStrings_SelectedGroups", resourceCulture);
            }
        }
        
        internal static string HomeStrings_SelectNewObjectLocation {
            get {
                return ResourceManager.GetString("HomeStrings_SelectNewObjectLocation", resourceCulture);
            }
        }
        
        internal static string HomeStrings_StepTemplate {
            get {
                return ResourceManager.GetString("HomeStrings_StepTemplate", resourceCulture);
            }
        }
        
        internal static string HomeStrings_WhatIsActiveDirectory {
            get {
                return ResourceManager.GetString("HomeStrings_WhatIsActiveDirectory", resourceCulture);
            }
        }
        
        internal static string HomeStrings_WhatIsBusinessUnits {
            get {
                return ResourceManager.GetString("HomeStrings_WhatIsBusinessUnits", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_AcceptMessagesFrom {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_AcceptMessagesFrom", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_AccountOptions {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_AccountOptions", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ActiveSyncDetails {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ActiveSyncDetails", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ActiveSyncMailboxPolicyCaption {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ActiveSyncMailboxPolicyCaption", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ActiveSyncPolicyCaption {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ActiveSyncPolicyCaption", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_AdditionalProperties {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_AdditionalProperties", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_AdditionalUMExtensions {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_AdditionalUMExtensions", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_AddProperty {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_AddProperty", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_Address {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Address", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_AddressBookPolicy {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_AddressBookPolicy", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_AddressBookPolicyCaption {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_AddressBookPolicyCaption", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_AddressExtension {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_AddressExtension", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_AddUMExtension {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_AddUMExtension", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_AdministarativeGroupViewerWidth {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_AdministarativeGroupViewerWidth", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_AdministrativeGroup {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_AdministrativeGroup", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_Advanced {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Advanced", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_AdvancedLink {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_AdvancedLink", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_Alias {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Alias", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_AliasPropertyExampleDescription {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_AliasPropertyExampleDescription", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_AliasTemplate {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_AliasTemplate", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_AllowDivertCalls {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_AllowDivertCalls", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_Allowed {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Allowed", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_AllowedMailboxStores {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_AllowedMailboxStores", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_AllowUMCallsFromNonUsers {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_AllowUMCallsFromNonUsers", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_AllowUsersConfigureAnsweringRules {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_AllowUsersConfigureAnsweringRules", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_AllowUsersReceiveFaxes {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_AllowUsersReceiveFaxes", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_AllSenders {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_AllSenders", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_AllSendersCanSendMessagesToRecipient {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_AllSendersCanSendMessagesToRecipient", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_AllSendersCanSendMessagesToRecipient1 {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_AllSendersCanSendMessagesToRecipient1", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_AlreadyExists {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_AlreadyExists", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_AlreadyExpired {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_AlreadyExpired", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ArchiveDatabase {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ArchiveDatabase", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ArchiveDatabaseViewerWidth {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ArchiveDatabaseViewerWidth", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ArchiveMailbox {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ArchiveMailbox", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ArchiveQuota {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ArchiveQuota", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_Archiving {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Archiving", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ArchivingDisabledDescription {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ArchivingDisabledDescription", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ArchivingDisabledTitle {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ArchivingDisabledTitle", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ArchivingTooltip {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ArchivingTooltip", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_AssignAsBackupDC {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_AssignAsBackupDC", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_AssignAsPreWin2000 {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_AssignAsPreWin2000", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_AssociatedUMDialPlan {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_AssociatedUMDialPlan", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_AuthenticatedUsers {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_AuthenticatedUsers", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_AutoGeneratePIN {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_AutoGeneratePIN", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_AutomateProcessing {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_AutomateProcessing", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_AutomaticReplies {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_AutomaticReplies", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_AutomaticRepliesDisabled {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_AutomaticRepliesDisabled", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_AutomaticRepliesEnabled {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_AutomaticRepliesEnabled", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_AutoReplyMessagePanelTitle {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_AutoReplyMessagePanelTitle", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_AutoReplyTo {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_AutoReplyTo", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_AutoReplyToSendersOutsideOrg {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_AutoReplyToSendersOutsideOrg", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_AutoUpdateAddresses {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_AutoUpdateAddresses", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_BadItemsLimitDescription {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_BadItemsLimitDescription", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_BadItemsLimitDoNotMove {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_BadItemsLimitDoNotMove", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_BadItemsLimitMaximumNumberItemsToSkip {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_BadItemsLimitMaximumNumberItemsToSkip", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_BadItemsLimitMaximumNumberItemsToSkipDescription {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_BadItemsLimitMaximumNumberItemsToSkipDescription", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_BadItemsLimitSkipCorruptedItems {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_BadItemsLimitSkipCorruptedItems", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_BadItemsLimitTitle {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_BadItemsLimitTitle", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_BestBodyFormat {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_BestBodyFormat", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_Blocked {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Blocked", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_BusinessCategory {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_BusinessCategory", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_CalendarAttendantDisabled {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_CalendarAttendantDisabled", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_CalendarAttendantEnabled {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_CalendarAttendantEnabled", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_CalendarSettings {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_CalendarSettings", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ChangePassword {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ChangePassword", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ChooseMailboxStore {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ChooseMailboxStore", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ChoosePassword {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ChoosePassword", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ClickForDetails {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ClickForDetails", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ConfigureUMSettings {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ConfigureUMSettings", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ConfirmationColon {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ConfirmationColon", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ConstraintViolatedTemplate {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ConstraintViolatedTemplate", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_Contact {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Contact", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_CreateArchiveStorage {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_CreateArchiveStorage", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_CreateMailbox {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_CreateMailbox", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_CreateNewMailbox {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_CreateNewMailbox", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_CreateNewMailBoxTemplate {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_CreateNewMailBoxTemplate", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_CurrentDatabaseColon {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_CurrentDatabaseColon", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_CustomAddress {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_CustomAddress", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_CustomAttributes {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_CustomAttributes", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_CustomEmailAddrTypeExample {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_CustomEmailAddrTypeExample", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_CustomizeProtocolRadioButton {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_CustomizeProtocolRadioButton", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_Database {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Database", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_DataValidationErrors {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_DataValidationErrors", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_Default {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Default", resourceCulture);
            }
        }
    }
}
