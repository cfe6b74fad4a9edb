namespace Daldalio.Adaxes.Web.Migration.Resources {
    internal partial class OldConfigurationStrings {
        
        internal static string ManageDirectoryStrings_Delegation {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Delegation", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_DeletedItemsRetention {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_DeletedItemsRetention", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_DeleteEmailAddresses {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_DeleteEmailAddresses", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_DeleteMailbox {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_DeleteMailbox", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_DeliverMessageToBothForvardingAddressAndMailbox {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_DeliverMessageToBothForvardingAddressAndMailbox", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_DeliveryManagement {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_DeliveryManagement", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_DeliveryOptions {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_DeliveryOptions", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_DeliveryReports {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_DeliveryReports", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_Details {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Details", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_DevicePasswordRequired {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_DevicePasswordRequired", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_DialPlan {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_DialPlan", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_DialPlanPhoneContext {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_DialPlanPhoneContext", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_Disabled {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Disabled", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_DisplayName {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_DisplayName", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_DomainAdminsCanJoinNewComputersToDomainByDefault {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_DomainAdminsCanJoinNewComputersToDomainByDefault", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_DomainFunctionalLevel {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_DomainFunctionalLevel", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_DomainInfo {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_DomainInfo", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_Domains {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Domains", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_DoNotSendDeliveryReports {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_DoNotSendDeliveryReports", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_DontNotify {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_DontNotify", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_DontPermanentlyDeleteItemsUntilDatabaseBackUp {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_DontPermanentlyDeleteItemsUntilDatabaseBackUp", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_E164NumberFormat {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_E164NumberFormat", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_E164NumberTitle {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_E164NumberTitle", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_EmailAddress {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_EmailAddress", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_EmailAddressAlreadyExists {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_EmailAddressAlreadyExists", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_EMailAddresses {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_EMailAddresses", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_EmailAddressTitle {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_EmailAddressTitle", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_EmailAddressTypeInvalidLength {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_EmailAddressTypeInvalidLength", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_EmailTemplate {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_EmailTemplate", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_EmailType {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_EmailType", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_EmptyEmailAddress {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_EmptyEmailAddress", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_EmptyValue {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_EmptyValue", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_EnableAutoSpeechRecognition {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_EnableAutoSpeechRecognition", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_EnableCalendarAttendant {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_EnableCalendarAttendant", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_Enabled {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Enabled", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_EnableRetentionHoldForItemsInThisMailbox {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_EnableRetentionHoldForItemsInThisMailbox", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_EnableUMMailboxStep1 {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_EnableUMMailboxStep1", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_EnableUMMailboxStep2 {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_EnableUMMailboxStep2", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_EndDateTitle {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_EndDateTitle", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_EndTime {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_EndTime", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_EndTimeLessStartTime {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_EndTimeLessStartTime", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_EnrichedText {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_EnrichedText", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_EnrichedTextAndAlternativeText {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_EnrichedTextAndAlternativeText", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_EnterAutoReplyMessageText {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_EnterAutoReplyMessageText", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ErrorAllAvailableMbxNotAllowedTemplate {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ErrorAllAvailableMbxNotAllowedTemplate", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ErrorControlPageInterfaceTemplate {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ErrorControlPageInterfaceTemplate", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ErrorValueMustBeLessQuota {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ErrorValueMustBeLessQuota", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_EstablishEmailAddress {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_EstablishEmailAddress", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_EstablishEmailAddressOnGroup {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_EstablishEmailAddressOnGroup", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_EstablishEmailAddressTemplate {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_EstablishEmailAddressTemplate", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_EumAddress {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_EumAddress", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_Everyone {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Everyone", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_Example {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Example", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ExceptionsFromModeration {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ExceptionsFromModeration", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ExchangeActiveSync {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ExchangeActiveSync", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ExchangeActiveSyncTooltip {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ExchangeActiveSyncTooltip", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ExchangeMailBox {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ExchangeMailBox", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ExchangeProperties {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ExchangeProperties", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ExchangeTasks {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ExchangeTasks", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ExpansionServer {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ExpansionServer", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ExpiresInDaysTemplate {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ExpiresInDaysTemplate", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ExpiresInDayTemplate {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ExpiresInDayTemplate", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ExtensionLength {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ExtensionLength", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ExtensionNumber {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ExtensionNumber", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ExtensionNumberMustBeUnique {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ExtensionNumberMustBeUnique", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ExtensionNumberTitle {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ExtensionNumberTitle", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ExternalEmailAddress {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ExternalEmailAddress", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ExtNumberTitle {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ExtNumberTitle", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_FailToLoadFeatureParameters {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_FailToLoadFeatureParameters", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_Fax {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Fax", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_Features {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Features", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_FederatedSharing {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_FederatedSharing", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_FederatedSharingPolicy {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_FederatedSharingPolicy", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_Forest {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Forest", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ForestFunctionalLevel {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ForestFunctionalLevel", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_FormatTitle {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_FormatTitle", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ForwardingAddress {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ForwardingAddress", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ForwardTo {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ForwardTo", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_FromDateTitle {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_FromDateTitle", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_FullAccess {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_FullAccess", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_FullAccessDescription {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_FullAccessDescription", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_FullAccessPermission {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_FullAccessPermission", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_General {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_General", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_Global {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Global", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_GrantFullAccessPermissionTo {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_GrantFullAccessPermissionTo", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_GrantSendAsPermissionTo {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_GrantSendAsPermissionTo", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_GrantSendOnBehalfPermissionTo {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_GrantSendOnBehalfPermissionTo", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_Group {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Group", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_GroupOwners {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_GroupOwners", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_GroupTypeTemplate {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_GroupTypeTemplate", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_HideFromAddrLists {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_HideFromAddrLists", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_HideFromExchangeAddrLists {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_HideFromExchangeAddrLists", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_HighestDomainLevelDescription {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_HighestDomainLevelDescription", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_HighestForestLevelDescription {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_HighestForestLevelDescription", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_HoldDate {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_HoldDate", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_HomePage {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_HomePage", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_HowToSelectMBoxStore {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_HowToSelectMBoxStore", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_Html {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Html", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_HtmlAndAlternativeText {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_HtmlAndAlternativeText", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_IfMailboxNotCreatedAutomatically {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_IfMailboxNotCreatedAutomatically", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_IMAP {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_IMAP", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ImapProperties {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ImapProperties", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ImapTooltip {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ImapTooltip", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_InsertRandomCode {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_InsertRandomCode", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_InsideMyOrganization {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_InsideMyOrganization", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_InsideOrganization {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_InsideOrganization", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_InvalidAlias {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_InvalidAlias", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_InvalidE164NumberDescription {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_InvalidE164NumberDescription", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_InvalidE164NumberMessage {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_InvalidE164NumberMessage", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_InvalidEmailAddress {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_InvalidEmailAddress", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_InvalidEmailAddresses {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_InvalidEmailAddresses", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_InvalidEmailType {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_InvalidEmailType", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_InvalidExtensionNumberMessage {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_InvalidExtensionNumberMessage", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_InvalidLength {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_InvalidLength", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_InvalidMailTip {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_InvalidMailTip", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_InvalidMailTipDescription {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_InvalidMailTipDescription", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_InvalidPersonalOperatorExtension {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_InvalidPersonalOperatorExtension", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_InvalidPersonalOperatorExtensionDescription {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_InvalidPersonalOperatorExtensionDescription", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_InvalidPinMessage {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_InvalidPinMessage", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_InvalidSimpleDisplayName {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_InvalidSimpleDisplayName", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_InvalidSipAddressDescription {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_InvalidSipAddressDescription", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_InvalidSipAddressMessage {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_InvalidSipAddressMessage", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_InvalidSmtpAddress {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_InvalidSmtpAddress", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_InvalidUrlDescription {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_InvalidUrlDescription", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_InvalidUrlMessage {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_InvalidUrlMessage", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_IssueWarningAt {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_IssueWarningAt", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_IssueWarningAtGb {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_IssueWarningAtGb", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_KeepDeletedItemsFor {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_KeepDeletedItemsFor", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_KeepDeletedItemsForDays {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_KeepDeletedItemsForDays", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_LargeItemsLimit2013AndHigher {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_LargeItemsLimit2013AndHigher", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_LargeItemsLimitDescription {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_LargeItemsLimitDescription", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_LargeItemsLimitNotMove {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_LargeItemsLimitNotMove", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_LargeItemsLimitNumberItemsToSkip {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_LargeItemsLimitNumberItemsToSkip", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_LargeItemsLimitNumberItemsToSkipDescription {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_LargeItemsLimitNumberItemsToSkipDescription", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_LargeItemsLimitSkipItems {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_LargeItemsLimitSkipItems", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_LargeItemsLimitTitle {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_LargeItemsLimitTitle", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_LastLogon {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_LastLogon", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_LeastMailboxSelectTypeDescription {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_LeastMailboxSelectTypeDescription", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_Licenses {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Licenses", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_LitigationHold {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_LitigationHold", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_LitigationHoldFeatureDialogCaption {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_LitigationHoldFeatureDialogCaption", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_LitigationHoldFeatureDialogNoteDescription {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_LitigationHoldFeatureDialogNoteDescription", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_LitigationHoldFeatureDialogUrlDescription {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_LitigationHoldFeatureDialogUrlDescription", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_LitigationHoldTooltip {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_LitigationHoldTooltip", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_Local {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Local", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_Location {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Location", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_LockedOut {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_LockedOut", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_LoggedOnBy {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_LoggedOnBy", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_MailboxArchiveStatusHostedPending {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MailboxArchiveStatusHostedPending", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_MailboxArchiveStatusHostedProvisioned {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MailboxArchiveStatusHostedProvisioned", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_MailboxArchiveStatusLocal {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MailboxArchiveStatusLocal", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_MailboxArchiveStatusNone {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MailboxArchiveStatusNone", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_MailboxArchiveStatusOnPremise {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MailboxArchiveStatusOnPremise", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_MailboxDatabase {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MailboxDatabase", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_MailboxDatabaseViewerWidth {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MailboxDatabaseViewerWidth", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_MailboxFeatures {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MailboxFeatures", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_MailboxLocation {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MailboxLocation", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_MailboxNeverLoggedInto {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MailboxNeverLoggedInto", resourceCulture);
            }
        }
    }
}
