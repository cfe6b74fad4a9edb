namespace Daldalio.Adaxes.Resources {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class AdsiStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AdsiStrings() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, используемый этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Daldalio.Adaxes.Resources.AdsiStrings", typeof(AdsiStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Переопределяет свойство CurrentUICulture текущего потока для всех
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
        
        internal static string Assigned {
            get {
                return ResourceManager.GetString("Assigned", resourceCulture);
            }
        }
        
        internal static string AttributeScopedQueryNotSupported {
            get {
                return ResourceManager.GetString("AttributeScopedQueryNotSupported", resourceCulture);
            }
        }
        
        internal static string CancelMeetingsEndTime {
            get {
                return ResourceManager.GetString("CancelMeetingsEndTime", resourceCulture);
            }
        }
        
        internal static string CancelMeetingsStartTime {
            get {
                return ResourceManager.GetString("CancelMeetingsStartTime", resourceCulture);
            }
        }
        
        internal static string DirSyncSearchNotSupported {
            get {
                return ResourceManager.GetString("DirSyncSearchNotSupported", resourceCulture);
            }
        }
        
        internal static string DisableRemoteMailboxOpName {
            get {
                return ResourceManager.GetString("DisableRemoteMailboxOpName", resourceCulture);
            }
        }
        
        internal static string EnableRemoteMailboxOpName {
            get {
                return ResourceManager.GetString("EnableRemoteMailboxOpName", resourceCulture);
            }
        }
        
        internal static string ErrorAccessDenidToDeleteShareTemplate {
            get {
                return ResourceManager.GetString("ErrorAccessDenidToDeleteShareTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorAccessDenidToDeleteShareTwoUsersTemplate {
            get {
                return ResourceManager.GetString("ErrorAccessDenidToDeleteShareTwoUsersTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorAccessDenidToShareDirectoryTemplate {
            get {
                return ResourceManager.GetString("ErrorAccessDenidToShareDirectoryTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorAccessDenidToShareDirectoryTwoUsersTemplate {
            get {
                return ResourceManager.GetString("ErrorAccessDenidToShareDirectoryTwoUsersTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorAccessDeniedFullAccessTemplate {
            get {
                return ResourceManager.GetString("ErrorAccessDeniedFullAccessTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorAccessDeniedToFileTemplate {
            get {
                return ResourceManager.GetString("ErrorAccessDeniedToFileTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorAccessDeniedToFolderTemplate {
            get {
                return ResourceManager.GetString("ErrorAccessDeniedToFolderTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorAccessDeniedToManageShareTemplate {
            get {
                return ResourceManager.GetString("ErrorAccessDeniedToManageShareTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorAccessDeniedToManageShareTwoUsersTemplate {
            get {
                return ResourceManager.GetString("ErrorAccessDeniedToManageShareTwoUsersTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorAccountOnlyRemoteWipeNotSupported {
            get {
                return ResourceManager.GetString("ErrorAccountOnlyRemoteWipeNotSupported", resourceCulture);
            }
        }
        
        internal static string ErrorAdsPathInvalidTemplate {
            get {
                return ResourceManager.GetString("ErrorAdsPathInvalidTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorAdsPathTypeInvalidTemplate {
            get {
                return ResourceManager.GetString("ErrorAdsPathTypeInvalidTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorArgumentCanNotBeNullOrString {
            get {
                return ResourceManager.GetString("ErrorArgumentCanNotBeNullOrString", resourceCulture);
            }
        }
        
        internal static string ErrorASQ {
            get {
                return ResourceManager.GetString("ErrorASQ", resourceCulture);
            }
        }
        
        internal static string ErrorAssociateObjectWithO365AmbiguityTemplate {
            get {
                return ResourceManager.GetString("ErrorAssociateObjectWithO365AmbiguityTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorAsynchronousSearchIsNotSupported {
            get {
                return ResourceManager.GetString("ErrorAsynchronousSearchIsNotSupported", resourceCulture);
            }
        }
        
        internal static string ErrorAttributeValueCannotBeSerialized {
            get {
                return ResourceManager.GetString("ErrorAttributeValueCannotBeSerialized", resourceCulture);
            }
        }
        
        internal static string ErrorAutomaticDeclineMeetingInvitationsNotSupported {
            get {
                return ResourceManager.GetString("ErrorAutomaticDeclineMeetingInvitationsNotSupported", resourceCulture);
            }
        }
        
        internal static string ErrorAutoReplyNotSupportedExchange2003 {
            get {
                return ResourceManager.GetString("ErrorAutoReplyNotSupportedExchange2003", resourceCulture);
            }
        }
        
        internal static string ErrorBothPropertiesSpecifiedOrNoneTemplate {
            get {
                return ResourceManager.GetString("ErrorBothPropertiesSpecifiedOrNoneTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorCalculateIsRecycleBinEnabledTemplate {
            get {
                return ResourceManager.GetString("ErrorCalculateIsRecycleBinEnabledTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorCalculatePwdExpireDateTemplate {
            get {
                return ResourceManager.GetString("ErrorCalculatePwdExpireDateTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorCalendarBlockingNotSupported {
            get {
                return ResourceManager.GetString("ErrorCalendarBlockingNotSupported", resourceCulture);
            }
        }
        
        internal static string ErrorCallReadPropertiesTemplate {
            get {
                return ResourceManager.GetString("ErrorCallReadPropertiesTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorCanNotAddMemberRuleBasedGroup {
            get {
                return ResourceManager.GetString("ErrorCanNotAddMemberRuleBasedGroup", resourceCulture);
            }
        }
        
        internal static string ErrorCannotCreateOnPremisesMailbox {
            get {
                return ResourceManager.GetString("ErrorCannotCreateOnPremisesMailbox", resourceCulture);
            }
        }
        
        internal static string ErrorCanNotFindTypeTemplate {
            get {
                return ResourceManager.GetString("ErrorCanNotFindTypeTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorCanNotRemoveMemberRuleBasedGroup {
            get {
                return ResourceManager.GetString("ErrorCanNotRemoveMemberRuleBasedGroup", resourceCulture);
            }
        }
        
        internal static string ErrorCantArchibeHomeDirectoryDestDirNotExistTemplate {
            get {
                return ResourceManager.GetString("ErrorCantArchibeHomeDirectoryDestDirNotExistTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorCantArchiveHomeDirectoryDestinationFileAlreadyExistsTemplate {
            get {
                return ResourceManager.GetString("ErrorCantArchiveHomeDirectoryDestinationFileAlreadyExistsTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorCantArchiveHomeDirectoryDoesNotExistTemplate {
            get {
                return ResourceManager.GetString("ErrorCantArchiveHomeDirectoryDoesNotExistTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorCantArchiveHomeDirectoryItNotSpecified {
            get {
                return ResourceManager.GetString("ErrorCantArchiveHomeDirectoryItNotSpecified", resourceCulture);
            }
        }
        
        internal static string ErrorCantGetCustomCommandIdOnDeletion {
            get {
                return ResourceManager.GetString("ErrorCantGetCustomCommandIdOnDeletion", resourceCulture);
            }
        }
        
        internal static string ErrorCantGetReportCategoryIdOnDeletion {
            get {
                return ResourceManager.GetString("ErrorCantGetReportCategoryIdOnDeletion", resourceCulture);
            }
        }
        
        internal static string ErrorCdoExmNotInstalledTemplate {
            get {
                return ResourceManager.GetString("ErrorCdoExmNotInstalledTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorChangesToMailboxWereNotSyncTemplate {
            get {
                return ResourceManager.GetString("ErrorChangesToMailboxWereNotSyncTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorCheckServerDownTemplate {
            get {
                return ResourceManager.GetString("ErrorCheckServerDownTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorClassCanUsedForVlvSearchTemplate {
            get {
                return ResourceManager.GetString("ErrorClassCanUsedForVlvSearchTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorClassUseAttributeScopeSearchTemplate {
            get {
                return ResourceManager.GetString("ErrorClassUseAttributeScopeSearchTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorCleanupMoveMailboxRequests {
            get {
                return ResourceManager.GetString("ErrorCleanupMoveMailboxRequests", resourceCulture);
            }
        }
        
        internal static string ErrorCollectionNotSupportCreating {
            get {
                return ResourceManager.GetString("ErrorCollectionNotSupportCreating", resourceCulture);
            }
        }
        
        internal static string ErrorColumnNotSetTemplate {
            get {
                return ResourceManager.GetString("ErrorColumnNotSetTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorConnectEwsAnyServer {
            get {
                return ResourceManager.GetString("ErrorConnectEwsAnyServer", resourceCulture);
            }
        }
        
        internal static string ErrorConnectEwsServersTemplate {
            get {
                return ResourceManager.GetString("ErrorConnectEwsServersTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorConnectExchangeOnlineNotAllowedTemplate {
            get {
                return ResourceManager.GetString("ErrorConnectExchangeOnlineNotAllowedTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorConnectExchangeOnlineTemplate {
            get {
                return ResourceManager.GetString("ErrorConnectExchangeOnlineTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorConnectExchangeServersTemplate {
            get {
                return ResourceManager.GetString("ErrorConnectExchangeServersTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorConnectExchangeServerWinAuthTemplate {
            get {
                return ResourceManager.GetString("ErrorConnectExchangeServerWinAuthTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorConnectToExchangeServerTemplate {
            get {
                return ResourceManager.GetString("ErrorConnectToExchangeServerTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorControlCodeCanNotBeTemplate {
            get {
                return ResourceManager.GetString("ErrorControlCodeCanNotBeTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorControlNotSupportedTemplate {
            get {
                return ResourceManager.GetString("ErrorControlNotSupportedTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorConvertMailboxOperationNotSupportedMasterAccount {
            get {
                return ResourceManager.GetString("ErrorConvertMailboxOperationNotSupportedMasterAccount", resourceCulture);
            }
        }
        
        internal static string ErrorConvertMailboxNotSupportedWithoutUpdatesTemplate {
            get {
                return ResourceManager.GetString("ErrorConvertMailboxNotSupportedWithoutUpdatesTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorConvertPrincipalToSidTemplate {
            get {
                return ResourceManager.GetString("ErrorConvertPrincipalToSidTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorConvertToSecurityIdentifierTemplate {
            get {
                return ResourceManager.GetString("ErrorConvertToSecurityIdentifierTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorCreateGroupAzureADTemplate {
            get {
                return ResourceManager.GetString("ErrorCreateGroupAzureADTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorCreateUserAzureADTemplate {
            get {
                return ResourceManager.GetString("ErrorCreateUserAzureADTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorDelegatePermissionLevelNotSupported {
            get {
                return ResourceManager.GetString("ErrorDelegatePermissionLevelNotSupported", resourceCulture);
            }
        }
        
        internal static string ErrorDeleteCustomCommandPermissions {
            get {
                return ResourceManager.GetString("ErrorDeleteCustomCommandPermissions", resourceCulture);
            }
        }
        
        internal static string ErrorDeleteDirectoryTemplate {
            get {
                return ResourceManager.GetString("ErrorDeleteDirectoryTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorDeleteMailboxOperationNotSupportedMasterAccount {
            get {
                return ResourceManager.GetString("ErrorDeleteMailboxOperationNotSupportedMasterAccount", resourceCulture);
            }
        }
        
        internal static string ErrorDeleteReportCategoryPermissions {
            get {
                return ResourceManager.GetString("ErrorDeleteReportCategoryPermissions", resourceCulture);
            }
        }
        
        internal static string ErrorDeleteShareTemplate {
            get {
                return ResourceManager.GetString("ErrorDeleteShareTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorDestinationDirPathNotUnc {
            get {
                return ResourceManager.GetString("ErrorDestinationDirPathNotUnc", resourceCulture);
            }
        }
        
        internal static string ErrorDetermineDCUpdateTemplate {
            get {
                return ResourceManager.GetString("ErrorDetermineDCUpdateTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorDetermineHasHybridConfiguration {
            get {
                return ResourceManager.GetString("ErrorDetermineHasHybridConfiguration", resourceCulture);
            }
        }
        
        internal static string ErrorDisableUMFeatureExchange2007Template {
            get {
                return ResourceManager.GetString("ErrorDisableUMFeatureExchange2007Template", resourceCulture);
            }
        }
        
        internal static string ErrorDisconnectExchangeOnline {
            get {
                return ResourceManager.GetString("ErrorDisconnectExchangeOnline", resourceCulture);
            }
        }
        
        internal static string ErrorElementNotFound {
            get {
                return ResourceManager.GetString("ErrorElementNotFound", resourceCulture);
            }
        }
        
        internal static string ErrorElementValueCannotBeSerialized {
            get {
                return ResourceManager.GetString("ErrorElementValueCannotBeSerialized", resourceCulture);
            }
        }
        
        internal static string ErrorEmailAddressInvalid {
            get {
                return ResourceManager.GetString("ErrorEmailAddressInvalid", resourceCulture);
            }
        }
        
        internal static string ErrorEmailAddressPolicyEnabledNoRemoteMailbox {
            get {
                return ResourceManager.GetString("ErrorEmailAddressPolicyEnabledNoRemoteMailbox", resourceCulture);
            }
        }
        
        internal static string ErrorEmailAddressPolicyEnabledNotSupported {
            get {
                return ResourceManager.GetString("ErrorEmailAddressPolicyEnabledNotSupported", resourceCulture);
            }
        }
        
        internal static string ErrorEmailNotSpecified {
            get {
                return ResourceManager.GetString("ErrorEmailNotSpecified", resourceCulture);
            }
        }
        
        internal static string ErrorEmptyArchiveFileAfterResolvingReferencesTemplate {
            get {
                return ResourceManager.GetString("ErrorEmptyArchiveFileAfterResolvingReferencesTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorEmptyExportFileAfterResolvingReferencesTemplate {
            get {
                return ResourceManager.GetString("ErrorEmptyExportFileAfterResolvingReferencesTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorEnableSendReportManagerNotManager {
            get {
                return ResourceManager.GetString("ErrorEnableSendReportManagerNotManager", resourceCulture);
            }
        }
        
        internal static string ErrorEnableUMFeatureExchange2007Template {
            get {
                return ResourceManager.GetString("ErrorEnableUMFeatureExchange2007Template", resourceCulture);
            }
        }
        
        internal static string ErrorEstablishRemotePowerShellTemplate {
            get {
                return ResourceManager.GetString("ErrorEstablishRemotePowerShellTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorExchangeApiManagerNotInit {
            get {
                return ResourceManager.GetString("ErrorExchangeApiManagerNotInit", resourceCulture);
            }
        }
        
        internal static string ErrorExchangeAPIUnavailable {
            get {
                return ResourceManager.GetString("ErrorExchangeAPIUnavailable", resourceCulture);
            }
        }
        
        internal static string ErrorExchangeConfigurationNotReady {
            get {
                return ResourceManager.GetString("ErrorExchangeConfigurationNotReady", resourceCulture);
            }
        }
        
        internal static string ErrorExchangeFeatureNotSupportedSnapinTemplate {
            get {
                return ResourceManager.GetString("ErrorExchangeFeatureNotSupportedSnapinTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorExchangeOnlineGroupNotCreatedYet {
            get {
                return ResourceManager.GetString("ErrorExchangeOnlineGroupNotCreatedYet", resourceCulture);
            }
        }
        
        internal static string ErrorExchangeOperationNotSupportedTemplate {
            get {
                return ResourceManager.GetString("ErrorExchangeOperationNotSupportedTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorExecuteExchangeOperationTemplate {
            get {
                return ResourceManager.GetString("ErrorExecuteExchangeOperationTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorExecuteOperationNoApi {
            get {
                return ResourceManager.GetString("ErrorExecuteOperationNoApi", resourceCulture);
            }
        }
        
        internal static string ErrorExpectedStartElement {
            get {
                return ResourceManager.GetString("ErrorExpectedStartElement", resourceCulture);
            }
        }
        
        internal static string ErrorExportMailbox {
            get {
                return ResourceManager.GetString("ErrorExportMailbox", resourceCulture);
            }
        }
        
        internal static string ErrorExtendingObjextsMergeTemplate {
            get {
                return ResourceManager.GetString("ErrorExtendingObjextsMergeTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorExtraPropertiesNotSetTemplate {
            get {
                return ResourceManager.GetString("ErrorExtraPropertiesNotSetTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorFailedToApplyAccessControlListToFileTemplate {
            get {
                return ResourceManager.GetString("ErrorFailedToApplyAccessControlListToFileTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorFailedToApplyAccessControlListToFollowingFilesTemplate {
            get {
                return ResourceManager.GetString("ErrorFailedToApplyAccessControlListToFollowingFilesTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorFailedToApplySecuritySettingsToDestinationDirectory {
            get {
                return ResourceManager.GetString("ErrorFailedToApplySecuritySettingsToDestinationDirectory", resourceCulture);
            }
        }
        
        internal static string ErrorFailedToDesignateAsDirectoryOwner {
            get {
                return ResourceManager.GetString("ErrorFailedToDesignateAsDirectoryOwner", resourceCulture);
            }
        }
        
        internal static string ErrorFailedToDesignateUserAccessPermission {
            get {
                return ResourceManager.GetString("ErrorFailedToDesignateUserAccessPermission", resourceCulture);
            }
        }
        
        internal static string ErrorFailedToDesignateUserAsDirectoryOwner {
            get {
                return ResourceManager.GetString("ErrorFailedToDesignateUserAsDirectoryOwner", resourceCulture);
            }
        }
        
        internal static string ErrorFailedToMoveFileTemplate {
            get {
                return ResourceManager.GetString("ErrorFailedToMoveFileTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorFailedToMoveFollowingFilesTemplate {
            get {
                return ResourceManager.GetString("ErrorFailedToMoveFollowingFilesTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorFastBindingNotSupported {
            get {
                return ResourceManager.GetString("ErrorFastBindingNotSupported", resourceCulture);
            }
        }
        
        internal static string ErrorFeatureNotSupportedTemplate {
            get {
                return ResourceManager.GetString("ErrorFeatureNotSupportedTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorFeatureNotSupportedVersionTemplate {
            get {
                return ResourceManager.GetString("ErrorFeatureNotSupportedVersionTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorFetcherForPagedSearchOnlyTemplate {
            get {
                return ResourceManager.GetString("ErrorFetcherForPagedSearchOnlyTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorFetchExchangeObjectsViaLdapTemplate {
            get {
                return ResourceManager.GetString("ErrorFetchExchangeObjectsViaLdapTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorFindExchangeServerWithEwsTemplate {
            get {
                return ResourceManager.GetString("ErrorFindExchangeServerWithEwsTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorGenerateEmailAddressesTemplate {
            get {
                return ResourceManager.GetString("ErrorGenerateEmailAddressesTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorGetAutomaticRepliesSettings {
            get {
                return ResourceManager.GetString("ErrorGetAutomaticRepliesSettings", resourceCulture);
            }
        }
        
        internal static string ErrorGetExchangeStorageDatabaseTemplate {
            get {
                return ResourceManager.GetString("ErrorGetExchangeStorageDatabaseTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorGetInfoAboutShareTemplate {
            get {
                return ResourceManager.GetString("ErrorGetInfoAboutShareTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorGetMailboxRights {
            get {
                return ResourceManager.GetString("ErrorGetMailboxRights", resourceCulture);
            }
        }
        
        internal static string ErrorGetMailboxUsage {
            get {
                return ResourceManager.GetString("ErrorGetMailboxUsage", resourceCulture);
            }
        }
        
        internal static string ErrorGetRecipientPropertyTemplate {
            get {
                return ResourceManager.GetString("ErrorGetRecipientPropertyTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorGetRidMasterTemplate {
            get {
                return ResourceManager.GetString("ErrorGetRidMasterTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorIncorrectPathTypeTemplate {
            get {
                return ResourceManager.GetString("ErrorIncorrectPathTypeTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorInitExchangeConfigurationCache {
            get {
                return ResourceManager.GetString("ErrorInitExchangeConfigurationCache", resourceCulture);
            }
        }
        
        internal static string ErrorInstallModuleTemplate {
            get {
                return ResourceManager.GetString("ErrorInstallModuleTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorInvalidAutodiscoverServiceResponse {
            get {
                return ResourceManager.GetString("ErrorInvalidAutodiscoverServiceResponse", resourceCulture);
            }
        }
        
        internal static string ErrorInvalidIteratorPosition {
            get {
                return ResourceManager.GetString("ErrorInvalidIteratorPosition", resourceCulture);
            }
        }
        
        internal static string ErrorInvalidReferenceInArchiveFileTemplate {
            get {
                return ResourceManager.GetString("ErrorInvalidReferenceInArchiveFileTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorInvalidReferenceInExportFileTemplate {
            get {
                return ResourceManager.GetString("ErrorInvalidReferenceInExportFileTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorInvalidReferencesInArchiveFileTemplate {
            get {
                return ResourceManager.GetString("ErrorInvalidReferencesInArchiveFileTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorInvalidReferencesInExportFileTemplate {
            get {
                return ResourceManager.GetString("ErrorInvalidReferencesInExportFileTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorInvalidScopeForASQ {
            get {
                return ResourceManager.GetString("ErrorInvalidScopeForASQ", resourceCulture);
            }
        }
        
        internal static string ErrorInvalidScopeForDirSyncSearch {
            get {
                return ResourceManager.GetString("ErrorInvalidScopeForDirSyncSearch", resourceCulture);
            }
        }

        internal static string ErrorItemWithIDNotFoundTemplate {
            get {
                return ResourceManager.GetString("ErrorItemWithIDNotFoundTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorIteratorForVlvSearch {
            get {
                return ResourceManager.GetString("ErrorIteratorForVlvSearch", resourceCulture);
            }
        }
        
        internal static string ErrorListGenerationIsNotCompleted {
            get {
                return ResourceManager.GetString("ErrorListGenerationIsNotCompleted", resourceCulture);
            }
        }
        
        internal static string ErrorLitigationHoldDurationNotSupported {
            get {
                return ResourceManager.GetString("ErrorLitigationHoldDurationNotSupported", resourceCulture);
            }
        }
        
        internal static string ErrorLogonSessionInvalid {
            get {
                return ResourceManager.GetString("ErrorLogonSessionInvalid", resourceCulture);
            }
        }
        
        internal static string ErrorMailboxArchiveInDatabaseTemplate {
            get {
                return ResourceManager.GetString("ErrorMailboxArchiveInDatabaseTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorMailboxDBInaccessible {
            get {
                return ResourceManager.GetString("ErrorMailboxDBInaccessible", resourceCulture);
            }
        }
        
        internal static string ErrorMailboxDBNotExist {
            get {
                return ResourceManager.GetString("ErrorMailboxDBNotExist", resourceCulture);
            }
        }
        
        internal static string ErrorMailboxDBNotSpecified {
            get {
                return ResourceManager.GetString("ErrorMailboxDBNotSpecified", resourceCulture);
            }
        }
        
        internal static string ErrorMailboxInDatabaseTemplate {
            get {
                return ResourceManager.GetString("ErrorMailboxInDatabaseTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorMailboxIsAlreadyInO365 {
            get {
                return ResourceManager.GetString("ErrorMailboxIsAlreadyInO365", resourceCulture);
            }
        }
        
        internal static string ErrorMailboxIsBeingExported {
            get {
                return ResourceManager.GetString("ErrorMailboxIsBeingExported", resourceCulture);
            }
        }
        
        internal static string ErrorMailboxIsBeingMoved {
            get {
                return ResourceManager.GetString("ErrorMailboxIsBeingMoved", resourceCulture);
            }
        }
        
        internal static string ErrorMailboxIsNotInO365 {
            get {
                return ResourceManager.GetString("ErrorMailboxIsNotInO365", resourceCulture);
            }
        }
        
        internal static string ErrorMailboxNotCreatedYet {
            get {
                return ResourceManager.GetString("ErrorMailboxNotCreatedYet", resourceCulture);
            }
        }
        
        internal static string ErrorMailParametersAreNotFetched {
            get {
                return ResourceManager.GetString("ErrorMailParametersAreNotFetched", resourceCulture);
            }
        }
        
        internal static string ErrorMailParametersType {
            get {
                return ResourceManager.GetString("ErrorMailParametersType", resourceCulture);
            }
        }
        
        internal static string ErrorMaximumRedirectionHopsExceeded {
            get {
                return ResourceManager.GetString("ErrorMaximumRedirectionHopsExceeded", resourceCulture);
            }
        }
        
        internal static string ErrorMbxNotCreatedEmailWillBeSentLater {
            get {
                return ResourceManager.GetString("ErrorMbxNotCreatedEmailWillBeSentLater", resourceCulture);
            }
        }
        
        internal static string ErrorMeetingCancelationNotSupported {
            get {
                return ResourceManager.GetString("ErrorMeetingCancelationNotSupported", resourceCulture);
            }
        }
        
        internal static string ErrorMembershipRulesAreNotSpecified {
            get {
                return ResourceManager.GetString("ErrorMembershipRulesAreNotSpecified", resourceCulture);
            }
        }
        
        internal static string ErrorMessageModerationNotSupportedByExchange2007 {
            get {
                return ResourceManager.GetString("ErrorMessageModerationNotSupportedByExchange2007", resourceCulture);
            }
        }
        
        internal static string ErrorMethodCanNotBeUsedCacheTurnedOff {
            get {
                return ResourceManager.GetString("ErrorMethodCanNotBeUsedCacheTurnedOff", resourceCulture);
            }
        }
        
        internal static string ErrorMobileNotSpecifiedForObjectTemplate {
            get {
                return ResourceManager.GetString("ErrorMobileNotSpecifiedForObjectTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorModifyAutoReplySettingsTemplate {
            get {
                return ResourceManager.GetString("ErrorModifyAutoReplySettingsTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorModifyCalendarPermissionsViaAdsi {
            get {
                return ResourceManager.GetString("ErrorModifyCalendarPermissionsViaAdsi", resourceCulture);
            }
        }
        
        internal static string ErrorModifyCalendarSettingsViaAdsi {
            get {
                return ResourceManager.GetString("ErrorModifyCalendarSettingsViaAdsi", resourceCulture);
            }
        }
        
        internal static string ErrorModifyExchangeParameterTemplate {
            get {
                return ResourceManager.GetString("ErrorModifyExchangeParameterTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorModifyExchangePropExtendSchemaTemplate {
            get {
                return ResourceManager.GetString("ErrorModifyExchangePropExtendSchemaTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorModifyLegacyParamsTemplate {
            get {
                return ResourceManager.GetString("ErrorModifyLegacyParamsTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorModifyMailboxRightsTemplate {
            get {
                return ResourceManager.GetString("ErrorModifyMailboxRightsTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorModifyMessageModerationVersionTemplate {
            get {
                return ResourceManager.GetString("ErrorModifyMessageModerationVersionTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorModifyParameterVersionTemplate {
            get {
                return ResourceManager.GetString("ErrorModifyParameterVersionTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorModifyPropertyIncorrectAction {
            get {
                return ResourceManager.GetString("ErrorModifyPropertyIncorrectAction", resourceCulture);
            }
        }
        
        internal static string ErrorModifyPropertyNoAction {
            get {
                return ResourceManager.GetString("ErrorModifyPropertyNoAction", resourceCulture);
            }
        }
        
        internal static string ErrorModifySecurityDescriptorAdsi {
            get {
                return ResourceManager.GetString("ErrorModifySecurityDescriptorAdsi", resourceCulture);
            }
        }
        
        internal static string ErrorModifyUMParametersFeatureNotEnabled {
            get {
                return ResourceManager.GetString("ErrorModifyUMParametersFeatureNotEnabled", resourceCulture);
            }
        }
        
        internal static string ErrorMoveMailboxIsSupportedForExchange2010SP1 {
            get {
                return ResourceManager.GetString("ErrorMoveMailboxIsSupportedForExchange2010SP1", resourceCulture);
            }
        }
        
        internal static string ErrorNoClientContext {
            get {
                return ResourceManager.GetString("ErrorNoClientContext", resourceCulture);
            }
        }
        
        internal static string ErrorNoColumnsSpecified {
            get {
                return ResourceManager.GetString("ErrorNoColumnsSpecified", resourceCulture);
            }
        }
        
        internal static string ErrorNoExchangeServerRemotePowerShell {
            get {
                return ResourceManager.GetString("ErrorNoExchangeServerRemotePowerShell", resourceCulture);
            }
        }
        
        internal static string ErrorNoMechanismChangePwdTemplate {
            get {
                return ResourceManager.GetString("ErrorNoMechanismChangePwdTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorNoMechanismResetPwdTemplate {
            get {
                return ResourceManager.GetString("ErrorNoMechanismResetPwdTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorNoNewValueSpecified {
            get {
                return ResourceManager.GetString("ErrorNoNewValueSpecified", resourceCulture);
            }
        }
        
        internal static string ErrorNoPrimaryArchiveTargetDatabase {
            get {
                return ResourceManager.GetString("ErrorNoPrimaryArchiveTargetDatabase", resourceCulture);
            }
        }
        
        internal static string ErrorNoPrimarySmtpAddress {
            get {
                return ResourceManager.GetString("ErrorNoPrimarySmtpAddress", resourceCulture);
            }
        }
        
        internal static string ErrorNotExchangeServerFoundTemplate {
            get {
                return ResourceManager.GetString("ErrorNotExchangeServerFoundTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorNotExchangeServerTemplate {
            get {
                return ResourceManager.GetString("ErrorNotExchangeServerTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorNoTmpModuleFound {
            get {
                return ResourceManager.GetString("ErrorNoTmpModuleFound", resourceCulture);
            }
        }
        
        internal static string ErrorNotParamsForEnableUMFeature {
            get {
                return ResourceManager.GetString("ErrorNotParamsForEnableUMFeature", resourceCulture);
            }
        }
        
        internal static string ErrorNotValieUMPolicyTemplate {
            get {
                return ResourceManager.GetString("ErrorNotValieUMPolicyTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorNoValuesForModification {
            get {
                return ResourceManager.GetString("ErrorNoValuesForModification", resourceCulture);
            }
        }
        
        internal static string ErrorO365ExchangeOrganizationNotFoundTemplate {
            get {
                return ResourceManager.GetString("ErrorO365ExchangeOrganizationNotFoundTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorObjectCanNotMovedRootTemplate {
            get {
                return ResourceManager.GetString("ErrorObjectCanNotMovedRootTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorObjectClassSpecifiedTwiceTemplate {
            get {
                return ResourceManager.GetString("ErrorObjectClassSpecifiedTwiceTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorObjectDoesntExist {
            get {
                return ResourceManager.GetString("ErrorObjectDoesntExist", resourceCulture);
            }
        }
        
        internal static string ErrorObjectDomainNotUpdateTemplate {
            get {
                return ResourceManager.GetString("ErrorObjectDomainNotUpdateTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorObjectForPropertyForestTemplate {
            get {
                return ResourceManager.GetString("ErrorObjectForPropertyForestTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorObjectIsNotCreatedTemplate {
            get {
                return ResourceManager.GetString("ErrorObjectIsNotCreatedTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorObjectIsUnboundTemplate {
            get {
                return ResourceManager.GetString("ErrorObjectIsUnboundTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorObjectNotContainerTemplate {
            get {
                return ResourceManager.GetString("ErrorObjectNotContainerTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorObjectNotDeletedTemplate {
            get {
                return ResourceManager.GetString("ErrorObjectNotDeletedTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorObjectNotExistTemplate {
            get {
                return ResourceManager.GetString("ErrorObjectNotExistTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorObjectsForPropertyForestTemplate {
            get {
                return ResourceManager.GetString("ErrorObjectsForPropertyForestTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorObjectTypeIsNotSupported {
            get {
                return ResourceManager.GetString("ErrorObjectTypeIsNotSupported", resourceCulture);
            }
        }
        
        internal static string ErrorObjIsNotO365RecipientTemplate {
            get {
                return ResourceManager.GetString("ErrorObjIsNotO365RecipientTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorOpenPowerShellTraceFileTemplate {
            get {
                return ResourceManager.GetString("ErrorOpenPowerShellTraceFileTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorOperationNotSupportedExchangeOnline {
            get {
                return ResourceManager.GetString("ErrorOperationNotSupportedExchangeOnline", resourceCulture);
            }
        }
        
        internal static string ErrorOperationNotSupportedForExchange2007 {
            get {
                return ResourceManager.GetString("ErrorOperationNotSupportedForExchange2007", resourceCulture);
            }
        }
        
        internal static string ErrorOperationNotSupportedForExchange2007Mailboxes {
            get {
                return ResourceManager.GetString("ErrorOperationNotSupportedForExchange2007Mailboxes", resourceCulture);
            }
        }
        
        internal static string ErrorOperationNotSupportedPublicFolderMbxs {
            get {
                return ResourceManager.GetString("ErrorOperationNotSupportedPublicFolderMbxs", resourceCulture);
            }
        }
        
        internal static string ErrorOperationSupportedStartingExchange2019 {
            get {
                return ResourceManager.GetString("ErrorOperationSupportedStartingExchange2019", resourceCulture);
            }
        }
        
        internal static string ErrorOptionNoRemoteMailbox {
            get {
                return ResourceManager.GetString("ErrorOptionNoRemoteMailbox", resourceCulture);
            }
        }

        internal static string ErrorOptionReadonlyTemplate {
            get {
                return ResourceManager.GetString("ErrorOptionReadonlyTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorPageAndVlvSearchParametersSpecified {
            get {
                return ResourceManager.GetString("ErrorPageAndVlvSearchParametersSpecified", resourceCulture);
            }
        }
        
        internal static string ErrorPageNonPipelinedSearchNotSupported {
            get {
                return ResourceManager.GetString("ErrorPageNonPipelinedSearchNotSupported", resourceCulture);
            }
        }
        
        internal static string ErrorParameterMustBeNullObjCreated {
            get {
                return ResourceManager.GetString("ErrorParameterMustBeNullObjCreated", resourceCulture);
            }
        }
        
        internal static string ErrorParameterNotSupportedExchange2007Template {
            get {
                return ResourceManager.GetString("ErrorParameterNotSupportedExchange2007Template", resourceCulture);
            }
        }
        
        internal static string ErrorParamNotSupportedForM365GroupsTemplate {
            get {
                return ResourceManager.GetString("ErrorParamNotSupportedForM365GroupsTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorPasswordInvalid {
            get {
                return ResourceManager.GetString("ErrorPasswordInvalid", resourceCulture);
            }
        }
        
        internal static string ErrorPasswordWasNotSetTemplate {
            get {
                return ResourceManager.GetString("ErrorPasswordWasNotSetTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorPipelinedObjectWithoutClientContext {
            get {
                return ResourceManager.GetString("ErrorPipelinedObjectWithoutClientContext", resourceCulture);
            }
        }
        
        internal static string ErrorPipelinedSearcherWithoutClientContext {
            get {
                return ResourceManager.GetString("ErrorPipelinedSearcherWithoutClientContext", resourceCulture);
            }
        }
        
        internal static string ErrorPropertiesCanNotBeReadTemplate {
            get {
                return ResourceManager.GetString("ErrorPropertiesCanNotBeReadTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorPropertyAdsTypeIncorrectTwoTypesTemplate {
            get {
                return ResourceManager.GetString("ErrorPropertyAdsTypeIncorrectTwoTypesTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorPropertyAdsTypeIsNotExpectedTypesTemplate {
            get {
                return ResourceManager.GetString("ErrorPropertyAdsTypeIsNotExpectedTypesTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorPropertyCanNotBeUsedCacheTurnedOff {
            get {
                return ResourceManager.GetString("ErrorPropertyCanNotBeUsedCacheTurnedOff", resourceCulture);
            }
        }
        
        internal static string ErrorPropertyIsReadOnlyTemplate {
            get {
                return ResourceManager.GetString("ErrorPropertyIsReadOnlyTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorPropertyWasNotSetTemplate {
            get {
                return ResourceManager.GetString("ErrorPropertyWasNotSetTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorProtectedFromDeletion {
            get {
                return ResourceManager.GetString("ErrorProtectedFromDeletion", resourceCulture);
            }
        }
        
        internal static string ErrorProtectFromDeletion {
            get {
                return ResourceManager.GetString("ErrorProtectFromDeletion", resourceCulture);
            }
        }
        
        internal static string ErrorProxyAddressConflictTemplate {
            get {
                return ResourceManager.GetString("ErrorProxyAddressConflictTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorProxyAddressIsUsedTemplate {
            get {
                return ResourceManager.GetString("ErrorProxyAddressIsUsedTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorRaiseDomainLevelServerDownTemplate {
            get {
                return ResourceManager.GetString("ErrorRaiseDomainLevelServerDownTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorRaiseForestLevelDomainNotManagedTemplate {
            get {
                return ResourceManager.GetString("ErrorRaiseForestLevelDomainNotManagedTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorRaiseForestLevelServerDownTemplate {
            get {
                return ResourceManager.GetString("ErrorRaiseForestLevelServerDownTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorReadCalendarPermissions {
            get {
                return ResourceManager.GetString("ErrorReadCalendarPermissions", resourceCulture);
            }
        }
        
        internal static string ErrorReadCalendarSettings {
            get {
                return ResourceManager.GetString("ErrorReadCalendarSettings", resourceCulture);
            }
        }
        
        internal static string ErrorReadSendAsParameter {
            get {
                return ResourceManager.GetString("ErrorReadSendAsParameter", resourceCulture);
            }
        }
        
        internal static string ErrorRecipientAcceptRejectTemplate {
            get {
                return ResourceManager.GetString("ErrorRecipientAcceptRejectTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorRecipientNeitherMailboxNorEmail {
            get {
                return ResourceManager.GetString("ErrorRecipientNeitherMailboxNorEmail", resourceCulture);
            }
        }
        
        internal static string ErrorReloadExchangeConfigCache {
            get {
                return ResourceManager.GetString("ErrorReloadExchangeConfigCache", resourceCulture);
            }
        }
        
        internal static string ErrorResetPwdLockedAccount {
            get {
                return ResourceManager.GetString("ErrorResetPwdLockedAccount", resourceCulture);
            }
        }
        
        internal static string ErrorResetUMPinNotSupportedByAdsi {
            get {
                return ResourceManager.GetString("ErrorResetUMPinNotSupportedByAdsi", resourceCulture);
            }
        }
        
        internal static string ErrorResolveFlatDomainNameTemplate {
            get {
                return ResourceManager.GetString("ErrorResolveFlatDomainNameTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorRestoreBuiltInObjSameId {
            get {
                return ResourceManager.GetString("ErrorRestoreBuiltInObjSameId", resourceCulture);
            }
        }
        
        internal static string ErrorReturnSearchReferences {
            get {
                return ResourceManager.GetString("ErrorReturnSearchReferences", resourceCulture);
            }
        }
        
        internal static string ErrorReturnSearchReferral {
            get {
                return ResourceManager.GetString("ErrorReturnSearchReferral", resourceCulture);
            }
        }
        
        internal static string ErrorSearchAdsPathServerless {
            get {
                return ResourceManager.GetString("ErrorSearchAdsPathServerless", resourceCulture);
            }
        }
        
        internal static string ErrorSearchAdsPathTypeInvalidTemplate {
            get {
                return ResourceManager.GetString("ErrorSearchAdsPathTypeInvalidTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorSearchBaseObjectNotSpecified {
            get {
                return ResourceManager.GetString("ErrorSearchBaseObjectNotSpecified", resourceCulture);
            }
        }
        
        internal static string ErrorSearchHandlerInvalid {
            get {
                return ResourceManager.GetString("ErrorSearchHandlerInvalid", resourceCulture);
            }
        }
        
        internal static string ErrorSearchResultWithoutGuidTemplate {
            get {
                return ResourceManager.GetString("ErrorSearchResultWithoutGuidTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorServiceAccountNotAllowedEnableLyncTemplate {
            get {
                return ResourceManager.GetString("ErrorServiceAccountNotAllowedEnableLyncTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorSetCustomPropertiesTemplate {
            get {
                return ResourceManager.GetString("ErrorSetCustomPropertiesTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorSetNewPassword {
            get {
                return ResourceManager.GetString("ErrorSetNewPassword", resourceCulture);
            }
        }
        
        internal static string ErrorSortExchangeServersTemplate {
            get {
                return ResourceManager.GetString("ErrorSortExchangeServersTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorSortKeyNotSpecifiedForVlvSearch {
            get {
                return ResourceManager.GetString("ErrorSortKeyNotSpecifiedForVlvSearch", resourceCulture);
            }
        }
        
        internal static string ErrorSortPropertyIsNotSpecified {
            get {
                return ResourceManager.GetString("ErrorSortPropertyIsNotSpecified", resourceCulture);
            }
        }
        
        internal static string ErrorStampExchangeOnlinePropertiesTemplate {
            get {
                return ResourceManager.GetString("ErrorStampExchangeOnlinePropertiesTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorSubtreeValidForAllDomainsSearch {
            get {
                return ResourceManager.GetString("ErrorSubtreeValidForAllDomainsSearch", resourceCulture);
            }
        }
        
        internal static string ErrorSyncSendAsPermissionTemplate {
            get {
                return ResourceManager.GetString("ErrorSyncSendAsPermissionTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorTombstoneSearchNotSupported {
            get {
                return ResourceManager.GetString("ErrorTombstoneSearchNotSupported", resourceCulture);
            }
        }
        
        internal static string ErrorTypeIsAbstractTemplate {
            get {
                return ResourceManager.GetString("ErrorTypeIsAbstractTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorTypeMustHaveConstructorTemplate {
            get {
                return ResourceManager.GetString("ErrorTypeMustHaveConstructorTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorUMPolicyNotInDialPlanTemplate {
            get {
                return ResourceManager.GetString("ErrorUMPolicyNotInDialPlanTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorUnexpectedElementType {
            get {
                return ResourceManager.GetString("ErrorUnexpectedElementType", resourceCulture);
            }
        }
        
        internal static string ErrorUnexpectedEndOfXmlDocument {
            get {
                return ResourceManager.GetString("ErrorUnexpectedEndOfXmlDocument", resourceCulture);
            }
        }
        
        internal static string ErrorUnexpectedXmlElement {
            get {
                return ResourceManager.GetString("ErrorUnexpectedXmlElement", resourceCulture);
            }
        }
        
        internal static string ErrorUnknownBuiltinObjectGuidTemplate {
            get {
                return ResourceManager.GetString("ErrorUnknownBuiltinObjectGuidTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorUnprotectFromDeletion {
            get {
                return ResourceManager.GetString("ErrorUnprotectFromDeletion", resourceCulture);
            }
        }
        
        internal static string ErrorUpdatePartitionCache {
            get {
                return ResourceManager.GetString("ErrorUpdatePartitionCache", resourceCulture);
            }
        }
        
        internal static string ErrorUpdateScheduleIsNotDefined {
            get {
                return ResourceManager.GetString("ErrorUpdateScheduleIsNotDefined", resourceCulture);
            }
        }
        
        internal static string ErrorUserDoesNotHaveArchiveMailbox {
            get {
                return ResourceManager.GetString("ErrorUserDoesNotHaveArchiveMailbox", resourceCulture);
            }
        }
        
        internal static string ErrorUserNotAllowedExecuteExportPSCmdletTemplate {
            get {
                return ResourceManager.GetString("ErrorUserNotAllowedExecuteExportPSCmdletTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorUserNotAllowedExecutePSCmdletTemplate {
            get {
                return ResourceManager.GetString("ErrorUserNotAllowedExecutePSCmdletTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorUserNotAuthErrorTemplate {
            get {
                return ResourceManager.GetString("ErrorUserNotAuthErrorTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorUserNotMailEnabledAccountOrNotExist {
            get {
                return ResourceManager.GetString("ErrorUserNotMailEnabledAccountOrNotExist", resourceCulture);
            }
        }
        
        internal static string ErrorVlvSearchNotSupported {
            get {
                return ResourceManager.GetString("ErrorVlvSearchNotSupported", resourceCulture);
            }
        }
        
        internal static string ErrorVlvVirtualRootSearchIsNotSupported {
            get {
                return ResourceManager.GetString("ErrorVlvVirtualRootSearchIsNotSupported", resourceCulture);
            }
        }
        
        internal static string ErrorWellKnownContainerMovedTemplate {
            get {
                return ResourceManager.GetString("ErrorWellKnownContainerMovedTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorWellKnownContainerRemoveTemplate {
            get {
                return ResourceManager.GetString("ErrorWellKnownContainerRemoveTemplate", resourceCulture);
            }
        }
        
        internal static string ExchangeOperationOrganizationTemplate {
            get {
                return ResourceManager.GetString("ExchangeOperationOrganizationTemplate", resourceCulture);
            }
        }
        
        internal static string ExchangePSTraceConnectToExchangeOnlineTemplate {
            get {
                return ResourceManager.GetString("ExchangePSTraceConnectToExchangeOnlineTemplate", resourceCulture);
            }
        }
        
        internal static string ExchangePSTraceErrorTemplate {
            get {
                return ResourceManager.GetString("ExchangePSTraceErrorTemplate", resourceCulture);
            }
        }
        
        internal static string ExchangePSTraceSelectingServerTemplate {
            get {
                return ResourceManager.GetString("ExchangePSTraceSelectingServerTemplate", resourceCulture);
            }
        }
        
        internal static string ExchangePSTraceServerConnectedTemplate {
            get {
                return ResourceManager.GetString("ExchangePSTraceServerConnectedTemplate", resourceCulture);
            }
        }
        
        internal static string ExchangePSTraceSucceed {
            get {
                return ResourceManager.GetString("ExchangePSTraceSucceed", resourceCulture);
            }
        }
        
        internal static string ExportOperationEnqueuedFollowingOperationsExecutedLater {
            get {
                return ResourceManager.GetString("ExportOperationEnqueuedFollowingOperationsExecutedLater", resourceCulture);
            }
        }
        
        internal static string FailedToGetParentSecurityDescriptor {
            get {
                return ResourceManager.GetString("FailedToGetParentSecurityDescriptor", resourceCulture);
            }
        }
        
        internal static string FailedToGetSecurityDescriptor {
            get {
                return ResourceManager.GetString("FailedToGetSecurityDescriptor", resourceCulture);
            }
        }
        
        internal static string FailedToUpdatePropertyValueTemplate {
            get {
                return ResourceManager.GetString("FailedToUpdatePropertyValueTemplate", resourceCulture);
            }
        }
        
        internal static string GetActiveSyncMailboxPolicies {
            get {
                return ResourceManager.GetString("GetActiveSyncMailboxPolicies", resourceCulture);
            }
        }
        
        internal static string GetAddressBookPolicies {
            get {
                return ResourceManager.GetString("GetAddressBookPolicies", resourceCulture);
            }
        }
        
        internal static string GetExchangeExpansionServers {
            get {
                return ResourceManager.GetString("GetExchangeExpansionServers", resourceCulture);
            }
        }
        
        internal static string GetExchangeHybridConfigurationOpName {
            get {
                return ResourceManager.GetString("GetExchangeHybridConfigurationOpName", resourceCulture);
            }
        }
        
        internal static string GetExchangeRoleAssignmentPolicies {
            get {
                return ResourceManager.GetString("GetExchangeRoleAssignmentPolicies", resourceCulture);
            }
        }
        
        internal static string GetExchangeUMDialPlans {
            get {
                return ResourceManager.GetString("GetExchangeUMDialPlans", resourceCulture);
            }
        }
        
        internal static string GetManagedFolderMailboxPolicies {
            get {
                return ResourceManager.GetString("GetManagedFolderMailboxPolicies", resourceCulture);
            }
        }
        
        internal static string GetOwaPolicies {
            get {
                return ResourceManager.GetString("GetOwaPolicies", resourceCulture);
            }
        }
        
        internal static string GetRetentionPolicies {
            get {
                return ResourceManager.GetString("GetRetentionPolicies", resourceCulture);
            }
        }
        
        internal static string GetSharingPolicies {
            get {
                return ResourceManager.GetString("GetSharingPolicies", resourceCulture);
            }
        }
        
        internal static string GetUMMailboxPolicies {
            get {
                return ResourceManager.GetString("GetUMMailboxPolicies", resourceCulture);
            }
        }
        
        internal static string GroupIsNotInAzureADTenantTemplate {
            get {
                return ResourceManager.GetString("GroupIsNotInAzureADTenantTemplate", resourceCulture);
            }
        }
        
        internal static string Identity {
            get {
                return ResourceManager.GetString("Identity", resourceCulture);
            }
        }
        
        internal static string InfoExtendingObjectsMergedTemplate {
            get {
                return ResourceManager.GetString("InfoExtendingObjectsMergedTemplate", resourceCulture);
            }
        }
        
        internal static string NotSupportedAdsPathType {
            get {
                return ResourceManager.GetString("NotSupportedAdsPathType", resourceCulture);
            }
        }
        
        internal static string ObjectDoNotHaveAttributeTemplate {
            get {
                return ResourceManager.GetString("ObjectDoNotHaveAttributeTemplate", resourceCulture);
            }
        }
        
        internal static string ObjectIsNotInAzureADTenantTemplate {
            get {
                return ResourceManager.GetString("ObjectIsNotInAzureADTenantTemplate", resourceCulture);
            }
        }
        
        internal static string RuleBased {
            get {
                return ResourceManager.GetString("RuleBased", resourceCulture);
            }
        }
        
        internal static string SeeAdaxesEventLogForOtherServerErrors {
            get {
                return ResourceManager.GetString("SeeAdaxesEventLogForOtherServerErrors", resourceCulture);
            }
        }
        
        internal static string UdnCannotBeEnabledWithoutUis {
            get {
                return ResourceManager.GetString("UdnCannotBeEnabledWithoutUis", resourceCulture);
            }
        }
        
        internal static string UisCannotBeDisabledWithoutUdn {
            get {
                return ResourceManager.GetString("UisCannotBeDisabledWithoutUdn", resourceCulture);
            }
        }
        
        internal static string UserCanNotLoginTemplate {
            get {
                return ResourceManager.GetString("UserCanNotLoginTemplate", resourceCulture);
            }
        }
        
        internal static string UserIsNotInAzureADTenantTemplate {
            get {
                return ResourceManager.GetString("UserIsNotInAzureADTenantTemplate", resourceCulture);
            }
        }
        
        internal static string ValueRefsResolvedToInvalidDateTemplate {
            get {
                return ResourceManager.GetString("ValueRefsResolvedToInvalidDateTemplate", resourceCulture);
            }
        }
        
        internal static string WarnFailedArchiveFileTemplate {
            get {
                return ResourceManager.GetString("WarnFailedArchiveFileTemplate", resourceCulture);
            }
        }
        
        internal static string WarnFailedArchiveFolderTemplate {
            get {
                return ResourceManager.GetString("WarnFailedArchiveFolderTemplate", resourceCulture);
            }
        }
        
        internal static string WarningGetAttributeDCTemplate {
            get {
                return ResourceManager.GetString("WarningGetAttributeDCTemplate", resourceCulture);
            }
        }
        
        internal static string WarningIntValueRangeTemplate {
            get {
                return ResourceManager.GetString("WarningIntValueRangeTemplate", resourceCulture);
            }
        }
        
        internal static string WarningInvalidValueRefInCustomDescriptionTemplate {
            get {
                return ResourceManager.GetString("WarningInvalidValueRefInCustomDescriptionTemplate", resourceCulture);
            }
        }
        
        internal static string WarningInvalidValueRefsInCustomDescriptionTemplate {
            get {
                return ResourceManager.GetString("WarningInvalidValueRefsInCustomDescriptionTemplate", resourceCulture);
            }
        }
        
        internal static string WarningModifyPropsInO365DisableArchive {
            get {
                return ResourceManager.GetString("WarningModifyPropsInO365DisableArchive", resourceCulture);
            }
        }
        
        internal static string WarningModifyPropsInO365EnableArchive {
            get {
                return ResourceManager.GetString("WarningModifyPropsInO365EnableArchive", resourceCulture);
            }
        }
        
        internal static string WarningModifyPropsInO365Template {
            get {
                return ResourceManager.GetString("WarningModifyPropsInO365Template", resourceCulture);
            }
        }
        
        internal static string WarningMultipleSmtpAddresses {
            get {
                return ResourceManager.GetString("WarningMultipleSmtpAddresses", resourceCulture);
            }
        }
        
        internal static string WarningNewMailboxOwnerNotSpecified {
            get {
                return ResourceManager.GetString("WarningNewMailboxOwnerNotSpecified", resourceCulture);
            }
        }
        
        internal static string WarningNoPrimarySmtpAddress {
            get {
                return ResourceManager.GetString("WarningNoPrimarySmtpAddress", resourceCulture);
            }
        }
        
        internal static string WarningPrimarySmtpAddressNotValidTemplate {
            get {
                return ResourceManager.GetString("WarningPrimarySmtpAddressNotValidTemplate", resourceCulture);
            }
        }
        
        internal static string WarningPropertiesAreNotInSchemaTemplate {
            get {
                return ResourceManager.GetString("WarningPropertiesAreNotInSchemaTemplate", resourceCulture);
            }
        }
        
        internal static string WarningPropertiesSystemOnlyTemplate {
            get {
                return ResourceManager.GetString("WarningPropertiesSystemOnlyTemplate", resourceCulture);
            }
        }
        
        internal static string WarningPropertyGreaterAnotherTemplate {
            get {
                return ResourceManager.GetString("WarningPropertyGreaterAnotherTemplate", resourceCulture);
            }
        }
        
        internal static string WarningPropertyIsNotInSchemaTemplate {
            get {
                return ResourceManager.GetString("WarningPropertyIsNotInSchemaTemplate", resourceCulture);
            }
        }
        
        internal static string WarningPropertySystemOnlyTemplate {
            get {
                return ResourceManager.GetString("WarningPropertySystemOnlyTemplate", resourceCulture);
            }
        }
        
        internal static string WarningValueCannotBeNegativeTemplate {
            get {
                return ResourceManager.GetString("WarningValueCannotBeNegativeTemplate", resourceCulture);
            }
        }
    }
}
