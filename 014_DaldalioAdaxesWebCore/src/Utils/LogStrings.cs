/*
 * Holds log message text as string constants. Most are composite format strings whose {0}, {1} and
 * {2} placeholders take arguments in order. A few have no placeholder and are used as they stand.
 * The names do not reliably show which kind a constant is, so check the text itself for
 * placeholders before passing arguments.
 */
namespace Daldalio.Adaxes.Web.Core.Utils
{
    /// <summary>
    /// Because these are const fields, their values are copied into each calling assembly at
    /// compile time, so a changed text reaches callers only after they are recompiled.
    /// </summary>
    public static class LogStrings
    {
        /// <summary>
        /// Takes three arguments; the ID in {2} is the first argument of the end and error
        /// templates that follow, so those lines can be matched to this one.
        /// </summary>
        public const string BeginWebApiRequestTemplate = "Begin Web API request ({0}: {1}, ID: {2})";
        public const string EndWebApiRequestTemplate = "End Web API request: ID: {0}, duration: {1}";
        public const string ErrorProcessWebApiRequestTemplate = "Failed to process the Web API request: ID: {0}, duration: {1}";
        public const string InvalidHttpHeaderSpecifiedTemplate = "Invalid HTTP header '{0}' is specified. {1}";
        public const string ServiceSelectedTemplate = "Service '{0}' will be used to process the request.";
        public const string SelectServiceFoundServicesTemplate = "The following Adaxes services found on {0}: {1}";
        public const string ServiceDiscoveryStartTemplate = "Starting service discovery on {0}.";
        public const string ServiceDiscoveryViaScpSuccessTemplate = "Service discovered via SCPs. Domain: {0}";
        public const string ServiceDiscoveryViaScpErrorTemplate = "Failed to discover the service via SCPs. {0}";
        /// <summary>
        /// Unlike its neighbours, this one has no placeholder; composite formatting would simply
        /// ignore any arguments passed to it.
        /// </summary>
        public const string ServiceDiscoveryDirectlySuccess = "Service discovered via direct connection.";
        public const string ServiceDiscoveryDirectlyErrorTemplate = "Failed to discover the service via direct connection. {0}";
        public const string BeginOpenObjectTemplate = "Begin OpenObject (Path: {0}, Username: {1})";
        public const string EndOpenObjectSuccess = "End OpenObject (Success)";
        public const string EndOpenObjectErrorTemplate = "End OpenObject (Error: {0})";
        public const string Null = "<NULL>";
        public const string ConfigurationTemplate = "Configuration: {0}";
        public const string SelfCleaningContainerFailedCleanup = "SelfCleaningContainer failed to clean up. {0}";
        public const string ErrorGetConfigurationTemplate = "Failed to get the Web Interface configuration due to the following error: {0}";
        /// <summary>
        /// These four share {0} as their first argument; only the last two take a second one in
        /// {1}.
        /// </summary>
        public const string EnterMethodTemplate = "Enter {0}";
        public const string ExitMethodTemplate = "Exit {0}";
        public const string ExitMethodWithResultTemplate = "Exit {0}. Result {1}";
        public const string ExitMethodWithExceptionTemplate = "Exit {0}. Exception {1}";
        public const string FailedGetObjectSidFromReferenceTemplate = "Failed to get the security identifier of '{0}'. The object will be ignored.";
        public const string FailedDetermineConfigurationAvailability = "Failed to determine whether the '{0}' configuration is available on the current computer. The configuration will be ignored. {1}";
        /// <summary>
        /// Joining two literals with + is still a compile-time constant, so it is allowed in a
        /// const declaration.
        /// </summary>
        public const string ErrorUseDefaultDomainTemplate = "Failed to use '{0}' as default domain. The domain is not managed by the service " + " (no logon information provided).";
        public const string BeginMethodForObjectPathsTemplate = "Begin {0}: (objectPaths: {1})";
        /// <summary>
        /// Needs one argument for {0}, even though its name lacks the Template suffix.
        /// </summary>
        public const string EndMethodSuccess = "End {0} (Success)";
        public const string EndMethodErrorTemplate = "End {0} (Error: {1})";
        public const string ErrorGetSelfServiceInfoTemplate = "Failed to get self-service information for '{0}'.";
        /// <summary>
        /// This one and the next two each need two arguments, {0} and {1}, despite their names.
        /// </summary>
        public const string ErrorCreateDirectory = "Failed to create {0}. List view state for any user will not be persisted. {1}";
        public const string ErrorReadFile = "Failed to read data from {0}. {1}";
        public const string ErrorWriteFile = "Failed to write data to {0}. {1}";
        public const string ErrorCleanupObsoleteFiles = "Failed to delete obsolete files. {0}";
        public const string ErrorCleanupBlobStorageObsoleteFiles = "Failed to delete blob storage obsolete files. {0}";
        public const string FailedUpdateFavoritesTemplate = "Failed to update favorites for '{0}'.";
        public const string AuthenticatedAsTemplate = "Authenticated as: {0}, type: {1}";
        public const string ErrorParseHttpHeaderTemplate = "Failed to parse value of {0}. {1}";
        public const string WarningMoreThanOneCustomCommandWithSameID = "There are more than one custom command with the same ID {0} found.";
        /// <summary>
        /// Takes two arguments, {0} and {1}.
        /// </summary>
        public const string ErrorInTemplate = "Error in {0}: {1}";
    }
}
