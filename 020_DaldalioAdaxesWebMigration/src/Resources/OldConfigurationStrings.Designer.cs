namespace Daldalio.Adaxes.Web.Migration.Resources {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal partial class OldConfigurationStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal OldConfigurationStrings() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Daldalio.Adaxes.Web.Migration.Resources.OldConfigurationStrings", typeof(OldConfigurationStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AccountOptionsStrings_AccountDisabled {
            get {
                return ResourceManager.GetString("AccountOptionsStrings_AccountDisabled", resourceCulture);
            }
        }
        
        internal static string AccountOptionsStrings_AccountLockedOut {
            get {
                return ResourceManager.GetString("AccountOptionsStrings_AccountLockedOut", resourceCulture);
            }
        }
        
        internal static string AccountOptionsStrings_AccountSensitive {
            get {
                return ResourceManager.GetString("AccountOptionsStrings_AccountSensitive", resourceCulture);
            }
        }
        
        internal static string AccountOptionsStrings_AccountTrustedAuthDelegation {
            get {
                return ResourceManager.GetString("AccountOptionsStrings_AccountTrustedAuthDelegation", resourceCulture);
            }
        }
        
        internal static string AccountOptionsStrings_AccountTrustedForDelegation {
            get {
                return ResourceManager.GetString("AccountOptionsStrings_AccountTrustedForDelegation", resourceCulture);
            }
        }
        
        internal static string AccountOptionsStrings_ComputerAccountForRodc {
            get {
                return ResourceManager.GetString("AccountOptionsStrings_ComputerAccountForRodc", resourceCulture);
            }
        }
        
        internal static string AccountOptionsStrings_DoNotIncludedPacToKerberosTicket {
            get {
                return ResourceManager.GetString("AccountOptionsStrings_DoNotIncludedPacToKerberosTicket", resourceCulture);
            }
        }
        
        internal static string AccountOptionsStrings_HomeDirectoryRequired {
            get {
                return ResourceManager.GetString("AccountOptionsStrings_HomeDirectoryRequired", resourceCulture);
            }
        }
        
        internal static string AccountOptionsStrings_InterdomainTrustAccount {
            get {
                return ResourceManager.GetString("AccountOptionsStrings_InterdomainTrustAccount", resourceCulture);
            }
        }
        
        internal static string AccountOptionsStrings_LogonScriptIsExecuted {
            get {
                return ResourceManager.GetString("AccountOptionsStrings_LogonScriptIsExecuted", resourceCulture);
            }
        }
        
        internal static string AccountOptionsStrings_MnsLogonAccount {
            get {
                return ResourceManager.GetString("AccountOptionsStrings_MnsLogonAccount", resourceCulture);
            }
        }
        
        internal static string AccountOptionsStrings_NoPasswordRequired {
            get {
                return ResourceManager.GetString("AccountOptionsStrings_NoPasswordRequired", resourceCulture);
            }
        }
        
        internal static string AccountOptionsStrings_NormalAccount {
            get {
                return ResourceManager.GetString("AccountOptionsStrings_NormalAccount", resourceCulture);
            }
        }
        
        internal static string AccountOptionsStrings_NotRequireKerboresPreauth {
            get {
                return ResourceManager.GetString("AccountOptionsStrings_NotRequireKerboresPreauth", resourceCulture);
            }
        }
        
        internal static string AccountOptionsStrings_PasswordHasExpired {
            get {
                return ResourceManager.GetString("AccountOptionsStrings_PasswordHasExpired", resourceCulture);
            }
        }
        
        internal static string AccountOptionsStrings_PasswordNeverExpired {
            get {
                return ResourceManager.GetString("AccountOptionsStrings_PasswordNeverExpired", resourceCulture);
            }
        }
        
        internal static string AccountOptionsStrings_ServerTrustAccount {
            get {
                return ResourceManager.GetString("AccountOptionsStrings_ServerTrustAccount", resourceCulture);
            }
        }
        
        internal static string AccountOptionsStrings_SmartCardRequiredForLogon {
            get {
                return ResourceManager.GetString("AccountOptionsStrings_SmartCardRequiredForLogon", resourceCulture);
            }
        }
        
        internal static string AccountOptionsStrings_StorePasswordReversible {
            get {
                return ResourceManager.GetString("AccountOptionsStrings_StorePasswordReversible", resourceCulture);
            }
        }
        
        internal static string AccountOptionsStrings_TmpDuplicatedAccount {
            get {
                return ResourceManager.GetString("AccountOptionsStrings_TmpDuplicatedAccount", resourceCulture);
            }
        }
        
        internal static string AccountOptionsStrings_UseDESForAccount {
            get {
                return ResourceManager.GetString("AccountOptionsStrings_UseDESForAccount", resourceCulture);
            }
        }
        
        internal static string AccountOptionsStrings_UserCanNotChangePassword {
            get {
                return ResourceManager.GetString("AccountOptionsStrings_UserCanNotChangePassword", resourceCulture);
            }
        }
        
        internal static string AccountOptionsStrings_WorkstationTrustAccount {
            get {
                return ResourceManager.GetString("AccountOptionsStrings_WorkstationTrustAccount", resourceCulture);
            }
        }
        
        internal static string ApprovalRequestsStrings_Approve {
            get {
                return ResourceManager.GetString("ApprovalRequestsStrings_Approve", resourceCulture);
            }
        }
        
        internal static string ApprovalRequestsStrings_ApproveButtonWidth {
            get {
                return ResourceManager.GetString("ApprovalRequestsStrings_ApproveButtonWidth", resourceCulture);
            }
        }
        
        internal static string ApprovalRequestsStrings_Approvers {
            get {
                return ResourceManager.GetString("ApprovalRequestsStrings_Approvers", resourceCulture);
            }
        }
        
        internal static string ApprovalRequestsStrings_ChooseRequestStatus {
            get {
                return ResourceManager.GetString("ApprovalRequestsStrings_ChooseRequestStatus", resourceCulture);
            }
        }
        
        internal static string ApprovalRequestsStrings_DenialCancellationReason {
            get {
                return ResourceManager.GetString("ApprovalRequestsStrings_DenialCancellationReason", resourceCulture);
            }
        }
        
        internal static string ApprovalRequestsStrings_Deny {
            get {
                return ResourceManager.GetString("ApprovalRequestsStrings_Deny", resourceCulture);
            }
        }
        
        internal static string ApprovalRequestsStrings_MyApprovalsDescription {
            get {
                return ResourceManager.GetString("ApprovalRequestsStrings_MyApprovalsDescription", resourceCulture);
            }
        }
        
        internal static string ApprovalRequestsStrings_MyRequestsDescription {
            get {
                return ResourceManager.GetString("ApprovalRequestsStrings_MyRequestsDescription", resourceCulture);
            }
        }
        
        internal static string ApprovalRequestsStrings_NoApprovalRequests {
            get {
                return ResourceManager.GetString("ApprovalRequestsStrings_NoApprovalRequests", resourceCulture);
            }
        }
        
        internal static string ApprovalRequestsStrings_OperationToApprove {
            get {
                return ResourceManager.GetString("ApprovalRequestsStrings_OperationToApprove", resourceCulture);
            }
        }
        
        internal static string ApprovalRequestsStrings_ProcessedBy {
            get {
                return ResourceManager.GetString("ApprovalRequestsStrings_ProcessedBy", resourceCulture);
            }
        }
        
        internal static string ApprovalRequestsStrings_RequestApprovers {
            get {
                return ResourceManager.GetString("ApprovalRequestsStrings_RequestApprovers", resourceCulture);
            }
        }
        
        internal static string ApprovalRequestsStrings_RequestDate {
            get {
                return ResourceManager.GetString("ApprovalRequestsStrings_RequestDate", resourceCulture);
            }
        }
        
        internal static string ApprovalRequestsStrings_RequestInitiator {
            get {
                return ResourceManager.GetString("ApprovalRequestsStrings_RequestInitiator", resourceCulture);
            }
        }
        
        internal static string ApprovalRequestsStrings_ResendNotificationToApproversLinkText {
            get {
                return ResourceManager.GetString("ApprovalRequestsStrings_ResendNotificationToApproversLinkText", resourceCulture);
            }
        }
        
        internal static string ApprovalRequestsStrings_SendMailLinkText {
            get {
                return ResourceManager.GetString("ApprovalRequestsStrings_SendMailLinkText", resourceCulture);
            }
        }
        
        internal static string ApprovalRequestsStrings_Status {
            get {
                return ResourceManager.GetString("ApprovalRequestsStrings_Status", resourceCulture);
            }
        }
        
        internal static string ApprovalRequestsStrings_TypeCancellationReason {
            get {
                return ResourceManager.GetString("ApprovalRequestsStrings_TypeCancellationReason", resourceCulture);
            }
        }
        
        internal static string ApprovalRequestsStrings_TypeDenialReason {
            get {
                return ResourceManager.GetString("ApprovalRequestsStrings_TypeDenialReason", resourceCulture);
            }
        }
        
        internal static string ApprovalRequestsStrings_View {
            get {
                return ResourceManager.GetString("ApprovalRequestsStrings_View", resourceCulture);
            }
        }
        
        internal static string ApprovalRequestsStrings_ViewAllApprovers {
            get {
                return ResourceManager.GetString("ApprovalRequestsStrings_ViewAllApprovers", resourceCulture);
            }
        }
        
        internal static string CommonStrings_AddToBasket {
            get {
                return ResourceManager.GetString("CommonStrings_AddToBasket", resourceCulture);
            }
        }
        
        internal static string CommonStrings_ClearSelection {
            get {
                return ResourceManager.GetString("CommonStrings_ClearSelection", resourceCulture);
            }
        }
        
        internal static string CommonStrings_ConfirmDeleteObjects {
            get {
                return ResourceManager.GetString("CommonStrings_ConfirmDeleteObjects", resourceCulture);
            }
        }
        
        internal static string CommonStrings_ElapsedTime {
            get {
                return ResourceManager.GetString("CommonStrings_ElapsedTime", resourceCulture);
            }
        }
        
        internal static string CommonStrings_ErrorColumnAlreadyUsed {
            get {
                return ResourceManager.GetString("CommonStrings_ErrorColumnAlreadyUsed", resourceCulture);
            }
        }
        
        internal static string CommonStrings_ErrorColumnEmptyName {
            get {
                return ResourceManager.GetString("CommonStrings_ErrorColumnEmptyName", resourceCulture);
            }
        }
        
        internal static string CommonStrings_ErrorColumnNotUsed {
            get {
                return ResourceManager.GetString("CommonStrings_ErrorColumnNotUsed", resourceCulture);
            }
        }
        
        internal static string CommonStrings_ErrorConfElementNotContainInitParamTemplate {
            get {
                return ResourceManager.GetString("CommonStrings_ErrorConfElementNotContainInitParamTemplate", resourceCulture);
            }
        }
        
        internal static string CommonStrings_ErrorGetSelfServiceInfoTemplate {
            get {
                return ResourceManager.GetString("CommonStrings_ErrorGetSelfServiceInfoTemplate", resourceCulture);
            }
        }
        
        internal static string CommonStrings_ErrorObjectsCanNotExportedTemplate {
            get {
                return ResourceManager.GetString("CommonStrings_ErrorObjectsCanNotExportedTemplate", resourceCulture);
            }
        }
        
        internal static string CommonStrings_ErrorOperationAlreadyUsed {
            get {
                return ResourceManager.GetString("CommonStrings_ErrorOperationAlreadyUsed", resourceCulture);
            }
        }
        
        internal static string CommonStrings_ErrorOperationNotUsed {
            get {
                return ResourceManager.GetString("CommonStrings_ErrorOperationNotUsed", resourceCulture);
            }
        }
        
        internal static string CommonStrings_ErrorParentContainerIsNotSelected {
            get {
                return ResourceManager.GetString("CommonStrings_ErrorParentContainerIsNotSelected", resourceCulture);
            }
        }
        
        internal static string CommonStrings_ErrorTemplate {
            get {
                return ResourceManager.GetString("CommonStrings_ErrorTemplate", resourceCulture);
            }
        }
        
        internal static string CommonStrings_ErrorTheSameNameColumn {
            get {
                return ResourceManager.GetString("CommonStrings_ErrorTheSameNameColumn", resourceCulture);
            }
        }
        
        internal static string CommonStrings_GoToTemplate {
            get {
                return ResourceManager.GetString("CommonStrings_GoToTemplate", resourceCulture);
            }
        }
        
        internal static string CommonStrings_OperationStatusCancelled {
            get {
                return ResourceManager.GetString("CommonStrings_OperationStatusCancelled", resourceCulture);
            }
        }
        
        internal static string CommonStrings_OperationStatusCompleted {
            get {
                return ResourceManager.GetString("CommonStrings_OperationStatusCompleted", resourceCulture);
            }
        }
        
        internal static string CommonStrings_OperationStatusFailed {
            get {
                return ResourceManager.GetString("CommonStrings_OperationStatusFailed", resourceCulture);
            }
        }
        
        internal static string CommonStrings_OperationStatusSuspended {
            get {
                return ResourceManager.GetString("CommonStrings_OperationStatusSuspended", resourceCulture);
            }
        }
        
        internal static string CommonStrings_OperationSummaryTemplate {
            get {
                return ResourceManager.GetString("CommonStrings_OperationSummaryTemplate", resourceCulture);
            }
        }
        
        internal static string CommonStrings_PageSize {
            get {
                return ResourceManager.GetString("CommonStrings_PageSize", resourceCulture);
            }
        }
        
        internal static string CommonStrings_RemoveFromBasket {
            get {
                return ResourceManager.GetString("CommonStrings_RemoveFromBasket", resourceCulture);
            }
        }
        
        internal static string CommonStrings_SelectAllObjectsAllPages {
            get {
                return ResourceManager.GetString("CommonStrings_SelectAllObjectsAllPages", resourceCulture);
            }
        }
        
        internal static string CommonStrings_ShowMore {
            get {
                return ResourceManager.GetString("CommonStrings_ShowMore", resourceCulture);
            }
        }
        
        internal static string CommonStrings_SignOut {
            get {
                return ResourceManager.GetString("CommonStrings_SignOut", resourceCulture);
            }
        }
        
        internal static string CommonStrings_TaskCancelled {
            get {
                return ResourceManager.GetString("CommonStrings_TaskCancelled", resourceCulture);
            }
        }
        
        internal static string CommonStrings_TaskFinished {
            get {
                return ResourceManager.GetString("CommonStrings_TaskFinished", resourceCulture);
            }
        }
        
        internal static string CommonStrings_UnknownOperationNameTemplate {
            get {
                return ResourceManager.GetString("CommonStrings_UnknownOperationNameTemplate", resourceCulture);
            }
        }
        
        internal static string Countries_AD {
            get {
                return ResourceManager.GetString("Countries_AD", resourceCulture);
            }
        }
        
        internal static string Countries_AE {
            get {
                return ResourceManager.GetString("Countries_AE", resourceCulture);
            }
        }
        
        internal static string Countries_AF {
            get {
                return ResourceManager.GetString("Countries_AF", resourceCulture);
            }
        }
        
        internal static string Countries_AG {
            get {
                return ResourceManager.GetString("Countries_AG", resourceCulture);
            }
        }
        
        internal static string Countries_AI {
            get {
                return ResourceManager.GetString("Countries_AI", resourceCulture);
            }
        }
        
        internal static string Countries_AL {
            get {
                return ResourceManager.GetString("Countries_AL", resourceCulture);
            }
        }
        
        internal static string Countries_AM {
            get {
                return ResourceManager.GetString("Countries_AM", resourceCulture);
            }
        }
        
        internal static string Countries_AN {
            get {
                return ResourceManager.GetString("Countries_AN", resourceCulture);
            }
        }
        
        internal static string Countries_AO {
            get {
                return ResourceManager.GetString("Countries_AO", resourceCulture);
            }
        }
        
        internal static string Countries_AQ {
            get {
                return ResourceManager.GetString("Countries_AQ", resourceCulture);
            }
        }
        
        internal static string Countries_AR {
            get {
                return ResourceManager.GetString("Countries_AR", resourceCulture);
            }
        }
        
        internal static string Countries_AS {
            get {
                return ResourceManager.GetString("Countries_AS", resourceCulture);
            }
        }
        
        internal static string Countries_AT {
            get {
                return ResourceManager.GetString("Countries_AT", resourceCulture);
            }
        }
        
        internal static string Countries_AU {
            get {
                return ResourceManager.GetString("Countries_AU", resourceCulture);
            }
        }
        
        internal static string Countries_AW {
            get {
                return ResourceManager.GetString("Countries_AW", resourceCulture);
            }
        }
        
        internal static string Countries_AX {
            get {
                return ResourceManager.GetString("Countries_AX", resourceCulture);
            }
        }
        
        internal static string Countries_AZ {
            get {
                return ResourceManager.GetString("Countries_AZ", resourceCulture);
            }
        }
        
        internal static string Countries_BA {
            get {
                return ResourceManager.GetString("Countries_BA", resourceCulture);
            }
        }
        
        internal static string Countries_BB {
            get {
                return ResourceManager.GetString("Countries_BB", resourceCulture);
            }
        }
        
        internal static string Countries_BD {
            get {
                return ResourceManager.GetString("Countries_BD", resourceCulture);
            }
        }
        
        internal static string Countries_BE {
            get {
                return ResourceManager.GetString("Countries_BE", resourceCulture);
            }
        }
        
        internal static string Countries_BF {
            get {
                return ResourceManager.GetString("Countries_BF", resourceCulture);
            }
        }
        
        internal static string Countries_BG {
            get {
                return ResourceManager.GetString("Countries_BG", resourceCulture);
            }
        }
        
        internal static string Countries_BH {
            get {
                return ResourceManager.GetString("Countries_BH", resourceCulture);
            }
        }
        
        internal static string Countries_BI {
            get {
                return ResourceManager.GetString("Countries_BI", resourceCulture);
            }
        }
        
        internal static string Countries_BJ {
            get {
                return ResourceManager.GetString("Countries_BJ", resourceCulture);
            }
        }
        
        internal static string Countries_BL {
            get {
                return ResourceManager.GetString("Countries_BL", resourceCulture);
            }
        }
        
        internal static string Countries_BM {
            get {
                return ResourceManager.GetString("Countries_BM", resourceCulture);
            }
        }
        
        internal static string Countries_BN {
            get {
                return ResourceManager.GetString("Countries_BN", resourceCulture);
            }
        }
        
        internal static string Countries_BO {
            get {
                return ResourceManager.GetString("Countries_BO", resourceCulture);
            }
        }
        
        internal static string Countries_BR {
            get {
                return ResourceManager.GetString("Countries_BR", resourceCulture);
            }
        }
        
        internal static string Countries_BS {
            get {
                return ResourceManager.GetString("Countries_BS", resourceCulture);
            }
        }
        
        internal static string Countries_BT {
            get {
                return ResourceManager.GetString("Countries_BT", resourceCulture);
            }
        }
        
        internal static string Countries_BV {
            get {
                return ResourceManager.GetString("Countries_BV", resourceCulture);
            }
        }
        
        internal static string Countries_BW {
            get {
                return ResourceManager.GetString("Countries_BW", resourceCulture);
            }
        }
        
        internal static string Countries_BY {
            get {
                return ResourceManager.GetString("Countries_BY", resourceCulture);
            }
        }
        
        internal static string Countries_BZ {
            get {
                return ResourceManager.GetString("Countries_BZ", resourceCulture);
            }
        }
        
        internal static string Countries_CA {
            get {
                return ResourceManager.GetString("Countries_CA", resourceCulture);
            }
        }
        
        internal static string Countries_CC {
            get {
                return ResourceManager.GetString("Countries_CC", resourceCulture);
            }
        }
        
        internal static string Countries_CD {
            get {
                return ResourceManager.GetString("Countries_CD", resourceCulture);
            }
        }
        
        internal static string Countries_CF {
            get {
                return ResourceManager.GetString("Countries_CF", resourceCulture);
            }
        }
        
        internal static string Countries_CG {
            get {
                return ResourceManager.GetString("Countries_CG", resourceCulture);
            }
        }
        
        internal static string Countries_CH {
            get {
                return ResourceManager.GetString("Countries_CH", resourceCulture);
            }
        }
        
        internal static string Countries_CI {
            get {
                return ResourceManager.GetString("Countries_CI", resourceCulture);
            }
        }
        
        internal static string Countries_CK {
            get {
                return ResourceManager.GetString("Countries_CK", resourceCulture);
            }
        }
        
        internal static string Countries_CL {
            get {
                return ResourceManager.GetString("Countries_CL", resourceCulture);
            }
        }
        
        internal static string Countries_CM {
            get {
                return ResourceManager.GetString("Countries_CM", resourceCulture);
            }
        }
        
        internal static string Countries_CN {
            get {
                return ResourceManager.GetString("Countries_CN", resourceCulture);
            }
        }
        
        internal static string Countries_CO {
            get {
                return ResourceManager.GetString("Countries_CO", resourceCulture);
            }
        }
        
        internal static string Countries_CR {
            get {
                return ResourceManager.GetString("Countries_CR", resourceCulture);
            }
        }
        
        internal static string Countries_CU {
            get {
                return ResourceManager.GetString("Countries_CU", resourceCulture);
            }
        }
        
        internal static string Countries_CV {
            get {
                return ResourceManager.GetString("Countries_CV", resourceCulture);
            }
        }
        
        internal static string Countries_CX {
            get {
                return ResourceManager.GetString("Countries_CX", resourceCulture);
            }
        }
        
        internal static string Countries_CY {
            get {
                return ResourceManager.GetString("Countries_CY", resourceCulture);
            }
        }
        
        internal static string Countries_CZ {
            get {
                return ResourceManager.GetString("Countries_CZ", resourceCulture);
            }
        }
        
        internal static string Countries_DE {
            get {
                return ResourceManager.GetString("Countries_DE", resourceCulture);
            }
        }
        
        internal static string Countries_DJ {
            get {
                return ResourceManager.GetString("Countries_DJ", resourceCulture);
            }
        }
        
        internal static string Countries_DK {
            get {
                return ResourceManager.GetString("Countries_DK", resourceCulture);
            }
        }
        
        internal static string Countries_DM {
            get {
                return ResourceManager.GetString("Countries_DM", resourceCulture);
            }
        }
        
        internal static string Countries_DO {
            get {
                return ResourceManager.GetString("Countries_DO", resourceCulture);
            }
        }
        
        internal static string Countries_DZ {
            get {
                return ResourceManager.GetString("Countries_DZ", resourceCulture);
            }
        }
        
        internal static string Countries_EC {
            get {
                return ResourceManager.GetString("Countries_EC", resourceCulture);
            }
        }
        
        internal static string Countries_EE {
            get {
                return ResourceManager.GetString("Countries_EE", resourceCulture);
            }
        }
        
        internal static string Countries_EG {
            get {
                return ResourceManager.GetString("Countries_EG", resourceCulture);
            }
        }
        
        internal static string Countries_EH {
            get {
                return ResourceManager.GetString("Countries_EH", resourceCulture);
            }
        }
        
        internal static string Countries_ER {
            get {
                return ResourceManager.GetString("Countries_ER", resourceCulture);
            }
        }
        
        internal static string Countries_ES {
            get {
                return ResourceManager.GetString("Countries_ES", resourceCulture);
            }
        }
        
        internal static string Countries_ET {
            get {
                return ResourceManager.GetString("Countries_ET", resourceCulture);
            }
        }
        
        internal static string Countries_FI {
            get {
                return ResourceManager.GetString("Countries_FI", resourceCulture);
            }
        }
        
        internal static string Countries_FJ {
            get {
                return ResourceManager.GetString("Countries_FJ", resourceCulture);
            }
        }
        
        internal static string Countries_FK {
            get {
                return ResourceManager.GetString("Countries_FK", resourceCulture);
            }
        }
        
        internal static string Countries_FM {
            get {
                return ResourceManager.GetString("Countries_FM", resourceCulture);
            }
        }
        
        internal static string Countries_FO {
            get {
                return ResourceManager.GetString("Countries_FO", resourceCulture);
            }
        }
        
        internal static string Countries_FR {
            get {
                return ResourceManager.GetString("Countries_FR", resourceCulture);
            }
        }
        
        internal static string Countries_GA {
            get {
                return ResourceManager.GetString("Countries_GA", resourceCulture);
            }
        }
        
        internal static string Countries_GB {
            get {
                return ResourceManager.GetString("Countries_GB", resourceCulture);
            }
        }
        
        internal static string Countries_GD {
            get {
                return ResourceManager.GetString("Countries_GD", resourceCulture);
            }
        }
        
        internal static string Countries_GE {
            get {
                return ResourceManager.GetString("Countries_GE", resourceCulture);
            }
        }
        
        internal static string Countries_GF {
            get {
                return ResourceManager.GetString("Countries_GF", resourceCulture);
            }
        }
        
        internal static string Countries_GG {
            get {
                return ResourceManager.GetString("Countries_GG", resourceCulture);
            }
        }
        
        internal static string Countries_GH {
            get {
                return ResourceManager.GetString("Countries_GH", resourceCulture);
            }
        }
        
        internal static string Countries_GI {
            get {
                return ResourceManager.GetString("Countries_GI", resourceCulture);
            }
        }
        
        internal static string Countries_GL {
            get {
                return ResourceManager.GetString("Countries_GL", resourceCulture);
            }
        }
        
        internal static string Countries_GM {
            get {
                return ResourceManager.GetString("Countries_GM", resourceCulture);
            }
        }
        
        internal static string Countries_GN {
            get {
                return ResourceManager.GetString("Countries_GN", resourceCulture);
            }
        }
        
        internal static string Countries_GP {
            get {
                return ResourceManager.GetString("Countries_GP", resourceCulture);
            }
        }
        
        internal static string Countries_GQ {
            get {
                return ResourceManager.GetString("Countries_GQ", resourceCulture);
            }
        }
        
        internal static string Countries_GR {
            get {
                return ResourceManager.GetString("Countries_GR", resourceCulture);
            }
        }
        
        internal static string Countries_GS {
            get {
                return ResourceManager.GetString("Countries_GS", resourceCulture);
            }
        }
        
        internal static string Countries_GT {
            get {
                return ResourceManager.GetString("Countries_GT", resourceCulture);
            }
        }
        
        internal static string Countries_GU {
            get {
                return ResourceManager.GetString("Countries_GU", resourceCulture);
            }
        }
        
        internal static string Countries_GW {
            get {
                return ResourceManager.GetString("Countries_GW", resourceCulture);
            }
        }
        
        internal static string Countries_GY {
            get {
                return ResourceManager.GetString("Countries_GY", resourceCulture);
            }
        }
        
        internal static string Countries_HK {
            get {
                return ResourceManager.GetString("Countries_HK", resourceCulture);
            }
        }
        
        internal static string Countries_HM {
            get {
                return ResourceManager.GetString("Countries_HM", resourceCulture);
            }
        }
        
        internal static string Countries_HN {
            get {
                return ResourceManager.GetString("Countries_HN", resourceCulture);
            }
        }
        
        internal static string Countries_HR {
            get {
                return ResourceManager.GetString("Countries_HR", resourceCulture);
            }
        }
        
        internal static string Countries_HT {
            get {
                return ResourceManager.GetString("Countries_HT", resourceCulture);
            }
        }
        
        internal static string Countries_HU {
            get {
                return ResourceManager.GetString("Countries_HU", resourceCulture);
            }
        }
        
        internal static string Countries_ID {
            get {
                return ResourceManager.GetString("Countries_ID", resourceCulture);
            }
        }
        
        internal static string Countries_IE {
            get {
                return ResourceManager.GetString("Countries_IE", resourceCulture);
            }
        }
        
        internal static string Countries_IL {
            get {
                return ResourceManager.GetString("Countries_IL", resourceCulture);
            }
        }
        
        internal static string Countries_IM {
            get {
                return ResourceManager.GetString("Countries_IM", resourceCulture);
            }
        }
        
        internal static string Countries_IN {
            get {
                return ResourceManager.GetString("Countries_IN", resourceCulture);
            }
        }
        
        internal static string Countries_IO {
            get {
                return ResourceManager.GetString("Countries_IO", resourceCulture);
            }
        }
        
        internal static string Countries_IQ {
            get {
                return ResourceManager.GetString("Countries_IQ", resourceCulture);
            }
        }
        
        internal static string Countries_IR {
            get {
                return ResourceManager.GetString("Countries_IR", resourceCulture);
            }
        }
        
        internal static string Countries_IS {
            get {
                return ResourceManager.GetString("Countries_IS", resourceCulture);
            }
        }
        
        internal static string Countries_IT {
            get {
                return ResourceManager.GetString("Countries_IT", resourceCulture);
            }
        }
        
        internal static string Countries_JE {
            get {
                return ResourceManager.GetString("Countries_JE", resourceCulture);
            }
        }
        
        internal static string Countries_JM {
            get {
                return ResourceManager.GetString("Countries_JM", resourceCulture);
            }
        }
        
        internal static string Countries_JO {
            get {
                return ResourceManager.GetString("Countries_JO", resourceCulture);
            }
        }
        
        internal static string Countries_JP {
            get {
                return ResourceManager.GetString("Countries_JP", resourceCulture);
            }
        }
        
        internal static string Countries_KE {
            get {
                return ResourceManager.GetString("Countries_KE", resourceCulture);
            }
        }
        
        internal static string Countries_KG {
            get {
                return ResourceManager.GetString("Countries_KG", resourceCulture);
            }
        }
        
        internal static string Countries_KH {
            get {
                return ResourceManager.GetString("Countries_KH", resourceCulture);
            }
        }
        
        internal static string Countries_KI {
            get {
                return ResourceManager.GetString("Countries_KI", resourceCulture);
            }
        }
        
        internal static string Countries_KM {
            get {
                return ResourceManager.GetString("Countries_KM", resourceCulture);
            }
        }
        
        internal static string Countries_KN {
            get {
                return ResourceManager.GetString("Countries_KN", resourceCulture);
            }
        }
        
        internal static string Countries_KP {
            get {
                return ResourceManager.GetString("Countries_KP", resourceCulture);
            }
        }
        
        internal static string Countries_KR {
            get {
                return ResourceManager.GetString("Countries_KR", resourceCulture);
            }
        }
        
        internal static string Countries_KW {
            get {
                return ResourceManager.GetString("Countries_KW", resourceCulture);
            }
        }
        
        internal static string Countries_KY {
            get {
                return ResourceManager.GetString("Countries_KY", resourceCulture);
            }
        }
        
        internal static string Countries_KZ {
            get {
                return ResourceManager.GetString("Countries_KZ", resourceCulture);
            }
        }
        
        internal static string Countries_LA {
            get {
                return ResourceManager.GetString("Countries_LA", resourceCulture);
            }
        }
        
        internal static string Countries_LB {
            get {
                return ResourceManager.GetString("Countries_LB", resourceCulture);
            }
        }
        
        internal static string Countries_LC {
            get {
                return ResourceManager.GetString("Countries_LC", resourceCulture);
            }
        }
        
        internal static string Countries_LI {
            get {
                return ResourceManager.GetString("Countries_LI", resourceCulture);
            }
        }
        
        internal static string Countries_LK {
            get {
                return ResourceManager.GetString("Countries_LK", resourceCulture);
            }
        }
        
        internal static string Countries_LR {
            get {
                return ResourceManager.GetString("Countries_LR", resourceCulture);
            }
        }
        
        internal static string Countries_LS {
            get {
                return ResourceManager.GetString("Countries_LS", resourceCulture);
            }
        }
        
        internal static string Countries_LT {
            get {
                return ResourceManager.GetString("Countries_LT", resourceCulture);
            }
        }
        
        internal static string Countries_LU {
            get {
                return ResourceManager.GetString("Countries_LU", resourceCulture);
            }
        }
        
        internal static string Countries_LV {
            get {
                return ResourceManager.GetString("Countries_LV", resourceCulture);
            }
        }
        
        internal static string Countries_LY {
            get {
                return ResourceManager.GetString("Countries_LY", resourceCulture);
            }
        }
        
        internal static string Countries_MA {
            get {
                return ResourceManager.GetString("Countries_MA", resourceCulture);
            }
        }
        
        internal static string Countries_MC {
            get {
                return ResourceManager.GetString("Countries_MC", resourceCulture);
            }
        }
        
        internal static string Countries_MD {
            get {
                return ResourceManager.GetString("Countries_MD", resourceCulture);
            }
        }
    }
}
