namespace Daldalio.Adaxes.Web.Migration.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal partial class OldConfigurationStrings {
        
        internal static string Strings_MyDepartmentDescription {
            get {
                return ResourceManager.GetString("Strings_MyDepartmentDescription", resourceCulture);
            }
        }
        
        internal static string Strings_MyFavorites {
            get {
                return ResourceManager.GetString("Strings_MyFavorites", resourceCulture);
            }
        }
        
        internal static string Strings_MyManagedObjects {
            get {
                return ResourceManager.GetString("Strings_MyManagedObjects", resourceCulture);
            }
        }
        
        internal static string Strings_MyManagedObjectsDescription {
            get {
                return ResourceManager.GetString("Strings_MyManagedObjectsDescription", resourceCulture);
            }
        }
        
        internal static string Strings_MyProperties {
            get {
                return ResourceManager.GetString("Strings_MyProperties", resourceCulture);
            }
        }
        
        internal static string Strings_MyPropertiesDescription {
            get {
                return ResourceManager.GetString("Strings_MyPropertiesDescription", resourceCulture);
            }
        }
        
        internal static string Strings_MyRequests {
            get {
                return ResourceManager.GetString("Strings_MyRequests", resourceCulture);
            }
        }
        
        internal static string Strings_MySettings {
            get {
                return ResourceManager.GetString("Strings_MySettings", resourceCulture);
            }
        }
        
        internal static string Strings_MyTeam {
            get {
                return ResourceManager.GetString("Strings_MyTeam", resourceCulture);
            }
        }
        
        internal static string Strings_MyTeamDescription {
            get {
                return ResourceManager.GetString("Strings_MyTeamDescription", resourceCulture);
            }
        }
        
        internal static string Strings_NA {
            get {
                return ResourceManager.GetString("Strings_NA", resourceCulture);
            }
        }
        
        internal static string Strings_Name {
            get {
                return ResourceManager.GetString("Strings_Name", resourceCulture);
            }
        }
        
        internal static string Strings_NameEmailDescription {
            get {
                return ResourceManager.GetString("Strings_NameEmailDescription", resourceCulture);
            }
        }
        
        internal static string Strings_NameWithColon {
            get {
                return ResourceManager.GetString("Strings_NameWithColon", resourceCulture);
            }
        }
        
        internal static string Strings_Never {
            get {
                return ResourceManager.GetString("Strings_Never", resourceCulture);
            }
        }
        
        internal static string Strings_NewName {
            get {
                return ResourceManager.GetString("Strings_NewName", resourceCulture);
            }
        }
        
        internal static string Strings_NextBtnText {
            get {
                return ResourceManager.GetString("Strings_NextBtnText", resourceCulture);
            }
        }
        
        internal static string Strings_NextItems {
            get {
                return ResourceManager.GetString("Strings_NextItems", resourceCulture);
            }
        }
        
        internal static string Strings_NoApproversMessage {
            get {
                return ResourceManager.GetString("Strings_NoApproversMessage", resourceCulture);
            }
        }
        
        internal static string Strings_NoFormatAvailable {
            get {
                return ResourceManager.GetString("Strings_NoFormatAvailable", resourceCulture);
            }
        }
        
        internal static string Strings_NoObjects {
            get {
                return ResourceManager.GetString("Strings_NoObjects", resourceCulture);
            }
        }
        
        internal static string Strings_NoObjectsFound {
            get {
                return ResourceManager.GetString("Strings_NoObjectsFound", resourceCulture);
            }
        }
        
        internal static string Strings_NoScriptInstructionsBegin {
            get {
                return ResourceManager.GetString("Strings_NoScriptInstructionsBegin", resourceCulture);
            }
        }
        
        internal static string Strings_NoscriptInstructionsChrome {
            get {
                return ResourceManager.GetString("Strings_NoscriptInstructionsChrome", resourceCulture);
            }
        }
        
        internal static string Strings_NoscriptInstructionsFirefox {
            get {
                return ResourceManager.GetString("Strings_NoscriptInstructionsFirefox", resourceCulture);
            }
        }
        
        internal static string Strings_NoscriptInstructionsIE {
            get {
                return ResourceManager.GetString("Strings_NoscriptInstructionsIE", resourceCulture);
            }
        }
        
