/*
 * Names the aliases that the summary's IWellKnownContainerResolver accepts; IsWellKnown checks an
 * alias and Resolve turns it into a path. The aliases are public const strings, so their values
 * are copied into calling assemblies at compile time, and changing one means rebuilding those
 * callers. Several values differ from their member names, so code that sends them must use the
 * value, not the name.
 */
namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// Aliases of well-known containers that can be resolved by <see cref="IWellKnownContainerResolver"/>.
    /// </summary>
    public static class BackendContainerAlias
    {
        public const string LocalPartition = "LocalPartition";
        public const string ReplicatedPartition = "ReplicatedPartition";
        public const string ReplicatedPartitionRootContainer = "ReplicatedPartitionRootContainer";
        public const string ServiceSettings = "ServiceSettings";
        public const string ConfigurationSetSettings = "ConfigurationSetSettings";
        public const string MailSettings = "MailSettings";
        /// <summary>
        /// The value is WebUISetting, without a final s, unlike the member name.
        /// </summary>
        public const string WebUISettings = "WebUISetting";
        public const string ExtendingObjects = "ExtendingObjects";
        public const string ManagedDomains = "ManagedDomains";
        public const string BusinessUnits = "BusinessUnits";
        public const string BusinessUnitQueries = "BusinessUnitQueries";
        public const string BusinessRules = "BusinessRules";
        public const string AccessControl = "AccessControl";
        /// <summary>
        /// The value is AccessControlRoles, not SecurityRoles.
        /// </summary>
        public const string SecurityRoles = "AccessControlRoles";
        public const string PropertyPatterns = "PropertyPatterns";
        public const string ApprovalRequests = "ApprovalRequests";
        public const string ServiceLog = "ServiceLog";
        public const string ConfigurationRoot = "ConfigurationRoot";
        public const string CustomCommands = "CustomCommands";
        public const string PasswordSelfService = "PasswordSelfService";
        public const string PasswordSelfServicePolicies = "PasswordSelfServicePolicies";
        public const string PasswordSelfServiceStatistics = "PasswordSelfServiceStatistics";
        public const string SmsSettings = "SmsSettings";
        public const string SelfServiceClientSettings = "SelfServiceClientSettings";
        public const string ScheduledTasks = "ScheduledTasks";
        public const string CommandQueue = "CommandQueue";
        public const string CloudServices = "CloudServices";
        /// <summary>
        /// The value says O365 while the member says M365.
        /// </summary>
        public const string CloudServicesM365 = "CloudServicesO365";
        public const string ReportsRoot = "ReportsRoot";
        public const string Reports = "Reports";
        public const string ReportOverviews = "ReportOverviews";
        public const string ReportSchedule = "ReportSchedule";
        public const string ReportCategories = "ReportCategories";
        public const string WebUIConfigurationContainer = "WebUIConfigurationContainer";
        public const string ClientAppsContainer = "ClientAppsContainer";
    }
}
