/*
 * Holds log message texts as public const strings, most of them composite-format templates whose
 * numbered placeholders are filled in order by the arguments passed to an ILogger call. The texts
 * come in Begin/End pairs around an operation or as single error lines. Because they are const,
 * each value is copied into every assembly compiled against it, so a changed text reaches other
 * assemblies only after they are rebuilt.
 */
namespace Daldalio.Adaxes.Web.Common.Utils
{
    /// <summary>
    /// String resource for log messages
    /// </summary>
    public static class LogStrings
    {
        /// <summary>
        /// URL is {0} and method is {1}; for example, End with ("/api/users", "GET", "OK") gives
        /// "End Web API request (URL: /api/users, Method: GET). Result: OK".
        /// </summary>
        public const string BeginWebApiRequestTemplate          = "Begin Web API request (URL: {0}, Method: {1})";
        public const string EndWebApiRequestTemplate            = "End Web API request (URL: {0}, Method: {1}). Result: {2}";
        /// <summary>
        /// {2} follows a full stop, so the detail passed there reads as a sentence of its own.
        /// </summary>
        public const string ErrorProcessWebApiRequestTemplate   = "Failed to process the Web API request (URL: {0}, Method: {1}). {2}";

        /// <summary>
        /// {0} is the header name and {1} the detail; string.Format throws FormatException if fewer
        /// arguments are passed than the highest placeholder needs.
        /// </summary>
        public const string InvalidHttpHeaderSpecifiedTemplate  = "Invalid HTTP header '{0}' is specified. {1}";

        /// <summary>
        /// Each service text takes one argument, the service in {0}.
        /// </summary>
        public const string ServiceBecomeUnavailableTemplate    = "Service '{0}' has become unavailable.";
        public const string ServiceSelectedTemplate             = "Service '{0}' will be used to process the request.";

        /// <summary>
        /// {0} is the target after "on" and {1} the found services, passed as one already-formatted
        /// string.
        /// </summary>
        public const string SelectServiceFoundServicesTemplate          = "The following Adaxes services found on {0}: {1}";
        public const string SelectServiceFailedSelectNearestTemplate    = "Failed to find the nearest Adaxes service on {0}. {1}";

        /// <summary>
        /// OpenObject set: Begin takes the path in {0} and the user name in {1}, Success has no
        /// placeholder, and the error text takes the error in {0}.
        /// </summary>
        public const string BeginOpenObjectTemplate             = "Begin OpenObject (Path: {0}, Username: {1})";
        public const string EndOpenObjectSuccess                = "End OpenObject (Success)";
        public const string EndOpenObjectErrorTemplate         = "End OpenObject (Error: {0})";

        /// <summary>
        /// Same pattern as the OpenObject set, for creating a logon session, with the user in {0}.
        /// </summary>
        public const string BeginCreateLogonSessionTemplate     = "Begin CreateLogonSession (User: {0})";
        public const string EndCreateLogonSessionSuccess        = "End CreateLogonSession (Success)";
        public const string EndCreateLogonSessionErrorTemplate  = "End CreateLogonSession (Error: {0})";

        /// <summary>
        /// A literal "&lt;NULL&gt;"; string.Format would otherwise render a null argument as an
        /// empty string.
        /// </summary>
        public const string Null = "<NULL>";


        /// <summary>
        /// Configuration cache texts: the start, up-to-date and out-of-date lines have no
        /// placeholder, while the error lines put the detail in {0}.
        /// </summary>
        public const string BeginCheckConfigCacheValidity       = "Begin cheing configuration cache validity.";
        public const string ConfigCacheUpToDate                 = "Configuration cache is up-to-date.";
        public const string ConfigCacheInvalid                  = "Configuration cache is out-of-date and will be reloaded.";
        public const string ErrorCheckCacheValidity             = "Failed to check the configuration cache validity. {0}";
        public const string ErrorDeletePersistentConfigurationCache = "Failed to clean up persistent configuration cache data. {0}";
        public const string ErrorLoadPersistentConfigurationCache   = "Failed to load persistent configuration cache data. {0}";
        public const string ErrorSavePersistentConfigurationCache   = "Failed to save persistent configuration cache data. {0}";
        public const string PersistentConfigurationCacheLoaded      = "Persistent configuration cache data has been loaded.";
        /// <summary>
        /// {0} names what failed to initialize and {1} gives the detail.
        /// </summary>
        public const string ErrorInitConfigurationCacheResetter     = "Failed to init {0}. {1}";
        public const string ErrorCleanupSearchManagerProvider       = "Failed to cleanup search requests cache. {0}";

