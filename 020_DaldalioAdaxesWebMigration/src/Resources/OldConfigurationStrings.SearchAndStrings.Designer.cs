namespace Daldalio.Adaxes.Web.Migration.Resources {
    internal partial class OldConfigurationStrings {
        
        internal static string ReportsStrings_GroupReports {
            get {
                return ResourceManager.GetString("ReportsStrings_GroupReports", resourceCulture);
            }
        }

        internal static string ReportsStrings_HideReportOptions {
            get {
                return ResourceManager.GetString("ReportsStrings_HideReportOptions", resourceCulture);
            }
        }
        
        internal static string ReportsStrings_OrganizationalUnitReports {
            get {
                return ResourceManager.GetString("ReportsStrings_OrganizationalUnitReports", resourceCulture);
            }
        }
        
        internal static string ReportsStrings_PasswordReports {
            get {
                return ResourceManager.GetString("ReportsStrings_PasswordReports", resourceCulture);
            }
        }
        
        internal static string ReportsStrings_PasswordStatus {
            get {
                return ResourceManager.GetString("ReportsStrings_PasswordStatus", resourceCulture);
            }
        }
        
        internal static string ReportsStrings_PrintReport {
            get {
                return ResourceManager.GetString("ReportsStrings_PrintReport", resourceCulture);
            }
        }
        
        internal static string ReportsStrings_ShowReportOptions {
            get {
                return ResourceManager.GetString("ReportsStrings_ShowReportOptions", resourceCulture);
            }
        }
        
        internal static string ReportsStrings_UserReports {
            get {
                return ResourceManager.GetString("ReportsStrings_UserReports", resourceCulture);
            }
        }
        
        internal static string SearchStrings_AddCriteria {
            get {
                return ResourceManager.GetString("SearchStrings_AddCriteria", resourceCulture);
            }
        }
        
        internal static string SearchStrings_Alphabetical {
            get {
                return ResourceManager.GetString("SearchStrings_Alphabetical", resourceCulture);
            }
        }
        
        internal static string SearchStrings_ChooseLetter {
            get {
                return ResourceManager.GetString("SearchStrings_ChooseLetter", resourceCulture);
            }
        }
        
        internal static string SearchStrings_Computers {
            get {
                return ResourceManager.GetString("SearchStrings_Computers", resourceCulture);
            }
        }
        
        internal static string SearchStrings_Groups {
            get {
                return ResourceManager.GetString("SearchStrings_Groups", resourceCulture);
            }
        }
        
        internal static string SearchStrings_HideOptions {
            get {
                return ResourceManager.GetString("SearchStrings_HideOptions", resourceCulture);
            }
        }
        
        internal static string SearchStrings_NothingSelected {
            get {
                return ResourceManager.GetString("SearchStrings_NothingSelected", resourceCulture);
            }
        }
        
        internal static string SearchStrings_OrganizationalUnits {
            get {
                return ResourceManager.GetString("SearchStrings_OrganizationalUnits", resourceCulture);
            }
        }
        
        internal static string SearchStrings_People {
            get {
                return ResourceManager.GetString("SearchStrings_People", resourceCulture);
            }
        }
        
        internal static string SearchStrings_SelectOneObjectType {
            get {
                return ResourceManager.GetString("SearchStrings_SelectOneObjectType", resourceCulture);
            }
        }
        
        internal static string SearchStrings_ShowOptions {
            get {
                return ResourceManager.GetString("SearchStrings_ShowOptions", resourceCulture);
            }
        }
        
        internal static string SearchStrings_Simple {
            get {
                return ResourceManager.GetString("SearchStrings_Simple", resourceCulture);
            }
        }
        
        internal static string Strings_AccessDenied {
            get {
                return ResourceManager.GetString("Strings_AccessDenied", resourceCulture);
            }
        }
        
        internal static string Strings_Account {
            get {
                return ResourceManager.GetString("Strings_Account", resourceCulture);
            }
        }
        
        internal static string Strings_Add {
            get {
                return ResourceManager.GetString("Strings_Add", resourceCulture);
            }
        }
        
        internal static string Strings_AddRemoveColumn {
            get {
                return ResourceManager.GetString("Strings_AddRemoveColumn", resourceCulture);
            }
        }
        
        internal static string Strings_Address {
            get {
                return ResourceManager.GetString("Strings_Address", resourceCulture);
            }
        }
        
        internal static string Strings_AddToBasket {
            get {
                return ResourceManager.GetString("Strings_AddToBasket", resourceCulture);
            }
        }
        
        internal static string Strings_AddToFavorites {
            get {
                return ResourceManager.GetString("Strings_AddToFavorites", resourceCulture);
            }
        }
        
        internal static string Strings_AddToGroup {
            get {
                return ResourceManager.GetString("Strings_AddToGroup", resourceCulture);
            }
        }
        
        internal static string Strings_AddToGroupDescription {
            get {
                return ResourceManager.GetString("Strings_AddToGroupDescription", resourceCulture);
            }
        }
        
        internal static string Strings_AddWithDots {
            get {
                return ResourceManager.GetString("Strings_AddWithDots", resourceCulture);
            }
        }
        
        internal static string Strings_AlphabeticalSearch {
            get {
                return ResourceManager.GetString("Strings_AlphabeticalSearch", resourceCulture);
            }
        }
        
        internal static string Strings_Anytime {
            get {
                return ResourceManager.GetString("Strings_Anytime", resourceCulture);
            }
        }
        
        internal static string Strings_Approved {
            get {
                return ResourceManager.GetString("Strings_Approved", resourceCulture);
            }
        }
        
        internal static string Strings_AscendingOrder {
            get {
                return ResourceManager.GetString("Strings_AscendingOrder", resourceCulture);
            }
        }
        
        internal static string Strings_BackBtnText {
            get {
                return ResourceManager.GetString("Strings_BackBtnText", resourceCulture);
            }
        }
        
        internal static string Strings_Basket {
            get {
                return ResourceManager.GetString("Strings_Basket", resourceCulture);
            }
        }
        
        internal static string Strings_Bottom {
            get {
                return ResourceManager.GetString("Strings_Bottom", resourceCulture);
            }
        }
        
        internal static string Strings_BracketsTemplate {
            get {
                return ResourceManager.GetString("Strings_BracketsTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_Browse {
            get {
                return ResourceManager.GetString("Strings_Browse", resourceCulture);
            }
        }
        
        internal static string Strings_BruteForceAttackLogMessage {
            get {
                return ResourceManager.GetString("Strings_BruteForceAttackLogMessage", resourceCulture);
            }
        }
        
        internal static string Strings_BruteForceProtectionDefaultQuestion {
            get {
                return ResourceManager.GetString("Strings_BruteForceProtectionDefaultQuestion", resourceCulture);
            }
        }
        
        internal static string Strings_BruteForceProtectionTitle {
            get {
                return ResourceManager.GetString("Strings_BruteForceProtectionTitle", resourceCulture);
            }
        }
        
        internal static string Strings_BusnessUnitTooManyMembersDetais {
            get {
                return ResourceManager.GetString("Strings_BusnessUnitTooManyMembersDetais", resourceCulture);
            }
        }
        
        internal static string Strings_BusnessUnitTooManyMembersTemplate {
            get {
                return ResourceManager.GetString("Strings_BusnessUnitTooManyMembersTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_Cancel {
            get {
                return ResourceManager.GetString("Strings_Cancel", resourceCulture);
            }
        }
        
        internal static string Strings_Cancelled {
            get {
                return ResourceManager.GetString("Strings_Cancelled", resourceCulture);
            }
        }
        
        internal static string Strings_CanNotDisplayDepartment {
            get {
                return ResourceManager.GetString("Strings_CanNotDisplayDepartment", resourceCulture);
            }
        }
        
        internal static string Strings_CanNotDisplayTeam {
            get {
                return ResourceManager.GetString("Strings_CanNotDisplayTeam", resourceCulture);
            }
        }
        
        internal static string Strings_CaptchaDescription {
            get {
                return ResourceManager.GetString("Strings_CaptchaDescription", resourceCulture);
            }
        }
        
        internal static string Strings_CaptchaError {
            get {
                return ResourceManager.GetString("Strings_CaptchaError", resourceCulture);
            }
        }
        
        internal static string Strings_CaptchaRValError {
            get {
                return ResourceManager.GetString("Strings_CaptchaRValError", resourceCulture);
            }
        }
        
        internal static string Strings_CaptchaRValErrorDescription {
            get {
                return ResourceManager.GetString("Strings_CaptchaRValErrorDescription", resourceCulture);
            }
        }
        
        internal static string Strings_Change {
            get {
                return ResourceManager.GetString("Strings_Change", resourceCulture);
            }
        }
        
        internal static string Strings_ChangePassword {
            get {
                return ResourceManager.GetString("Strings_ChangePassword", resourceCulture);
            }
        }
        
        internal static string Strings_ChangePasswordDescription {
            get {
                return ResourceManager.GetString("Strings_ChangePasswordDescription", resourceCulture);
            }
        }
        
        internal static string Strings_ChildObjects {
            get {
                return ResourceManager.GetString("Strings_ChildObjects", resourceCulture);
            }
        }
        
        internal static string Strings_ChooseFormat {
            get {
                return ResourceManager.GetString("Strings_ChooseFormat", resourceCulture);
            }
        }
        
        internal static string Strings_Clear {
            get {
                return ResourceManager.GetString("Strings_Clear", resourceCulture);
            }
        }
        
        internal static string Strings_ClickToDisplayObjects {
            get {
                return ResourceManager.GetString("Strings_ClickToDisplayObjects", resourceCulture);
            }
        }
        
        internal static string Strings_Close {
            get {
                return ResourceManager.GetString("Strings_Close", resourceCulture);
            }
        }
        
        internal static string Strings_CollapseAll {
            get {
                return ResourceManager.GetString("Strings_CollapseAll", resourceCulture);
            }
        }
        
        internal static string Strings_ConfirmDeleteObjectTemplate {
            get {
                return ResourceManager.GetString("Strings_ConfirmDeleteObjectTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_ConstraintsTitle {
            get {
                return ResourceManager.GetString("Strings_ConstraintsTitle", resourceCulture);
            }
        }
        
        internal static string Strings_ConstraintViolation {
            get {
                return ResourceManager.GetString("Strings_ConstraintViolation", resourceCulture);
            }
        }
        
        internal static string Strings_ContainerHasNoChildren {
            get {
                return ResourceManager.GetString("Strings_ContainerHasNoChildren", resourceCulture);
            }
        }
        
        internal static string Strings_ControlCanNotBeUsedTemplate {
            get {
                return ResourceManager.GetString("Strings_ControlCanNotBeUsedTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_ControlMustBeInsideTemplate {
            get {
                return ResourceManager.GetString("Strings_ControlMustBeInsideTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_CopyGroupMembers {
            get {
                return ResourceManager.GetString("Strings_CopyGroupMembers", resourceCulture);
            }
        }
        
        internal static string Strings_CopyGroupMempership {
            get {
                return ResourceManager.GetString("Strings_CopyGroupMempership", resourceCulture);
            }
        }
        
        internal static string Strings_Copyright {
            get {
                return ResourceManager.GetString("Strings_Copyright", resourceCulture);
            }
        }
        
        internal static string Strings_Create {
            get {
                return ResourceManager.GetString("Strings_Create", resourceCulture);
            }
        }
        
        internal static string Strings_CreateGroup {
            get {
                return ResourceManager.GetString("Strings_CreateGroup", resourceCulture);
            }
        }
        
        internal static string Strings_CreateGroupDescription {
            get {
                return ResourceManager.GetString("Strings_CreateGroupDescription", resourceCulture);
            }
        }
        
        internal static string Strings_CreateMailbox {
            get {
                return ResourceManager.GetString("Strings_CreateMailbox", resourceCulture);
            }
        }
        
        internal static string Strings_CreateMailboxDescription {
            get {
                return ResourceManager.GetString("Strings_CreateMailboxDescription", resourceCulture);
            }
        }
        
        internal static string Strings_CreateNew {
            get {
                return ResourceManager.GetString("Strings_CreateNew", resourceCulture);
            }
        }
        
        internal static string Strings_CreateOrganizationalUnit {
            get {
                return ResourceManager.GetString("Strings_CreateOrganizationalUnit", resourceCulture);
            }
        }
        
        internal static string Strings_CreateOrganizationalUnitDescription {
            get {
                return ResourceManager.GetString("Strings_CreateOrganizationalUnitDescription", resourceCulture);
            }
        }
        
        internal static string Strings_CreateUser {
            get {
                return ResourceManager.GetString("Strings_CreateUser", resourceCulture);
            }
        }
        
        internal static string Strings_CreateUserDescription {
            get {
                return ResourceManager.GetString("Strings_CreateUserDescription", resourceCulture);
            }
        }
        
        internal static string Strings_Creating {
            get {
                return ResourceManager.GetString("Strings_Creating", resourceCulture);
            }
        }
        
        internal static string Strings_DaysTemplate {
            get {
                return ResourceManager.GetString("Strings_DaysTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_DayTemplate {
            get {
                return ResourceManager.GetString("Strings_DayTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_DefaultValuesTitle {
            get {
                return ResourceManager.GetString("Strings_DefaultValuesTitle", resourceCulture);
            }
        }
        
        internal static string Strings_Delete {
            get {
                return ResourceManager.GetString("Strings_Delete", resourceCulture);
            }
        }
        
        internal static string Strings_Denied {
            get {
                return ResourceManager.GetString("Strings_Denied", resourceCulture);
            }
        }
        
        internal static string Strings_Deprovision {
            get {
                return ResourceManager.GetString("Strings_Deprovision", resourceCulture);
            }
        }
        
        internal static string Strings_DeprovisionConfirmation {
            get {
                return ResourceManager.GetString("Strings_DeprovisionConfirmation", resourceCulture);
            }
        }
        
        internal static string Strings_DeprovisionDescription {
            get {
                return ResourceManager.GetString("Strings_DeprovisionDescription", resourceCulture);
            }
        }
        
        internal static string Strings_DescendingOrder {
            get {
                return ResourceManager.GetString("Strings_DescendingOrder", resourceCulture);
            }
        }
        
        internal static string Strings_Description {
            get {
                return ResourceManager.GetString("Strings_Description", resourceCulture);
            }
        }
        
        internal static string Strings_DescriptionWithColon {
            get {
                return ResourceManager.GetString("Strings_DescriptionWithColon", resourceCulture);
            }
        }
        
        internal static string Strings_Details {
            get {
                return ResourceManager.GetString("Strings_Details", resourceCulture);
            }
        }
        
        internal static string Strings_DialIn {
            get {
                return ResourceManager.GetString("Strings_DialIn", resourceCulture);
            }
        }
        
        internal static string Strings_DirectoryObjectTitleTemplate {
            get {
                return ResourceManager.GetString("Strings_DirectoryObjectTitleTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_Disable {
            get {
                return ResourceManager.GetString("Strings_Disable", resourceCulture);
            }
        }
        
        internal static string Strings_DisableUser {
            get {
                return ResourceManager.GetString("Strings_DisableUser", resourceCulture);
            }
        }
        
        internal static string Strings_DisableUserConfirmation {
            get {
                return ResourceManager.GetString("Strings_DisableUserConfirmation", resourceCulture);
            }
        }
        
        internal static string Strings_DisableUserDescription {
            get {
                return ResourceManager.GetString("Strings_DisableUserDescription", resourceCulture);
            }
        }
        
        internal static string Strings_DomainController {
            get {
                return ResourceManager.GetString("Strings_DomainController", resourceCulture);
            }
        }
        
        internal static string Strings_Edit {
            get {
                return ResourceManager.GetString("Strings_Edit", resourceCulture);
            }
        }
        
        internal static string Strings_ElapsedTimeTemplate {
            get {
                return ResourceManager.GetString("Strings_ElapsedTimeTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_EnableUser {
            get {
                return ResourceManager.GetString("Strings_EnableUser", resourceCulture);
            }
        }
        
        internal static string Strings_EnableUserDescription {
            get {
                return ResourceManager.GetString("Strings_EnableUserDescription", resourceCulture);
            }
        }
        
        internal static string Strings_EndOf {
            get {
                return ResourceManager.GetString("Strings_EndOf", resourceCulture);
            }
        }
        
        internal static string Strings_EnterNameForSearch {
            get {
                return ResourceManager.GetString("Strings_EnterNameForSearch", resourceCulture);
            }
        }
        
        internal static string Strings_Environment {
            get {
                return ResourceManager.GetString("Strings_Environment", resourceCulture);
            }
        }
        
        internal static string Strings_Error {
            get {
                return ResourceManager.GetString("Strings_Error", resourceCulture);
            }
        }
        
        internal static string Strings_ErrorAccountExpirationDate {
            get {
                return ResourceManager.GetString("Strings_ErrorAccountExpirationDate", resourceCulture);
            }
        }
        
        internal static string Strings_ErrorAttributeMustAppliedTemplate {
            get {
                return ResourceManager.GetString("Strings_ErrorAttributeMustAppliedTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_ErrorCenturtMustHave4Digits {
            get {
                return ResourceManager.GetString("Strings_ErrorCenturtMustHave4Digits", resourceCulture);
            }
        }
        
        internal static string Strings_ErrorControlNotInheritedTemplate {
            get {
                return ResourceManager.GetString("Strings_ErrorControlNotInheritedTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_ErrorControlNotLoadedTemplate {
            get {
                return ResourceManager.GetString("Strings_ErrorControlNotLoadedTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_ErrorCultureIsInvalid {
            get {
                return ResourceManager.GetString("Strings_ErrorCultureIsInvalid", resourceCulture);
            }
        }
        
        internal static string Strings_ErrorDateIsInvalid {
            get {
                return ResourceManager.GetString("Strings_ErrorDateIsInvalid", resourceCulture);
            }
        }
        
        internal static string Strings_ErrorDateIsRequired {
            get {
                return ResourceManager.GetString("Strings_ErrorDateIsRequired", resourceCulture);
            }
        }
        
        internal static string Strings_ErrorDefaultImageNotFoundTemplate {
            get {
                return ResourceManager.GetString("Strings_ErrorDefaultImageNotFoundTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_ErrorEnableCookieDescription {
            get {
                return ResourceManager.GetString("Strings_ErrorEnableCookieDescription", resourceCulture);
            }
        }
        
        internal static string Strings_ErrorEnableCookieTitle {
            get {
                return ResourceManager.GetString("Strings_ErrorEnableCookieTitle", resourceCulture);
            }
        }
        
        internal static string Strings_ErrorImageNotRetrievedTemplate {
            get {
                return ResourceManager.GetString("Strings_ErrorImageNotRetrievedTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_ErrorIndexInvalidOffset {
            get {
                return ResourceManager.GetString("Strings_ErrorIndexInvalidOffset", resourceCulture);
            }
        }
        
        internal static string Strings_ErrorInfoPropertyNotFetchedTemplate {
            get {
                return ResourceManager.GetString("Strings_ErrorInfoPropertyNotFetchedTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_ErrorKerberosAuth {
            get {
                return ResourceManager.GetString("Strings_ErrorKerberosAuth", resourceCulture);
            }
        }
        
        internal static string Strings_ErrorLocalUserAuthEventLogTemplate {
            get {
                return ResourceManager.GetString("Strings_ErrorLocalUserAuthEventLogTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_ErrorLocalUserAuthHtmlTemplate {
            get {
                return ResourceManager.GetString("Strings_ErrorLocalUserAuthHtmlTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_ErrorMaxminHeight {
            get {
                return ResourceManager.GetString("Strings_ErrorMaxminHeight", resourceCulture);
            }
        }
        
        internal static string Strings_ErrorMaxMinWidth {
            get {
                return ResourceManager.GetString("Strings_ErrorMaxMinWidth", resourceCulture);
            }
        }
        
        internal static string Strings_ErrorObjectNotDeserializedRequiredTemplate {
            get {
                return ResourceManager.GetString("Strings_ErrorObjectNotDeserializedRequiredTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_ErrorOccured {
            get {
                return ResourceManager.GetString("Strings_ErrorOccured", resourceCulture);
            }
        }
        
        internal static string Strings_ErrorOnePropertyMustBeSetTemplate {
            get {
                return ResourceManager.GetString("Strings_ErrorOnePropertyMustBeSetTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_ErrorOnlyOneControlPageTemplate {
            get {
                return ResourceManager.GetString("Strings_ErrorOnlyOneControlPageTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_ErrorParameterMustBePositive {
            get {
                return ResourceManager.GetString("Strings_ErrorParameterMustBePositive", resourceCulture);
            }
        }
        
        internal static string Strings_ErrorParameterMustBeTypeTemplate {
            get {
                return ResourceManager.GetString("Strings_ErrorParameterMustBeTypeTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_ErrorParameterMustImplementTemplate {
            get {
                return ResourceManager.GetString("Strings_ErrorParameterMustImplementTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_ErrorPropertyCanNotBeSetTemplate {
            get {
                return ResourceManager.GetString("Strings_ErrorPropertyCanNotBeSetTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_ErrorPropertyIsNotAllowedSetTemplate {
            get {
                return ResourceManager.GetString("Strings_ErrorPropertyIsNotAllowedSetTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_ErrorPropertyMustNotBeNullTemplate {
            get {
                return ResourceManager.GetString("Strings_ErrorPropertyMustNotBeNullTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_ErrorPropertySetOnce {
            get {
                return ResourceManager.GetString("Strings_ErrorPropertySetOnce", resourceCulture);
            }
        }
        
        internal static string Strings_ErrorRequiredPropertyEmptyTemplate {
            get {
                return ResourceManager.GetString("Strings_ErrorRequiredPropertyEmptyTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_ErrorRollupButtonContentNotSpecified {
            get {
                return ResourceManager.GetString("Strings_ErrorRollupButtonContentNotSpecified", resourceCulture);
            }
        }
        
        internal static string Strings_ErrorRollupButtonTriggerNotSpecified {
            get {
                return ResourceManager.GetString("Strings_ErrorRollupButtonTriggerNotSpecified", resourceCulture);
            }
        }
        
        internal static string Strings_ErrorScriptManagerRequiredTemplate {
            get {
                return ResourceManager.GetString("Strings_ErrorScriptManagerRequiredTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_ErrorTypeNameInvalidTemplate {
            get {
                return ResourceManager.GetString("Strings_ErrorTypeNameInvalidTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_ErrorTypeNotSupportedTemplate {
            get {
                return ResourceManager.GetString("Strings_ErrorTypeNotSupportedTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_ErrorValidateControlTypeIncorrectTemplate {
            get {
                return ResourceManager.GetString("Strings_ErrorValidateControlTypeIncorrectTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_Everywhere {
            get {
                return ResourceManager.GetString("Strings_Everywhere", resourceCulture);
            }
        }
        
        internal static string Strings_ExchangeProperties {
            get {
                return ResourceManager.GetString("Strings_ExchangeProperties", resourceCulture);
            }
        }
        
        internal static string Strings_ExpandAll {
            get {
                return ResourceManager.GetString("Strings_ExpandAll", resourceCulture);
            }
        }
        
        internal static string Strings_Export {
            get {
                return ResourceManager.GetString("Strings_Export", resourceCulture);
            }
        }
        
        internal static string Strings_ExportButtonWidth {
            get {
                return ResourceManager.GetString("Strings_ExportButtonWidth", resourceCulture);
            }
        }
        
        internal static string Strings_ExportSelectedObjects {
            get {
                return ResourceManager.GetString("Strings_ExportSelectedObjects", resourceCulture);
            }
        }
        
        internal static string Strings_FatalError {
            get {
                return ResourceManager.GetString("Strings_FatalError", resourceCulture);
            }
        }
        
        internal static string Strings_FavoritesFolder {
            get {
                return ResourceManager.GetString("Strings_FavoritesFolder", resourceCulture);
            }
        }
        
        internal static string Strings_Fax {
            get {
                return ResourceManager.GetString("Strings_Fax", resourceCulture);
            }
        }
        
        internal static string Strings_Finish {
            get {
                return ResourceManager.GetString("Strings_Finish", resourceCulture);
            }
        }
        
        internal static string Strings_General {
            get {
                return ResourceManager.GetString("Strings_General", resourceCulture);
            }
        }
        
        internal static string Strings_Generate {
            get {
                return ResourceManager.GetString("Strings_Generate", resourceCulture);
            }
        }
        
        internal static string Strings_GenerateCapital {
            get {
                return ResourceManager.GetString("Strings_GenerateCapital", resourceCulture);
            }
        }
        
        internal static string Strings_GeneratingExpression {
            get {
                return ResourceManager.GetString("Strings_GeneratingExpression", resourceCulture);
            }
        }
        
        internal static string Strings_GrantRevokeRightMembershipDescriptionTemplate {
            get {
                return ResourceManager.GetString("Strings_GrantRevokeRightMembershipDescriptionTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_GroupNotHaveMembers {
            get {
                return ResourceManager.GetString("Strings_GroupNotHaveMembers", resourceCulture);
            }
        }
        
        internal static string Strings_Help {
            get {
                return ResourceManager.GetString("Strings_Help", resourceCulture);
            }
        }
        
        internal static string Strings_Home {
            get {
                return ResourceManager.GetString("Strings_Home", resourceCulture);
            }
        }
        
        internal static string Strings_HomeDirTempllate {
            get {
                return ResourceManager.GetString("Strings_HomeDirTempllate", resourceCulture);
            }
        }
        
        internal static string Strings_HomeFolder {
            get {
                return ResourceManager.GetString("Strings_HomeFolder", resourceCulture);
            }
        }
        
        internal static string Strings_HomePageIconAlt {
            get {
                return ResourceManager.GetString("Strings_HomePageIconAlt", resourceCulture);
            }
        }
        
        internal static string Strings_HoursTemplate {
            get {
                return ResourceManager.GetString("Strings_HoursTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_HourTemplate {
            get {
                return ResourceManager.GetString("Strings_HourTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_Information {
            get {
                return ResourceManager.GetString("Strings_Information", resourceCulture);
            }
        }
        
        internal static string Strings_InvalidFormat {
            get {
                return ResourceManager.GetString("Strings_InvalidFormat", resourceCulture);
            }
        }
        
        internal static string Strings_InvalidResourceId {
            get {
                return ResourceManager.GetString("Strings_InvalidResourceId", resourceCulture);
            }
        }
        
        internal static string Strings_InvalidValue {
            get {
                return ResourceManager.GetString("Strings_InvalidValue", resourceCulture);
            }
        }
        
        internal static string Strings_ItemCanBeUsedEditorTemplate {
            get {
                return ResourceManager.GetString("Strings_ItemCanBeUsedEditorTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_ListView {
            get {
                return ResourceManager.GetString("Strings_ListView", resourceCulture);
            }
        }
        
        internal static string Strings_Loading {
            get {
                return ResourceManager.GetString("Strings_Loading", resourceCulture);
            }
        }
        
        internal static string Strings_LogonDenied {
            get {
                return ResourceManager.GetString("Strings_LogonDenied", resourceCulture);
            }
        }
        
        internal static string Strings_LogonHours {
            get {
                return ResourceManager.GetString("Strings_LogonHours", resourceCulture);
            }
        }
        
        internal static string Strings_LogonHoursAllDay {
            get {
                return ResourceManager.GetString("Strings_LogonHoursAllDay", resourceCulture);
            }
        }
        
        internal static string Strings_LogonHoursAlways {
            get {
                return ResourceManager.GetString("Strings_LogonHoursAlways", resourceCulture);
            }
        }
        
        internal static string Strings_LogonHoursDaysPeriodTemplate {
            get {
                return ResourceManager.GetString("Strings_LogonHoursDaysPeriodTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_LogonHoursDayTemplate {
            get {
                return ResourceManager.GetString("Strings_LogonHoursDayTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_LogonPermitted {
            get {
                return ResourceManager.GetString("Strings_LogonPermitted", resourceCulture);
            }
        }
        
        internal static string Strings_LookIn {
            get {
                return ResourceManager.GetString("Strings_LookIn", resourceCulture);
            }
        }
        
        internal static string Strings_MailImageAlt {
            get {
                return ResourceManager.GetString("Strings_MailImageAlt", resourceCulture);
            }
        }
        
        internal static string Strings_ManageFavorites {
            get {
                return ResourceManager.GetString("Strings_ManageFavorites", resourceCulture);
            }
        }
        
        internal static string Strings_ManagerCanUpdateMembershipViaNativeTools {
            get {
                return ResourceManager.GetString("Strings_ManagerCanUpdateMembershipViaNativeTools", resourceCulture);
            }
        }
        
        internal static string Strings_MemberOf {
            get {
                return ResourceManager.GetString("Strings_MemberOf", resourceCulture);
            }
        }
        
        internal static string Strings_MemberOfDistributionLists {
            get {
                return ResourceManager.GetString("Strings_MemberOfDistributionLists", resourceCulture);
            }
        }
        
        internal static string Strings_MemberOfSecurityGroups {
            get {
                return ResourceManager.GetString("Strings_MemberOfSecurityGroups", resourceCulture);
            }
        }
        
        internal static string Strings_Memebers {
            get {
                return ResourceManager.GetString("Strings_Memebers", resourceCulture);
            }
        }
        
        internal static string Strings_MinutesTemplate {
            get {
                return ResourceManager.GetString("Strings_MinutesTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_MinuteTemplate {
            get {
                return ResourceManager.GetString("Strings_MinuteTemplate", resourceCulture);
            }
        }
        
        internal static string Strings_Mobile {
            get {
                return ResourceManager.GetString("Strings_Mobile", resourceCulture);
            }
        }
        
        internal static string Strings_MobileNumber {
            get {
                return ResourceManager.GetString("Strings_MobileNumber", resourceCulture);
            }
        }
        
        internal static string Strings_ModifyUser {
            get {
                return ResourceManager.GetString("Strings_ModifyUser", resourceCulture);
            }
        }
        
        internal static string Strings_ModifyUserDescription {
            get {
                return ResourceManager.GetString("Strings_ModifyUserDescription", resourceCulture);
            }
        }
        
        internal static string Strings_Move {
            get {
                return ResourceManager.GetString("Strings_Move", resourceCulture);
            }
        }
        
        internal static string Strings_MoveButtonWidth {
            get {
                return ResourceManager.GetString("Strings_MoveButtonWidth", resourceCulture);
            }
        }
        
        internal static string Strings_MoveToFolder {
            get {
                return ResourceManager.GetString("Strings_MoveToFolder", resourceCulture);
            }
        }
        
        internal static string Strings_MyApprovals {
            get {
                return ResourceManager.GetString("Strings_MyApprovals", resourceCulture);
            }
        }
        
        internal static string Strings_MyDepartment {
            get {
                return ResourceManager.GetString("Strings_MyDepartment", resourceCulture);
            }
        }
    }
}
