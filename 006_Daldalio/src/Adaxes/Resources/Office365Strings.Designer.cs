namespace Daldalio.Adaxes.Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Office365Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Office365Strings() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Daldalio.Adaxes.Resources.Office365Strings", typeof(Office365Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string ErrorAccountIsDisabled {
            get {
                return ResourceManager.GetString("ErrorAccountIsDisabled", resourceCulture);
            }
        }
        
        internal static string ErrorAccountIsLocked {
            get {
                return ResourceManager.GetString("ErrorAccountIsLocked", resourceCulture);
            }
        }
        
        internal static string ErrorAccountIsNotMemberAdminRoles {
            get {
                return ResourceManager.GetString("ErrorAccountIsNotMemberAdminRoles", resourceCulture);
            }
        }
        
        internal static string ErrorAccountNotBelongTenant {
            get {
                return ResourceManager.GetString("ErrorAccountNotBelongTenant", resourceCulture);
            }
        }
        
        internal static string ErrorAssignLicenseWithConflictingServicesTemplate {
            get {
                return ResourceManager.GetString("ErrorAssignLicenseWithConflictingServicesTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorAssignLicenseWithoutRequiredServicesTemplate {
            get {
                return ResourceManager.GetString("ErrorAssignLicenseWithoutRequiredServicesTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorAssignLicenseWithoutRequiredServiceTemplate {
            get {
                return ResourceManager.GetString("ErrorAssignLicenseWithoutRequiredServiceTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorAssignLicenseWithSameServiceTemplate {
            get {
                return ResourceManager.GetString("ErrorAssignLicenseWithSameServiceTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorAssignRevokeLicensePlanDisabledTemplate {
            get {
                return ResourceManager.GetString("ErrorAssignRevokeLicensePlanDisabledTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorAssignRevokeLicensePlanNotAvailableTemplate {
            get {
                return ResourceManager.GetString("ErrorAssignRevokeLicensePlanNotAvailableTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorChangeO365LicensesTemplate {
            get {
                return ResourceManager.GetString("ErrorChangeO365LicensesTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorConnectOffice365Template {
            get {
                return ResourceManager.GetString("ErrorConnectOffice365Template", resourceCulture);
            }
        }
        
        internal static string ErrorCreateO365AccountTemplate {
            get {
                return ResourceManager.GetString("ErrorCreateO365AccountTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorCreateOffice365Container {
            get {
                return ResourceManager.GetString("ErrorCreateOffice365Container", resourceCulture);
            }
        }
        
        internal static string ErrorDisableRemoteMailboxTemplate {
            get {
                return ResourceManager.GetString("ErrorDisableRemoteMailboxTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorEnableRemoteMailboxTemplate {
            get {
                return ResourceManager.GetString("ErrorEnableRemoteMailboxTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorLoadTenantNoCompanyInfo {
            get {
                return ResourceManager.GetString("ErrorLoadTenantNoCompanyInfo", resourceCulture);
            }
        }
        
        internal static string ErrorModifyO365AccountTemplate {
            get {
                return ResourceManager.GetString("ErrorModifyO365AccountTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorNoCredentialForTenant {
            get {
                return ResourceManager.GetString("ErrorNoCredentialForTenant", resourceCulture);
            }
        }
        
        internal static string ErrorNoCredentialForTenantTemplate {
            get {
                return ResourceManager.GetString("ErrorNoCredentialForTenantTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorNoCredentialsForAssociatedTenantTemplate {
            get {
                return ResourceManager.GetString("ErrorNoCredentialsForAssociatedTenantTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorNoTenantAssociatedWithUser {
            get {
                return ResourceManager.GetString("ErrorNoTenantAssociatedWithUser", resourceCulture);
            }
        }
        
        internal static string ErrorPropertyHasInvalidCharsTemplate {
            get {
                return ResourceManager.GetString("ErrorPropertyHasInvalidCharsTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorPwdExpired {
            get {
                return ResourceManager.GetString("ErrorPwdExpired", resourceCulture);
            }
        }
        
        internal static string ErrorRefreshO365TenantCache {
            get {
                return ResourceManager.GetString("ErrorRefreshO365TenantCache", resourceCulture);
            }
        }
        
        internal static string ErrorResetPasswordTemplate {
            get {
                return ResourceManager.GetString("ErrorResetPasswordTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorRevokeLicenseWithRequiredServiceTemplate {
            get {
                return ResourceManager.GetString("ErrorRevokeLicenseWithRequiredServiceTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorSaveImmutableIDTemplate {
            get {
                return ResourceManager.GetString("ErrorSaveImmutableIDTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorSaveTaskTemplate {
            get {
                return ResourceManager.GetString("ErrorSaveTaskTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorSendTempPasswordNotificationTemplate {
            get {
                return ResourceManager.GetString("ErrorSendTempPasswordNotificationTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorUpdateTenantDataTemplate {
            get {
                return ResourceManager.GetString("ErrorUpdateTenantDataTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorUpdateTenantInfoTemplate {
            get {
                return ResourceManager.GetString("ErrorUpdateTenantInfoTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorUseAccountWithMfaTemplate {
            get {
                return ResourceManager.GetString("ErrorUseAccountWithMfaTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorUserBelongToManagedTenantTemplate {
            get {
                return ResourceManager.GetString("ErrorUserBelongToManagedTenantTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorUsernameFormat {
            get {
                return ResourceManager.GetString("ErrorUsernameFormat", resourceCulture);
            }
        }
        
        internal static string ErrorUsernameOrPwdIncorrect {
            get {
                return ResourceManager.GetString("ErrorUsernameOrPwdIncorrect", resourceCulture);
            }
        }
        
        internal static string ErrorWillAssignLicenseWithoutRequiredServiceTemplate {
            get {
                return ResourceManager.GetString("ErrorWillAssignLicenseWithoutRequiredServiceTemplate", resourceCulture);
            }
        }
        
        internal static string ExchangeStampTaskAbordedTemplate {
            get {
                return ResourceManager.GetString("ExchangeStampTaskAbordedTemplate", resourceCulture);
            }
        }
        
        internal static string ExchangeStampTaskFinishedTemplate {
            get {
                return ResourceManager.GetString("ExchangeStampTaskFinishedTemplate", resourceCulture);
            }
        }
        
        internal static string ExchangeStampTaskStartedTemplate {
            get {
                return ResourceManager.GetString("ExchangeStampTaskStartedTemplate", resourceCulture);
            }
        }
        
        internal static string TaskFinishedTemplate {
            get {
                return ResourceManager.GetString("TaskFinishedTemplate", resourceCulture);
            }
        }
        
        internal static string TaskStartedTemplate {
            get {
                return ResourceManager.GetString("TaskStartedTemplate", resourceCulture);
            }
        }
        
        internal static string TempPasswordWasSetTemplate {
            get {
                return ResourceManager.GetString("TempPasswordWasSetTemplate", resourceCulture);
            }
        }
        
        internal static string TempPwdNotificationSubject {
            get {
                return ResourceManager.GetString("TempPwdNotificationSubject", resourceCulture);
            }
        }
        
        internal static string TempPwdNotificationText {
            get {
                return ResourceManager.GetString("TempPwdNotificationText", resourceCulture);
            }
        }
        
        internal static string WarningGenerateRemoteRoutingAddrTemplate {
            get {
                return ResourceManager.GetString("WarningGenerateRemoteRoutingAddrTemplate", resourceCulture);
            }
        }
        
        internal static string WarningRemoteRoutingAddrEmptyStrTemplate {
            get {
                return ResourceManager.GetString("WarningRemoteRoutingAddrEmptyStrTemplate", resourceCulture);
            }
        }
        
        internal static string WarningRemoteRoutingAddrValRefsTemplate {
            get {
                return ResourceManager.GetString("WarningRemoteRoutingAddrValRefsTemplate", resourceCulture);
            }
        }
        
        internal static string WarningRemoteRoutingAddrValRefTemplate {
            get {
                return ResourceManager.GetString("WarningRemoteRoutingAddrValRefTemplate", resourceCulture);
            }
        }
        
        internal static string WarningTempPwdEmailInvalidValRefsTemplate {
            get {
                return ResourceManager.GetString("WarningTempPwdEmailInvalidValRefsTemplate", resourceCulture);
            }
        }
        
        internal static string WarningTempPwdEmailInvalidValRefTemplate {
            get {
                return ResourceManager.GetString("WarningTempPwdEmailInvalidValRefTemplate", resourceCulture);
            }
        }
    }
}