        /// <summary>
        /// Credential check set: Begin takes the user name in {0}, and the failure text takes the
        /// error in {0}.
        /// </summary>
        public const string BeginCredentialVerificationTemplate = "Begin credential verification (Username: {0})";
        public const string EndCredentialVerificationSuccess    = "End credential verification (Success)";
        public const string EndCredentialVerificationErrorTemplate = "Credential verification failed (Error: {0})";

        /// <summary>
        /// The End text of this pair has no placeholder, unlike most End texts here.
        /// </summary>
        public const string BeginCanAccountBeUnlockedRequestTemplate = "Begin CanAccountBeUnlocked request (Username: {0})";
        public const string EndCanAccountBeUnlockedRequest     = "End CanAccountBeUnlocked request";

        /// <summary>
        /// Two literals joined with + are folded by the compiler into one constant; the \n splits
        /// the text into two lines, and it ends with a colon and no placeholder.
        /// </summary>
        public const string BruteForceAttackLogMessage =
            "Too many failed login attempts to Web Interface. To protect you from a possible brute force attack, all subsequent login attempts will be processed with a delay.\n" +
            "The most of failed login attempts originated from the following IPs:";

        public const string SelfCleaningContainerFailedCleanup  = "SelfCleaningContainer failed to clean up. {0}";

        /// <summary>
        /// Translations fetch set; only the failure text takes an argument, the error in {0}.
        /// </summary>
        public const string BeginGetTranslations  = "Begin GetTranslations";
        public const string EndGetTranslations  = "End GetTranslations";
        public const string GetTranslationsFailedTemplated  = "GetTranslations failed. {0}";

        public const string ErrorGetConfigurationsTemplate      = "Failed to get list of available configurations due to the following error: {0}";

        /// <summary>
        /// Method tracing: {0} is the method name; the exit variants add the result or the
        /// exception in {1}.
        /// </summary>
        public const string EnterMethodTemplate                 = "Enter {0}";
        public const string ExitMethodTemplate                  = "Exit {0}";
        public const string ExitMethodWithResultTemplate        = "Exit {0}. Result {1}";
        public const string ExitMethodWithExceptionTemplate     = "Exit {0}. Exception {1}";

        /// <summary>
        /// {0} is the reference; each text states how the object or account is then treated, either
        /// ignored or counted as not a member.
        /// </summary>
        public const string FailedGetObjectSidFromReferenceTemplate         = "Failed to get the security identifier of '{0}'. The object will be ignored.";
        public const string FailedGetObjectSidFromGroupReferenceTemplate    = "Failed to get the security identifier of '{0}'. The account will be considered as not a member of the group.";
        public const string FailedGetObjectGuidFromBusinessUnitReferenceTemplate = "Failed to get the guid of '{0}'. The account will be considered as not a member of the business unit.";

        /// <summary>
        /// {0} is the configuration name and {1} the error.
        /// </summary>
        public const string FailedDetermineConfigurationAvailabilityTemplate = "Failed to determine whether the '{0}' configuration is available on the current computer. The configuration will not be available. {1}";

        /// <summary>
        /// {0} is the configuration name taken from the sign-in selection rule; these texts take
        /// one argument.
        /// </summary>
        public const string FailedGetWebUISelectionRuleConfigurationTemplate = "Failed to get '{0}' configuration defined in SignIn target WebUI selection rule";
        public const string WebUIDisabledSelectionRuleConfigurationTemplate = "'{0}' configuration defined in SignIn target WebUI selection rule is disabled";

        public const string FailedWebUIAutoSelctionTemplate = "Failed WebUI auto-selection.";

        /// <summary>
        /// Takes three arguments: the user in {0}, the business unit in {1} and the exception in
        /// {2}.
        /// </summary>
        public const string FailedCheckMemberOfBusinessUnit = "Failed to check if user '{0}' is member of business unit '{1}'. Exception {2}";

        /// <summary>
        /// {0} is the domain; two literals joined at compile time form this one constant.
        /// </summary>
        public const string ErrorUseDefaultDomainTemplate       = "Failed to use '{0}' as default domain. The domain is not managed by the service " +
                                                                    " (no logon information provided).";