        internal static string Strings_NoscriptInstructionsOpera {
            get {
                return ResourceManager.GetString("Strings_NoscriptInstructionsOpera", resourceCulture);
            }
        }
        
        internal static string Strings_NoscriptInstructionsOperaNext {
            get {
                return ResourceManager.GetString("Strings_NoscriptInstructionsOperaNext", resourceCulture);
            }
        }
        
        internal static string Strings_NoScriptNotifyText {
            get {
                return ResourceManager.GetString("Strings_NoScriptNotifyText", resourceCulture);
            }
        }
        
        internal static string Strings_NoScriptNotifyTitle {
            get {
                return ResourceManager.GetString("Strings_NoScriptNotifyTitle", resourceCulture);
            }
        }
        
        internal static string Strings_NoSelectObjectDescription {
            get {
                return ResourceManager.GetString("Strings_NoSelectObjectDescription", resourceCulture);
            }
        }
        
        internal static string Strings_NoSuchObject {
            get {
                return ResourceManager.GetString("Strings_NoSuchObject", resourceCulture);
            }
        }
        
        internal static string Strings_NotAllowedToReadProperties {
            get {
                return ResourceManager.GetString("Strings_NotAllowedToReadProperties", resourceCulture);
            }
        }
        
        internal static string Strings_NotAllowedToSearchObjectTemplate {
            get {
                return ResourceManager.GetString("Strings_NotAllowedToSearchObjectTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_ObjectCreation {
            get {
                return ResourceManager.GetString("Strings_ObjectCreation", resourceCulture);
            }
        }
        
        internal static string Strings_ObjectNameRequired {
            get {
                return ResourceManager.GetString("Strings_ObjectNameRequired", resourceCulture);
            }
        }
        
        internal static string Strings_Office365 {
            get {
                return ResourceManager.GetString("Strings_Office365", resourceCulture);
            }
        }
        
        internal static string Strings_Ok {
            get {
                return ResourceManager.GetString("Strings_Ok", resourceCulture);
            }
        }
        
        internal static string Strings_OnSelection {
            get {
                return ResourceManager.GetString("Strings_OnSelection", resourceCulture);
            }
        }
        
        internal static string Strings_OperationSuspended {
            get {
                return ResourceManager.GetString("Strings_OperationSuspended", resourceCulture);
            }
        }
        
        internal static string Strings_OperationSystem {
            get {
                return ResourceManager.GetString("Strings_OperationSystem", resourceCulture);
            }
        }
        
        internal static string Strings_Or {
            get {
                return ResourceManager.GetString("Strings_Or", resourceCulture);
            }
        }
        
        internal static string Strings_Organization {
            get {
                return ResourceManager.GetString("Strings_Organization", resourceCulture);
            }
        }
        
        internal static string Strings_Other {
            get {
                return ResourceManager.GetString("Strings_Other", resourceCulture);
            }
        }
        
        internal static string Strings_PageIsDisabled {
            get {
                return ResourceManager.GetString("Strings_PageIsDisabled", resourceCulture);
            }
        }
        
        internal static string Strings_PageSubHeaderHtml {
            get {
                return ResourceManager.GetString("Strings_PageSubHeaderHtml", resourceCulture);
            }
        }
        
        internal static string Strings_Password {
            get {
                return ResourceManager.GetString("Strings_Password", resourceCulture);
            }
        }
        
        internal static string Strings_PasswordAutoRadio {
            get {
                return ResourceManager.GetString("Strings_PasswordAutoRadio", resourceCulture);
            }
        }
        
        internal static string Strings_PasswordCompareValidatorDescription {
            get {
                return ResourceManager.GetString("Strings_PasswordCompareValidatorDescription", resourceCulture);
            }
        }
        
        internal static string Strings_PasswordCompareValidatorText {
            get {
                return ResourceManager.GetString("Strings_PasswordCompareValidatorText", resourceCulture);
            }
        }
        
        internal static string Strings_PasswordCustomRadio {
            get {
                return ResourceManager.GetString("Strings_PasswordCustomRadio", resourceCulture);
            }
        }
        
        internal static string Strings_Pending {
            get {
                return ResourceManager.GetString("Strings_Pending", resourceCulture);
            }
        }
        
        internal static string Strings_People {
            get {
                return ResourceManager.GetString("Strings_People", resourceCulture);
            }
        }
        
        internal static string Strings_PleaseEnterNewName {
            get {
                return ResourceManager.GetString("Strings_PleaseEnterNewName", resourceCulture);
            }
        }
        
        internal static string Strings_PleaseSpecifyObjectName {
            get {
                return ResourceManager.GetString("Strings_PleaseSpecifyObjectName", resourceCulture);
            }
        }
        
        internal static string Strings_Print {
            get {
                return ResourceManager.GetString("Strings_Print", resourceCulture);
            }
        }
        
        internal static string Strings_PrintObjects {
            get {
                return ResourceManager.GetString("Strings_PrintObjects", resourceCulture);
            }
        }
        
        internal static string Strings_Profile {
            get {
                return ResourceManager.GetString("Strings_Profile", resourceCulture);
            }
        }
        
        internal static string Strings_PropertyConstraints {
            get {
                return ResourceManager.GetString("Strings_PropertyConstraints", resourceCulture);
            }
        }
        
        internal static string Strings_PropertyPatterns {
            get {
                return ResourceManager.GetString("Strings_PropertyPatterns", resourceCulture);
            }
        }
        
        internal static string Strings_PropertyRequired {
            get {
                return ResourceManager.GetString("Strings_PropertyRequired", resourceCulture);
            }
        }
        
        internal static string Strings_ProtectFromAccidentalDeletion {
            get {
                return ResourceManager.GetString("Strings_ProtectFromAccidentalDeletion", resourceCulture);
            }
        }
        
        internal static string Strings_Refresh {
            get {
                return ResourceManager.GetString("Strings_Refresh", resourceCulture);
            }
        }
        
        internal static string Strings_RefreshButtonWidth {
            get {
                return ResourceManager.GetString("Strings_RefreshButtonWidth", resourceCulture);
            }
        }
        
        internal static string Strings_RelatedProperties {
            get {
                return ResourceManager.GetString("Strings_RelatedProperties", resourceCulture);
            }
        }
        
        internal static string Strings_RemoteControl {
            get {
                return ResourceManager.GetString("Strings_RemoteControl", resourceCulture);
            }
        }
        
        internal static string Strings_Remove {
            get {
                return ResourceManager.GetString("Strings_Remove", resourceCulture);
            }
        }
        
        internal static string Strings_RemoveFromGroup {
            get {
                return ResourceManager.GetString("Strings_RemoveFromGroup", resourceCulture);
            }
        }
        
        internal static string Strings_RemoveFromGroupConfirmation {
            get {
                return ResourceManager.GetString("Strings_RemoveFromGroupConfirmation", resourceCulture);
            }
        }
        
        internal static string Strings_RemoveFromGroupDescription {
            get {
                return ResourceManager.GetString("Strings_RemoveFromGroupDescription", resourceCulture);
            }
        }
        
        internal static string Strings_Rename {
            get {
                return ResourceManager.GetString("Strings_Rename", resourceCulture);
            }
        }
        
        internal static string Strings_RenameButtonWidth {
            get {
                return ResourceManager.GetString("Strings_RenameButtonWidth", resourceCulture);
            }
        }
        
        internal static string Strings_RenameContact {
            get {
                return ResourceManager.GetString("Strings_RenameContact", resourceCulture);
            }
        }
        
        internal static string Strings_RenameGroup {
            get {
                return ResourceManager.GetString("Strings_RenameGroup", resourceCulture);
            }
        }
        
        internal static string Strings_RenameUser {
            get {
                return ResourceManager.GetString("Strings_RenameUser", resourceCulture);
            }
        }
        
        internal static string Strings_Reports {
            get {
                return ResourceManager.GetString("Strings_Reports", resourceCulture);
            }
        }
        
        internal static string Strings_RequiredPropertyIsNotSpecifiedTemplate {
            get {
                return ResourceManager.GetString("Strings_RequiredPropertyIsNotSpecifiedTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_ResetPassword {
            get {
                return ResourceManager.GetString("Strings_ResetPassword", resourceCulture);
            }
        }
        
        internal static string Strings_ResetPasswordDescription {
            get {
                return ResourceManager.GetString("Strings_ResetPasswordDescription", resourceCulture);
            }
        }
        
        internal static string Strings_Role {
            get {
                return ResourceManager.GetString("Strings_Role", resourceCulture);
            }
        }
        
        internal static string Strings_RootAlreadyAdded {
            get {
                return ResourceManager.GetString("Strings_RootAlreadyAdded", resourceCulture);
            }
        }
        
        internal static string Strings_Save {
            get {
                return ResourceManager.GetString("Strings_Save", resourceCulture);
            }
        }
        
        internal static string Strings_Saving {
            get {
                return ResourceManager.GetString("Strings_Saving", resourceCulture);
            }
        }
        
        internal static string Strings_SchemaConstraintViolation {
            get {
                return ResourceManager.GetString("Strings_SchemaConstraintViolation", resourceCulture);
            }
        }
        
        internal static string Strings_Search {
            get {
                return ResourceManager.GetString("Strings_Search", resourceCulture);
            }
        }
        
        internal static string Strings_SearchFor {
            get {
                return ResourceManager.GetString("Strings_SearchFor", resourceCulture);
            }
        }
        
        internal static string Strings_SearchIn {
            get {
                return ResourceManager.GetString("Strings_SearchIn", resourceCulture);
            }
        }
        
        internal static string Strings_Searching {
            get {
                return ResourceManager.GetString("Strings_Searching", resourceCulture);
            }
        }
        
        internal static string Strings_SearchResults {
            get {
                return ResourceManager.GetString("Strings_SearchResults", resourceCulture);
            }
        }
        
        internal static string Strings_SecureBoxCriptographyError {
            get {
                return ResourceManager.GetString("Strings_SecureBoxCriptographyError", resourceCulture);
            }
        }
        
        internal static string Strings_SecurityQuestionWrongAnswerDescription {
            get {
                return ResourceManager.GetString("Strings_SecurityQuestionWrongAnswerDescription", resourceCulture);
            }
        }
        
        internal static string Strings_SecurityQuestionWrongAnswerTitle {
            get {
                return ResourceManager.GetString("Strings_SecurityQuestionWrongAnswerTitle", resourceCulture);
            }
        }
        
        internal static string Strings_SeeForDetailsTemplate {
            get {
                return ResourceManager.GetString("Strings_SeeForDetailsTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_SelectCopyTargetContainerDescription {
            get {
                return ResourceManager.GetString("Strings_SelectCopyTargetContainerDescription", resourceCulture);
            }
        }
        
        internal static string Strings_SelectedObjects {
            get {
                return ResourceManager.GetString("Strings_SelectedObjects", resourceCulture);
            }
        }
        
        internal static string Strings_SelectObject {
            get {
                return ResourceManager.GetString("Strings_SelectObject", resourceCulture);
            }
        }
        
        internal static string Strings_SelectObjectDropDownSelectValueWidth {
            get {
                return ResourceManager.GetString("Strings_SelectObjectDropDownSelectValueWidth", resourceCulture);
            }
        }
        
        internal static string Strings_SelectObjectNameToolTip {
            get {
                return ResourceManager.GetString("Strings_SelectObjectNameToolTip", resourceCulture);
            }
        }
        
        internal static string Strings_Sending {
            get {
                return ResourceManager.GetString("Strings_Sending", resourceCulture);
            }
        }
        
        internal static string Strings_SendMail {
            get {
                return ResourceManager.GetString("Strings_SendMail", resourceCulture);
            }
        }
        
        internal static string Strings_SendSms {
            get {
                return ResourceManager.GetString("Strings_SendSms", resourceCulture);
            }
        }
        
        internal static string Strings_SendSmsDescription {
            get {
                return ResourceManager.GetString("Strings_SendSmsDescription", resourceCulture);
            }
        }
        
        internal static string Strings_ServiceMessages {
            get {
                return ResourceManager.GetString("Strings_ServiceMessages", resourceCulture);
            }
        }
        
        internal static string Strings_Sessions {
            get {
                return ResourceManager.GetString("Strings_Sessions", resourceCulture);
            }
        }
        
        internal static string Strings_Set {
            get {
                return ResourceManager.GetString("Strings_Set", resourceCulture);
            }
        }
        
        internal static string Strings_SetAsStartPage {
            get {
                return ResourceManager.GetString("Strings_SetAsStartPage", resourceCulture);
            }
        }
        
        internal static string Strings_ShowContainers {
            get {
                return ResourceManager.GetString("Strings_ShowContainers", resourceCulture);
            }
        }
        
        internal static string Strings_ShowItems {
            get {
                return ResourceManager.GetString("Strings_ShowItems", resourceCulture);
            }
        }
        
        internal static string Strings_SimpleSearch {
            get {
                return ResourceManager.GetString("Strings_SimpleSearch", resourceCulture);
            }
        }
        
        internal static string Strings_Specify {
            get {
                return ResourceManager.GetString("Strings_Specify", resourceCulture);
            }
        }
        
        internal static string Strings_SpecifyMoreInformation {
            get {
                return ResourceManager.GetString("Strings_SpecifyMoreInformation", resourceCulture);
            }
        }
        
        internal static string Strings_SpecifySearchObjectTypes {
            get {
                return ResourceManager.GetString("Strings_SpecifySearchObjectTypes", resourceCulture);
            }
        }
        
        internal static string Strings_SpecifyYourDepartmentTemplate {
            get {
                return ResourceManager.GetString("Strings_SpecifyYourDepartmentTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_Support {
            get {
                return ResourceManager.GetString("Strings_Support", resourceCulture);
            }
        }
        
        internal static string Strings_Telephones {
            get {
                return ResourceManager.GetString("Strings_Telephones", resourceCulture);
            }
        }
        
        internal static string Strings_TerminalServicesProfile {
            get {
                return ResourceManager.GetString("Strings_TerminalServicesProfile", resourceCulture);
            }
        }
        
        internal static string Strings_TitleTemplate {
            get {
                return ResourceManager.GetString("Strings_TitleTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_Top {
            get {
                return ResourceManager.GetString("Strings_Top", resourceCulture);
            }
        }
        
        internal static string Strings_TreeView {
            get {
                return ResourceManager.GetString("Strings_TreeView", resourceCulture);
            }
        }
        
        internal static string Strings_Type {
            get {
                return ResourceManager.GetString("Strings_Type", resourceCulture);
            }
        }
        
        internal static string Strings_TypeFilterText {
            get {
                return ResourceManager.GetString("Strings_TypeFilterText", resourceCulture);
            }
        }
        
        internal static string Strings_UnavailableObject {
            get {
                return ResourceManager.GetString("Strings_UnavailableObject", resourceCulture);
            }
        }
        
        internal static string Strings_UnhandledException {
            get {
                return ResourceManager.GetString("Strings_UnhandledException", resourceCulture);
            }
        }
        
        internal static string Strings_UnlockAccount {
            get {
                return ResourceManager.GetString("Strings_UnlockAccount", resourceCulture);
            }
        }
        
        internal static string Strings_UnlockAccountDescription {
            get {
                return ResourceManager.GetString("Strings_UnlockAccountDescription", resourceCulture);
            }
        }
        
        internal static string Strings_Unspecified {
            get {
                return ResourceManager.GetString("Strings_Unspecified", resourceCulture);
            }
        }
        
        internal static string Strings_UnspecifiedValue {
            get {
                return ResourceManager.GetString("Strings_UnspecifiedValue", resourceCulture);
            }
        }
        
        internal static string Strings_UnspecifiedValueDescription {
            get {
                return ResourceManager.GetString("Strings_UnspecifiedValueDescription", resourceCulture);
            }
        }
        
        internal static string Strings_Up {
            get {
                return ResourceManager.GetString("Strings_Up", resourceCulture);
            }
        }
        
        internal static string Strings_UserManagement {
            get {
                return ResourceManager.GetString("Strings_UserManagement", resourceCulture);
            }
        }
        
        internal static string Strings_ValueGeneratingConstraints {
            get {
                return ResourceManager.GetString("Strings_ValueGeneratingConstraints", resourceCulture);
            }
        }
        
        internal static string Strings_ValueLengthMustNotGreaterThanTemplate {
            get {
                return ResourceManager.GetString("Strings_ValueLengthMustNotGreaterThanTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_ValueLengthMustNotLessGreaterThenTemplate {
            get {
                return ResourceManager.GetString("Strings_ValueLengthMustNotLessGreaterThenTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_ValueLengthMustNotLessThanTemplate {
            get {
                return ResourceManager.GetString("Strings_ValueLengthMustNotLessThanTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_ViewDetails {
            get {
                return ResourceManager.GetString("Strings_ViewDetails", resourceCulture);
            }
        }
        
        internal static string Strings_ViewNameIncorrectTemplate {
            get {
                return ResourceManager.GetString("Strings_ViewNameIncorrectTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_Warning {
            get {
                return ResourceManager.GetString("Strings_Warning", resourceCulture);
            }
        }
        
        internal static string Strings_WelcomeAdaxes {
            get {
                return ResourceManager.GetString("Strings_WelcomeAdaxes", resourceCulture);
            }
        }
        
        internal static string Strings_WellKnownSecurityPrincipal {
            get {
                return ResourceManager.GetString("Strings_WellKnownSecurityPrincipal", resourceCulture);
            }
        }
        
        internal static string Strings_WellKnownSecurityPrincipalCaption {
            get {
                return ResourceManager.GetString("Strings_WellKnownSecurityPrincipalCaption", resourceCulture);
            }
        }
        
        internal static string Strings_WhatIsThis {
            get {
                return ResourceManager.GetString("Strings_WhatIsThis", resourceCulture);
            }
        }
        
        internal static string Strings_Work {
            get {
                return ResourceManager.GetString("Strings_Work", resourceCulture);
            }
        }
        
        internal static string Strings_WorkstationOrServer {
            get {
                return ResourceManager.GetString("Strings_WorkstationOrServer", resourceCulture);
            }
        }
        
        internal static string Strings_WrongCaptchaDescription {
            get {
                return ResourceManager.GetString("Strings_WrongCaptchaDescription", resourceCulture);
            }
        }
        
        internal static string Strings_WrongCaptchaTitle {
            get {
                return ResourceManager.GetString("Strings_WrongCaptchaTitle", resourceCulture);
            }
        }
        
        internal static string Strings_YouDoNotManageObjects {
            get {
                return ResourceManager.GetString("Strings_YouDoNotManageObjects", resourceCulture);
            }
        }
        
        internal static string Strings_YouNotAllowedBrowseAD {
            get {
                return ResourceManager.GetString("Strings_YouNotAllowedBrowseAD", resourceCulture);
            }
        }
        
        internal static string Strings_YourDepartmentNotSpecified {
            get {
                return ResourceManager.GetString("Strings_YourDepartmentNotSpecified", resourceCulture);
            }
        }
        
        internal static string ValueProcessorStrings_AccountOptions {
            get {
                return ResourceManager.GetString("ValueProcessorStrings_AccountOptions", resourceCulture);
            }
        }
        
        internal static string ValueProcessorStrings_AccountOptionsDlgDescription {
            get {
                return ResourceManager.GetString("ValueProcessorStrings_AccountOptionsDlgDescription", resourceCulture);
            }
        }
        
        internal static string ValueProcessorStrings_AlreadyExpired {
            get {
                return ResourceManager.GetString("ValueProcessorStrings_AlreadyExpired", resourceCulture);
            }
        }
        
        internal static string ValueProcessorStrings_DuringLastWeek {
            get {
                return ResourceManager.GetString("ValueProcessorStrings_DuringLastWeek", resourceCulture);
            }
        }
        
        internal static string ValueProcessorStrings_Expired {
            get {
                return ResourceManager.GetString("ValueProcessorStrings_Expired", resourceCulture);
            }
        }
        
        internal static string ValueProcessorStrings_InvalidNumberStringTemplate {
            get {
                return ResourceManager.GetString("ValueProcessorStrings_InvalidNumberStringTemplate", resourceCulture);
            }
        }
        
        internal static string ValueProcessorStrings_MailToTemplate {
            get {
                return ResourceManager.GetString("ValueProcessorStrings_MailToTemplate", resourceCulture);
            }
        }
        
        internal static string ValueProcessorStrings_MissingRequiredParameterTemplate {
            get {
                return ResourceManager.GetString("ValueProcessorStrings_MissingRequiredParameterTemplate", resourceCulture);
            }
        }
        
        internal static string ValueProcessorStrings_MoreOneProcessorRegisteredTemplate {
            get {
                return ResourceManager.GetString("ValueProcessorStrings_MoreOneProcessorRegisteredTemplate", resourceCulture);
            }
        }
        
        internal static string ValueProcessorStrings_MoreThenDaysAgoTemplate {
            get {
                return ResourceManager.GetString("ValueProcessorStrings_MoreThenDaysAgoTemplate", resourceCulture);
            }
        }
        
        internal static string ValueProcessorStrings_Never {
            get {
                return ResourceManager.GetString("ValueProcessorStrings_Never", resourceCulture);
            }
        }
        
        internal static string ValueProcessorStrings_No {
            get {
                return ResourceManager.GetString("ValueProcessorStrings_No", resourceCulture);
            }
        }
        
        internal static string ValueProcessorStrings_NotExpired {
            get {
                return ResourceManager.GetString("ValueProcessorStrings_NotExpired", resourceCulture);
            }
        }
        
        internal static string ValueProcessorStrings_OneInstancePageTemplate {
            get {
                return ResourceManager.GetString("ValueProcessorStrings_OneInstancePageTemplate", resourceCulture);
            }
        }
        
        internal static string ValueProcessorStrings_ResourceValidFormatTemplate {
            get {
                return ResourceManager.GetString("ValueProcessorStrings_ResourceValidFormatTemplate", resourceCulture);
            }
        }
        
        internal static string ValueProcessorStrings_SelectAssistant {
            get {
                return ResourceManager.GetString("ValueProcessorStrings_SelectAssistant", resourceCulture);
            }
        }
        
        internal static string ValueProcessorStrings_SelectGroup {
            get {
                return ResourceManager.GetString("ValueProcessorStrings_SelectGroup", resourceCulture);
            }
        }
        
        internal static string ValueProcessorStrings_SelectManager {
            get {
                return ResourceManager.GetString("ValueProcessorStrings_SelectManager", resourceCulture);
            }
        }
        
        internal static string ValueProcessorStrings_SelectMember {
            get {
                return ResourceManager.GetString("ValueProcessorStrings_SelectMember", resourceCulture);
            }
        }
        
        internal static string ValueProcessorStrings_SelectSecretary {
            get {
                return ResourceManager.GetString("ValueProcessorStrings_SelectSecretary", resourceCulture);
            }
        }
        
        internal static string ValueProcessorStrings_SelectUserGroup {
            get {
                return ResourceManager.GetString("ValueProcessorStrings_SelectUserGroup", resourceCulture);
            }
        }
        
        internal static string ValueProcessorStrings_TypeNotHaveConstructorTemplate {
            get {
                return ResourceManager.GetString("ValueProcessorStrings_TypeNotHaveConstructorTemplate", resourceCulture);
            }
        }
        
        internal static string ValueProcessorStrings_TypeNotInheritedTemplate {
            get {
                return ResourceManager.GetString("ValueProcessorStrings_TypeNotInheritedTemplate", resourceCulture);
            }
        }
        
        internal static string ValueProcessorStrings_ValueProcessorFactoryRequired {
            get {
                return ResourceManager.GetString("ValueProcessorStrings_ValueProcessorFactoryRequired", resourceCulture);
            }
        }
        
        internal static string ValueProcessorStrings_ValueProcessorNotInit {
            get {
                return ResourceManager.GetString("ValueProcessorStrings_ValueProcessorNotInit", resourceCulture);
            }
        }
        
        internal static string ValueProcessorStrings_WillExpire {
            get {
                return ResourceManager.GetString("ValueProcessorStrings_WillExpire", resourceCulture);
            }
        }
        
        internal static string ValueProcessorStrings_WithinDaysTemplate {
            get {
                return ResourceManager.GetString("ValueProcessorStrings_WithinDaysTemplate", resourceCulture);
            }
        }
        
        internal static string ValueProcessorStrings_WithinMoreThenDaysTemplate {
            get {
                return ResourceManager.GetString("ValueProcessorStrings_WithinMoreThenDaysTemplate", resourceCulture);
            }
        }
        
        internal static string ValueProcessorStrings_WithinOneDay {
            get {
                return ResourceManager.GetString("ValueProcessorStrings_WithinOneDay", resourceCulture);
            }
        }
        
        internal static string ValueProcessorStrings_Yes {
            get {
                return ResourceManager.GetString("ValueProcessorStrings_Yes", resourceCulture);
            }
        }
    }
}
