namespace Daldalio.Adaxes.Web.Migration.UI.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Daldalio.Adaxes.Web.Migration.UI.Resources.Strings", typeof(Strings).Assembly);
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
        
        /// <summary>
        ///   Looks up a localized string similar to example.com\administrator.
        /// </summary>
        internal static string AccountNameExample {
            get {
                return ResourceManager.GetString("AccountNameExample", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon similar to (Icon).
        /// </summary>
        internal static System.Drawing.Icon ApplicationIcon {
            get {
                object obj = ResourceManager.GetObject("ApplicationIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Web Interface Configuration Migration.
        /// </summary>
        internal static string ApplicationTitle {
            get {
                return ResourceManager.GetString("ApplicationTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to To open a web interface, use its address on this computer..
        /// </summary>
        internal static string AvailableWebInterfacesEnding {
            get {
                return ResourceManager.GetString("AvailableWebInterfacesEnding", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The following web interfaces are available on {0}:.
        /// </summary>
        internal static string AvailableWebInterfacesIntroNoNew {
            get {
                return ResourceManager.GetString("AvailableWebInterfacesIntroNoNew", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The following web interfaces, including the new ones, are available on {0}:.
        /// </summary>
        internal static string AvailableWebInterfacesIntroWithNew {
            get {
                return ResourceManager.GetString("AvailableWebInterfacesIntroWithNew", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The specified account is not an administrator of the service..
        /// </summary>
        internal static string BalloonMsgNotAdmin {
            get {
                return ResourceManager.GetString("BalloonMsgNotAdmin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Connection error.
        /// </summary>
        internal static string BalloonTitleConnectionError {
            get {
                return ResourceManager.GetString("BalloonTitleConnectionError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not an administrator.
        /// </summary>
        internal static string BalloonTitleNotAdmin {
            get {
                return ResourceManager.GetString("BalloonTitleNotAdmin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        internal static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Close.
        /// </summary>
        internal static string Close {
            get {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A web interface configuration with this display name already exists..
        /// </summary>
        internal static string ConfigDisplayNameNotUniqueMsg {
            get {
                return ResourceManager.GetString("ConfigDisplayNameNotUniqueMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to All files (*.*)|*.*.
        /// </summary>
        internal static string ConfigFileFilter {
            get {
                return ResourceManager.GetString("ConfigFileFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The name cannot contain the following characters: {0}.
        /// </summary>
        internal static string ConfigNameInvalidMsgTemplate {
            get {
                return ResourceManager.GetString("ConfigNameInvalidMsgTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid name.
        /// </summary>
        internal static string ConfigNameInvalidTitle {
            get {
                return ResourceManager.GetString("ConfigNameInvalidTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A web interface configuration with this name already exists..
        /// </summary>
        internal static string ConfigNameNotUniqueMsg {
            get {
                return ResourceManager.GetString("ConfigNameNotUniqueMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name is not unique.
        /// </summary>
        internal static string ConfigNameNotUniqueTitle {
            get {
                return ResourceManager.GetString("ConfigNameNotUniqueTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Elapsed time: {0}.
        /// </summary>
        internal static string ElapsedTimeTextTemplate {
            get {
                return ResourceManager.GetString("ElapsedTimeTextTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The destination web interface configuration is not specified..
        /// </summary>
        internal static string ErrorDestConfigNotSpecified {
            get {
                return ResourceManager.GetString("ErrorDestConfigNotSpecified", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The file is not a supported backup of web interface settings..
        /// </summary>
        internal static string ErrorNotSupportedBackupFile {
            get {
                return ResourceManager.GetString("ErrorNotSupportedBackupFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The service on {0} is of an older version that does not support web interface configurations..
        /// </summary>
        internal static string ErrorOldAdaxesServiceVersionTemplate {
            get {
                return ResourceManager.GetString("ErrorOldAdaxesServiceVersionTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The settings of the source web interface are not found in the backup..
        /// </summary>
        internal static string ErrorSourceConfigPathNotExists {
            get {
                return ResourceManager.GetString("ErrorSourceConfigPathNotExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error.
        /// </summary>
        internal static string ErrorTitle {
            get {
                return ResourceManager.GetString("ErrorTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This field cannot be empty..
        /// </summary>
        internal static string FieldCannotByEmptyBalloonMsg {
            get {
                return ResourceManager.GetString("FieldCannotByEmptyBalloonMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The file does not exist..
        /// </summary>
        internal static string FileDoesntExist {
            get {
                return ResourceManager.GetString("FileDoesntExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Web interface already selected.
        /// </summary>
        internal static string InterfaceAlreadySelectedError {
            get {
                return ResourceManager.GetString("InterfaceAlreadySelectedError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The backup file does not contain web interface settings..
        /// </summary>
        internal static string InvalidBackupFileFormatMessage {
            get {
                return ResourceManager.GetString("InvalidBackupFileFormatMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid backup file format: {0}.
        /// </summary>
        internal static string InvalidBackupFileFormatTemplate {
            get {
                return ResourceManager.GetString("InvalidBackupFileFormatTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Migrating {0}.
        /// </summary>
        internal static string MigrateFromTextTemplate {
            get {
                return ResourceManager.GetString("MigrateFromTextTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select a web interface to migrate the settings of {0} to..
        /// </summary>
        internal static string MigrateWizardEmptyInterfaceTypeTemplate {
            get {
                return ResourceManager.GetString("MigrateWizardEmptyInterfaceTypeTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The web interface {0} is already selected for {1}..
        /// </summary>
        internal static string MigrateWizardRepeatedInterfaceTypeTemplate {
            get {
                return ResourceManager.GetString("MigrateWizardRepeatedInterfaceTypeTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New....
        /// </summary>
        internal static string NewMenuText {
            get {
                return ResourceManager.GetString("NewMenuText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No web interface selected.
        /// </summary>
        internal static string NoWebInterfaceSelectedCaption {
            get {
                return ResourceManager.GetString("NoWebInterfaceSelectedCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to None.
        /// </summary>
        internal static string None {
            get {
                return ResourceManager.GetString("None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} web interface(s) failed to migrate..
        /// </summary>
        internal static string ProgressSummaryTextFailedTemplate {
            get {
                return ResourceManager.GetString("ProgressSummaryTextFailedTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} web interface(s) migrated, {1} failed..
        /// </summary>
        internal static string ProgressSummaryTextMixedTemplate {
            get {
                return ResourceManager.GetString("ProgressSummaryTextMixedTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} web interface(s) migrated successfully..
        /// </summary>
        internal static string ProgressSummaryTextSucceededTemplate {
            get {
                return ResourceManager.GetString("ProgressSummaryTextSucceededTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel migration.
        /// </summary>
        internal static string QuestionCancelProcessCaption {
            get {
                return ResourceManager.GetString("QuestionCancelProcessCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you want to cancel the migration?.
        /// </summary>
        internal static string QuestionCancelProcessText {
            get {
                return ResourceManager.GetString("QuestionCancelProcessText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select at least one web interface to migrate..
        /// </summary>
        internal static string RestoreWizardSelectInterfaceTypes {
            get {
                return ResourceManager.GetString("RestoreWizardSelectInterfaceTypes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specify the service to connect to..
        /// </summary>
        internal static string SpecifyAdaxesServiceBalloonMsg {
            get {
                return ResourceManager.GetString("SpecifyAdaxesServiceBalloonMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specify service.
        /// </summary>
        internal static string SpecifyAdaxesServiceBalloonTitle {
            get {
                return ResourceManager.GetString("SpecifyAdaxesServiceBalloonTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specify name.
        /// </summary>
        internal static string SpecifyConfigNameBalloonTitle {
            get {
                return ResourceManager.GetString("SpecifyConfigNameBalloonTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specify password.
        /// </summary>
        internal static string SpecifyPasswordBalloonTitle {
            get {
                return ResourceManager.GetString("SpecifyPasswordBalloonTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specify username.
        /// </summary>
        internal static string SpecifyUsernameBalloonTitle {
            get {
                return ResourceManager.GetString("SpecifyUsernameBalloonTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancelled.
        /// </summary>
        internal static string StateCancelled {
            get {
                return ResourceManager.GetString("StateCancelled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancelling.
        /// </summary>
        internal static string StateCancelling {
            get {
                return ResourceManager.GetString("StateCancelling", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Completed.
        /// </summary>
        internal static string StateCompleted {
            get {
                return ResourceManager.GetString("StateCompleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed.
        /// </summary>
        internal static string StateFailed {
            get {
                return ResourceManager.GetString("StateFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to In progress.
        /// </summary>
        internal static string StateInProgress {
            get {
                return ResourceManager.GetString("StateInProgress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pending.
        /// </summary>
        internal static string StatePending {
            get {
                return ResourceManager.GetString("StatePending", resourceCulture);
            }
        }
    }
}