        /// <summary>
        /// {0} is the IP address; the \n puts the rejection notice on a second line.
        /// </summary>
        public const string CaptchaRequestWarningLimitMessageTemplate = "Too many suspicious requests to generate a captcha from the following IP address: {0}.\n" +
                                                           "All requests for captcha from this IP address submitted during the following minute will be rejected.";

        /// <summary>
        /// Outcome of a configuration cache reset; only the failure text takes an argument, the
        /// error in {0}.
        /// </summary>
        public const string WebUIConfigurationsCacheReset = "Configurations cache has been successfully reset.";
        public const string FailedResetWebUIConfigurationsCache = "Failed to reset configuration cache. {0}";

        /// <summary>
        /// Generic Begin/End set: {0} is the operation name, followed by the object paths or key in
        /// {1} for Begin, or the error in {1} for the failing End.
        /// </summary>
        public const string BeginMethodForObjectPathsTemplate   = "Begin {0}: (objectPaths: {1})";
        public const string BeginMethodForObjectTemplate        = "Begin {0}: (objectKey: {1})";
        public const string EndMethodSuccess                    = "End {0} (Success)";
        public const string EndMethodErrorTemplate              = "End {0} (Error: {1})";

        /// <summary>
        /// {0} names the object whose self-service information could not be retrieved.
        /// </summary>
        public const string ErrorGetSelfServiceInfoTemplate     = "Failed to get self-service information for '{0}'.";

        /// <summary>
        /// File store errors: {0} is the directory or file and {1} the error; the cleanup texts
        /// take only the error, in {0}.
        /// </summary>
        public const string ErrorCreateDirectory                = "Failed to create {0}. List view state for any user will not be persisted. {1}";
        public const string ErrorReadFile                       = "Failed to read data from {0}. {1}";
        public const string ErrorWriteFile                      = "Failed to write data to {0}. {1}";
        public const string ErrorCleanupObsoleteFiles           = "Failed to delete obsolete files. {0}";
        public const string ErrorCleanupBlobStorageObsoleteFiles    = "Failed to delete blob storage obsolete files. {0}";

        /// <summary>
        /// {0} names whose favorites failed to update.
        /// </summary>
        public const string FailedUpdateFavoritesTemplate       = "Failed to update favorites for '{0}'.";

        /// <summary>
        /// {0} is the identity and {1} its authentication type.
        /// </summary>
        public const string AuthenticatedAsTemplate             = "Authenticated as: {0}, type: {1}";

        /// <summary>
        /// {0} names what was being parsed and {1} the parse error.
        /// </summary>
        public const string ErrorParseHttpHeaderTemplate        = "Failed to parse value of {0}. {1}";

        /// <summary>
        /// {0} is the custom command ID that more than one command shares.
        /// </summary>
        public const string WarningMoreThanOneCustomCommandWithSameID = "There are more than one custom command with the same ID {0} found.";

        /// <summary>
        /// SAML request building: Begin takes the return URL in {0} and the configuration name in
        /// {1}; the failure text takes the error in {0}.
        /// </summary>
        public const string BeginBuildSamlRequestTemplate = "Begin BuildSamlRequest. Return Url: {0}. Configuration Name: {1}.";
        public const string EndBuildSamlRequestSuccess = "BuildSamlRequest finished successfully.";
        public const string EndBuildSamlRequestErrorTemplate = "BuildSamlRequest failed. Error: {0}.";

        public const string BeginAuthenticateUserTemplate = "Begin AuthenticateUser. Saml Response: {1}.";
        public const string EndAuthenticateUserSuccess = "AuthenticateUser finished successfully.";
        public const string EndAuthenticateUserErrorTemplate = "AuthenticateUser failed. Error: {0}.";

        /// <summary>
        /// Logout set: Begin takes the configuration name in {0} and the SAML request in {1}; the
        /// failure text takes the error in {0}.
        /// </summary>
        public const string BeginLogoutUserTemplate = "Begin LogoutUser. Configuration Name: {0}. Saml Request: {1}";
        public const string EndLogoutUserSuccess = "LogoutUser finished successfully.";
        public const string EndLogoutUserErrorTemplate = "LogoutUser failed. Error: {0}.";

        /// <summary>
        /// Catch-all text with the exception detail in {0}.
        /// </summary>
        public const string ErrorUnhandledExceptionTemplate     = "An unhandled exception occurred. {0}";
    }
}
