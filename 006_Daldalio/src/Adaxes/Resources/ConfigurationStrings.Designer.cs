namespace Daldalio.Adaxes.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.: the messages of
    ///   the managed domains' configuration, the service connection points and the credential
    ///   storages. The members are the ones their callers read.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ConfigurationStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ConfigurationStrings() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Daldalio.Adaxes.Resources.ConfigurationStrings", typeof(ConfigurationStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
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
        
        internal static string ErrorCantInitializeManagedDomainTemplate {
            get {
                return ResourceManager.GetString("ErrorCantInitializeManagedDomainTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorCantProtectData {
            get {
                return ResourceManager.GetString("ErrorCantProtectData", resourceCulture);
            }
        }
        
        internal static string ErrorCantUnprotectData {
            get {
                return ResourceManager.GetString("ErrorCantUnprotectData", resourceCulture);
            }
        }
        
        internal static string ErrorCreateOrUpdateScpDomainTemplate {
            get {
                return ResourceManager.GetString("ErrorCreateOrUpdateScpDomainTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorDeleteScpDomainTemplate {
            get {
                return ResourceManager.GetString("ErrorDeleteScpDomainTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorLoadingLastKnownGoodManagedDomainInfoTemplate {
            get {
                return ResourceManager.GetString("ErrorLoadingLastKnownGoodManagedDomainInfoTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorObjectIsAlreadyInitialized {
            get {
                return ResourceManager.GetString("ErrorObjectIsAlreadyInitialized", resourceCulture);
            }
        }
        
        internal static string ErrorReadingManagedDomainsInformationFromBackend {
            get {
                return ResourceManager.GetString("ErrorReadingManagedDomainsInformationFromBackend", resourceCulture);
            }
        }
        
        internal static string ErrorRegisterDomainSameGuidTemplate {
            get {
                return ResourceManager.GetString("ErrorRegisterDomainSameGuidTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorRegisterDomainSameSidTemplate {
            get {
                return ResourceManager.GetString("ErrorRegisterDomainSameSidTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorSavingLastKnownGoodManagedDomainInfoTemplate {
            get {
                return ResourceManager.GetString("ErrorSavingLastKnownGoodManagedDomainInfoTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorUpdateManagedDomainCache {
            get {
                return ResourceManager.GetString("ErrorUpdateManagedDomainCache", resourceCulture);
            }
        }
        
        internal static string ErrorUpdateManagedDomainExtraDataCache {
            get {
                return ResourceManager.GetString("ErrorUpdateManagedDomainExtraDataCache", resourceCulture);
            }
        }
        
        internal static string ErrorUpdateScpCurrentComputer {
            get {
                return ResourceManager.GetString("ErrorUpdateScpCurrentComputer", resourceCulture);
            }
        }
        
        internal static string ErrorValidateDomainServiceAccountTemplate {
            get {
                return ResourceManager.GetString("ErrorValidateDomainServiceAccountTemplate", resourceCulture);
            }
        }
        
        internal static string FailedCallingClientCallback {
            get {
                return ResourceManager.GetString("FailedCallingClientCallback", resourceCulture);
            }
        }
        
        internal static string ProgressRegisterCredentailsTemplate {
            get {
                return ResourceManager.GetString("ProgressRegisterCredentailsTemplate", resourceCulture);
            }
        }
        
        internal static string ProgressRemoveCredentailsTemplate {
            get {
                return ResourceManager.GetString("ProgressRemoveCredentailsTemplate", resourceCulture);
            }
        }
        
        internal static string ProgressUpdateCredentailsTemplate {
            get {
                return ResourceManager.GetString("ProgressUpdateCredentailsTemplate", resourceCulture);
            }
        }
    }
}
