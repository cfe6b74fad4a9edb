namespace Daldalio.Adaxes.Web.Migration.Resources {
    internal partial class OldConfigurationStrings {
        
        internal static string ManageDirectoryStrings_SelectForestLevel {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SelectForestLevel", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SelectMailboxOrMailEnabledUser {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SelectMailboxOrMailEnabledUser", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SelectMailboxStore {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SelectMailboxStore", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SelectMobileDeviceMailboxPolicy {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SelectMobileDeviceMailboxPolicy", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SelectModeratorCaption {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SelectModeratorCaption", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SelectModeratorTitle {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SelectModeratorTitle", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SelectOutlookWebAppPolicy {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SelectOutlookWebAppPolicy", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SelectSenderCaption {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SelectSenderCaption", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SelectSenderTitle {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SelectSenderTitle", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SelectTrustee {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SelectTrustee", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SelectUMMailboxPolicy {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SelectUMMailboxPolicy", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SelectUnifiedMessagingPolicy {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SelectUnifiedMessagingPolicy", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SelectUser {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SelectUser", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SelectUserOrSecurityGroup {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SelectUserOrSecurityGroup", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_Self {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Self", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SendAs {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SendAs", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SendAsDescription {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SendAsDescription", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SendAutomaticReplies {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SendAutomaticReplies", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SendAutomaticRepliesOof {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SendAutomaticRepliesOof", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SendDeliveryReports {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SendDeliveryReports", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SendDeliveryReportsToManager {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SendDeliveryReportsToManager", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SendDeliveryReportsToOriginator {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SendDeliveryReportsToOriginator", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_Sender {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Sender", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SendersInContactsList {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SendersInContactsList", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SendingMessageSize {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SendingMessageSize", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SendOnBehalfOf {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SendOnBehalfOf", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SendOnBehalfOfDescription {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SendOnBehalfOfDescription", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SendOutOfOfficeMessageToOriginator {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SendOutOfOfficeMessageToOriginator", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SendReplyWithMessage {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SendReplyWithMessage", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SendSmsVerificationCode {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SendSmsVerificationCode", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SetAsExternal {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SetAsExternal", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SetAsPrimary {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SetAsPrimary", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SetAsReply {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SetAsReply", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SetPrimaryExternalButtonWidth {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SetPrimaryExternalButtonWidth", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SharingEnabled {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SharingEnabled", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SharingPolicy {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SharingPolicy", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SharingPolicyCaption {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SharingPolicyCaption", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ShowAllProperties {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ShowAllProperties", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ShowCreateMailboxFormAfterCreation {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ShowCreateMailboxFormAfterCreation", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ShowWellKnownSecurityPrincipals {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ShowWellKnownSecurityPrincipals", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SignInStatus {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SignInStatus", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SimpleDisplayName {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SimpleDisplayName", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SipAddressFormat {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SipAddressFormat", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SipAddressTitle {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SipAddressTitle", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SizeUsed {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SizeUsed", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SizeUsedOf {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SizeUsedOf", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SmsTextColon {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SmsTextColon", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SmsTextEditorExample {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SmsTextEditorExample", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SmtpAddress {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SmtpAddress", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SpecifyDateAndTime {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SpecifyDateAndTime", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SpecifyEmailAddress {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SpecifyEmailAddress", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SpecifyEmailAddressType {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SpecifyEmailAddressType", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SpecifySenders {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SpecifySenders", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SpecifyWhatToMove {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SpecifyWhatToMove", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SpecifyWhatToMoveArchive {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SpecifyWhatToMoveArchive", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SpecifyWhatToMoveArchivePrimary {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SpecifyWhatToMoveArchivePrimary", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SpecifyWhatToMovePrimary {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SpecifyWhatToMovePrimary", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_SpellOut {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SpellOut", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_StartDateMustBeBeforeEndDate {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_StartDateMustBeBeforeEndDate", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_StartDateTitle {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_StartDateTitle", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_StartTime {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_StartTime", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_Status {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Status", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_StorageQuotas {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_StorageQuotas", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_StorageQuotasTitle {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_StorageQuotasTitle", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_TargetArchiveDatabase {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_TargetArchiveDatabase", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_TargetArchiveDatabaseTitle {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_TargetArchiveDatabaseTitle", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_TargetMailboxDatabase {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_TargetMailboxDatabase", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_TargetMailboxDatabaseTitle {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_TargetMailboxDatabaseTitle", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_Tenant {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Tenant", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_Text {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Text", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_TNEF {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_TNEF", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ToDateTitle {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ToDateTitle", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_TotalItems {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_TotalItems", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_TrustedSenders {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_TrustedSenders", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_TrustedSendersDescription {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_TrustedSendersDescription", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_TypePIN {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_TypePIN", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_UmAddressExtension {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_UmAddressExtension", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_UMDescription {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_UMDescription", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_UMDetailsValueWidth {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_UMDetailsValueWidth", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_UMDialPlan {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_UMDialPlan", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_UmDialPlanNotSpecified {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_UmDialPlanNotSpecified", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_UMDialPlanTitle {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_UMDialPlanTitle", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_UMMailboxConfiguration {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_UMMailboxConfiguration", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_UMMailboxPolicy {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_UMMailboxPolicy", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_UMMailboxPolicyTitle {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_UMMailboxPolicyTitle", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_UMSettingsTitle {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_UMSettingsTitle", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_UnableOpenWindowPopupBlocker {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_UnableOpenWindowPopupBlocker", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_UnifiedMessaging {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_UnifiedMessaging", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_UnifiedMessagingPolicyCaption {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_UnifiedMessagingPolicyCaption", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_UnifiedMessagingTooltip {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_UnifiedMessagingTooltip", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_Universal {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Universal", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_UnknownOperationNameTemplate {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_UnknownOperationNameTemplate", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_Unlimited {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Unlimited", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_UnspecifiedParameter {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_UnspecifiedParameter", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_UpToDateNotifications {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_UpToDateNotifications", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_UpToDateNotificationsTooltip {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_UpToDateNotificationsTooltip", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_UrlTitle {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_UrlTitle", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_UseMailboxDatabaseDefaults {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_UseMailboxDatabaseDefaults", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_UseMapiRichTextFormat {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_UseMapiRichTextFormat", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_UseProtocolDefault {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_UseProtocolDefault", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_User {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_User", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_UserInitiatedSynchronization {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_UserInitiatedSynchronization", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_UserInitiatedSynchronizationTooltip {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_UserInitiatedSynchronizationTooltip", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_UserMustChangePassword {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_UserMustChangePassword", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_UserOrGroupThatCanJoinToDomain {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_UserOrGroupThatCanJoinToDomain", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_UsersSelectedTemplate {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_UsersSelectedTemplate", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ValueMustBeGreaterThan {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ValueMustBeGreaterThan", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_Version {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Version", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ViewExamples {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ViewExamples", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_ViewPasswordPolicy {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ViewPasswordPolicy", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_Yes {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Yes", resourceCulture);
            }
        }
        
        internal static string ManageDirectoryStrings_YouAreNotAllowedToChangeProperty {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_YouAreNotAllowedToChangeProperty", resourceCulture);
            }
        }
        
        internal static string PasswordSelfServiceStrings_AnswerCannotPartQuestion {
            get {
                return ResourceManager.GetString("PasswordSelfServiceStrings_AnswerCannotPartQuestion", resourceCulture);
            }
        }
        
        internal static string PasswordSelfServiceStrings_AnswerColon {
            get {
                return ResourceManager.GetString("PasswordSelfServiceStrings_AnswerColon", resourceCulture);
            }
        }
        
        internal static string PasswordSelfServiceStrings_AnswerMismatch {
            get {
                return ResourceManager.GetString("PasswordSelfServiceStrings_AnswerMismatch", resourceCulture);
            }
        }
        
        internal static string PasswordSelfServiceStrings_AnswerMismatchDescription {
            get {
                return ResourceManager.GetString("PasswordSelfServiceStrings_AnswerMismatchDescription", resourceCulture);
            }
        }
        
        internal static string PasswordSelfServiceStrings_AnswerTooShortDescription {
            get {
                return ResourceManager.GetString("PasswordSelfServiceStrings_AnswerTooShortDescription", resourceCulture);
            }
        }
        
        internal static string PasswordSelfServiceStrings_ConfirmColon {
            get {
                return ResourceManager.GetString("PasswordSelfServiceStrings_ConfirmColon", resourceCulture);
            }
        }
        
        internal static string PasswordSelfServiceStrings_EmailAddressFormTitle {
            get {
                return ResourceManager.GetString("PasswordSelfServiceStrings_EmailAddressFormTitle", resourceCulture);
            }
        }
        
        internal static string PasswordSelfServiceStrings_EnrollPageTitle {
            get {
                return ResourceManager.GetString("PasswordSelfServiceStrings_EnrollPageTitle", resourceCulture);
            }
        }
        
        internal static string PasswordSelfServiceStrings_HideAnswer {
            get {
                return ResourceManager.GetString("PasswordSelfServiceStrings_HideAnswer", resourceCulture);
            }
        }
        
        internal static string PasswordSelfServiceStrings_IdentialAnswersNotAllowed {
            get {
                return ResourceManager.GetString("PasswordSelfServiceStrings_IdentialAnswersNotAllowed", resourceCulture);
            }
        }
        
        internal static string PasswordSelfServiceStrings_IdenticalQuestionsAreNotAllowed {
            get {
                return ResourceManager.GetString("PasswordSelfServiceStrings_IdenticalQuestionsAreNotAllowed", resourceCulture);
            }
        }
        
        internal static string PasswordSelfServiceStrings_InvalidAnswer {
            get {
                return ResourceManager.GetString("PasswordSelfServiceStrings_InvalidAnswer", resourceCulture);
            }
        }
        
        internal static string PasswordSelfServiceStrings_InvalidQuestion {
            get {
                return ResourceManager.GetString("PasswordSelfServiceStrings_InvalidQuestion", resourceCulture);
            }
        }
        
        internal static string PasswordSelfServiceStrings_InvalidUserName {
            get {
                return ResourceManager.GetString("PasswordSelfServiceStrings_InvalidUserName", resourceCulture);
            }
        }
        
        internal static string PasswordSelfServiceStrings_InvalidUserNameDescription {
            get {
                return ResourceManager.GetString("PasswordSelfServiceStrings_InvalidUserNameDescription", resourceCulture);
            }
        }
        
        internal static string PasswordSelfServiceStrings_PasswordSelfService {
            get {
                return ResourceManager.GetString("PasswordSelfServiceStrings_PasswordSelfService", resourceCulture);
            }
        }
        
        internal static string PasswordSelfServiceStrings_PssResetPasswordEnrolled {
            get {
                return ResourceManager.GetString("PasswordSelfServiceStrings_PssResetPasswordEnrolled", resourceCulture);
            }
        }
        
        internal static string PasswordSelfServiceStrings_PssResetPasswordUnlockAccount {
            get {
                return ResourceManager.GetString("PasswordSelfServiceStrings_PssResetPasswordUnlockAccount", resourceCulture);
            }
        }
        
        internal static string PasswordSelfServiceStrings_PssResetPasswordUnlockAccountEnrolled {
            get {
                return ResourceManager.GetString("PasswordSelfServiceStrings_PssResetPasswordUnlockAccountEnrolled", resourceCulture);
            }
        }
        
        internal static string PasswordSelfServiceStrings_PssUnlockAccount {
            get {
                return ResourceManager.GetString("PasswordSelfServiceStrings_PssUnlockAccount", resourceCulture);
            }
        }
        
        internal static string PasswordSelfServiceStrings_QuestionColon {
            get {
                return ResourceManager.GetString("PasswordSelfServiceStrings_QuestionColon", resourceCulture);
            }
        }
        
        internal static string PasswordSelfServiceStrings_QuestionMinLengthDescription {
            get {
                return ResourceManager.GetString("PasswordSelfServiceStrings_QuestionMinLengthDescription", resourceCulture);
            }
        }
        
        internal static string PasswordSelfServiceStrings_QuestionNumberTemplate {
            get {
                return ResourceManager.GetString("PasswordSelfServiceStrings_QuestionNumberTemplate", resourceCulture);
            }
        }
        
        internal static string PasswordSelfServiceStrings_Resend {
            get {
                return ResourceManager.GetString("PasswordSelfServiceStrings_Resend", resourceCulture);
            }
        }
        
        internal static string PasswordSelfServiceStrings_SelfPasswordResetTitle {
            get {
                return ResourceManager.GetString("PasswordSelfServiceStrings_SelfPasswordResetTitle", resourceCulture);
            }
        }
        
        internal static string PasswordSelfServiceStrings_SelfPasswordResetWizardDescription {
            get {
                return ResourceManager.GetString("PasswordSelfServiceStrings_SelfPasswordResetWizardDescription", resourceCulture);
            }
        }
        
        internal static string PasswordSelfServiceStrings_ShowAnswer {
            get {
                return ResourceManager.GetString("PasswordSelfServiceStrings_ShowAnswer", resourceCulture);
            }
        }
        
        internal static string PasswordSelfServiceStrings_ShowAnswerTitle {
            get {
                return ResourceManager.GetString("PasswordSelfServiceStrings_ShowAnswerTitle", resourceCulture);
            }
        }
        
        internal static string PasswordSelfServiceStrings_SpecifyAnswer {
            get {
                return ResourceManager.GetString("PasswordSelfServiceStrings_SpecifyAnswer", resourceCulture);
            }
        }
        
        internal static string PasswordSelfServiceStrings_SpecifyAnswerDescription {
            get {
                return ResourceManager.GetString("PasswordSelfServiceStrings_SpecifyAnswerDescription", resourceCulture);
            }
        }
        
        internal static string PasswordSelfServiceStrings_SpecifyQuestion {
            get {
                return ResourceManager.GetString("PasswordSelfServiceStrings_SpecifyQuestion", resourceCulture);
            }
        }
        
        internal static string PasswordSelfServiceStrings_SpecifyQuestionDescription {
            get {
                return ResourceManager.GetString("PasswordSelfServiceStrings_SpecifyQuestionDescription", resourceCulture);
            }
        }
        
        internal static string PasswordSelfServiceStrings_UserNameColon {
            get {
                return ResourceManager.GetString("PasswordSelfServiceStrings_UserNameColon", resourceCulture);
            }
        }
        
        internal static string PasswordSelfServiceStrings_UserNameExample {
            get {
                return ResourceManager.GetString("PasswordSelfServiceStrings_UserNameExample", resourceCulture);
            }
        }
        
        internal static string PasswordSelfServiceStrings_UsernameRValError {
            get {
                return ResourceManager.GetString("PasswordSelfServiceStrings_UsernameRValError", resourceCulture);
            }
        }
        
        internal static string PasswordSelfServiceStrings_UsernameRValErrorDescription {
            get {
                return ResourceManager.GetString("PasswordSelfServiceStrings_UsernameRValErrorDescription", resourceCulture);
            }
        }
        
        internal static string PasswordSelfServiceStrings_VerificationCode {
            get {
                return ResourceManager.GetString("PasswordSelfServiceStrings_VerificationCode", resourceCulture);
            }
        }
        
        internal static string PasswordSelfServiceStrings_VerificationCodeRValError {
            get {
                return ResourceManager.GetString("PasswordSelfServiceStrings_VerificationCodeRValError", resourceCulture);
            }
        }
        
        internal static string PasswordSelfServiceStrings_VerificationCodeRValErrorDescription {
            get {
                return ResourceManager.GetString("PasswordSelfServiceStrings_VerificationCodeRValErrorDescription", resourceCulture);
            }
        }
        
        internal static string ReportsStrings_AccountStatus {
            get {
                return ResourceManager.GetString("ReportsStrings_AccountStatus", resourceCulture);
            }
        }
        
        internal static string ReportsStrings_ComputerReports {
            get {
                return ResourceManager.GetString("ReportsStrings_ComputerReports", resourceCulture);
            }
        }
        
        internal static string ReportsStrings_DeliverySettings {
            get {
                return ResourceManager.GetString("ReportsStrings_DeliverySettings", resourceCulture);
            }
        }
        
        internal static string ReportsStrings_DistributionList {
            get {
                return ResourceManager.GetString("ReportsStrings_DistributionList", resourceCulture);
            }
        }
        
        internal static string ReportsStrings_ExchnageReports {
            get {
                return ResourceManager.GetString("ReportsStrings_ExchnageReports", resourceCulture);
            }
        }
        
        internal static string ReportsStrings_FeatureBased {
            get {
                return ResourceManager.GetString("ReportsStrings_FeatureBased", resourceCulture);
            }
        }
        
        internal static string ReportsStrings_General {
            get {
                return ResourceManager.GetString("ReportsStrings_General", resourceCulture);
            }
        }
    }
}
