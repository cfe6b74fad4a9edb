/*
 * Relative distinguished names of containers in the service's own backend directory. Each value is
 * a single CN= component, not a full DN, so a path is formed by joining a value with the
 * components of its parent containers. A value alone does not show where in the tree the object
 * sits, so the joining code decides the nesting. The values must match the directory entries text
 * for text, so keep spaces, braces and spelling as written.
 */
#nullable enable
namespace Daldalio.Adaxes.Backend;

public static class BackendRdns
{
    public const string Root = "CN=Adaxes";
    public const string Builtin = "CN=Built-in";
    public const string PipelineProcessor = "CN=Pipeline Processor";
    public const string ServiceAccountGroup = "CN=Service Account Group";
    public const string CommandQueue = "CN=Command Queue";
    public const string ExecutionLogManager = "CN=Execution Log Manager";
    public const string AccessControl = "CN=Access Control";
    public const string SecurityRoles = "CN=Security Roles";
    public const string BusinessRules = "CN=Business Rules";
    public const string CustomCommands = "CN=Custom Commands";
    public const string ScheduledTasks = "CN=Scheduled Tasks";
    public const string ApprovalRequests = "CN=Approval Requests";
    public const string PropertyPatterns = "CN=Property Patterns";
    public const string ServiceLog = "CN=ServiceLog";
    /// <summary>
    /// The braced GUID text is part of this RDN and has to be kept exactly, braces included.
    /// </summary>
    public const string BusinessUnitQueries = "CN=Queries {00AAEA87-33A8-4E38-953E-66FD012BAB8D}";
    public const string ConfigurationObjects = "CN=Configuration Objects";
    public const string ExtendingObjects = "CN=Extending Objects";
    public const string ManagedDomains = "CN=Managed Domains";
    public const string BusinessUnits = "CN=Business Units";
    public const string WebUISettings = "CN=WebUI Settings";
    public const string ClientApps = "CN=Client Apps";
    public const string WebUIConfiguration = "CN=WebUI Configuration";
    public const string SmsSettings = "CN=SMS Settings";
    public const string SelfServiceClientSettings = "CN=Self Service Client Settings";
    public const string CloudServices = "CN=Cloud Services";
    /// <summary>
    /// The member is named Microsoft365, but the value is CN=Office 365; directory lookups must use
    /// the value, not the member name.
    /// </summary>
    public const string Microsoft365 = "CN=Office 365";
    public const string AdaxesConfiguration = "CN=Adaxes Configuration";
    /// <summary>
    /// Unlike most values here, this one has no spaces between words, as does CN=ServiceLog above.
    /// </summary>
    public const string ConfigurationSetSettings = "CN=ConfigurationSetSettings";
    public const string SecureStorage = "CN=Secure Storage";
    public const string SecureStorageKeyInfo = "CN=Key Info";
    public const string EncryptedData = "CN=Encrypted Data";
    public const string MailSettings = "CN=Mail Settings";
    public const string AuthTicketInvalidations = "CN=Auth Ticket Invalidations";
    public const string PasswordSelfService = "CN=Password Self Service";
    /// <summary>
    /// CN=Policies, CN=Statistics and CN=Categories are generic names; only the full DN, with its
    /// parent components, identifies one object.
    /// </summary>
    public const string PasswordSelfServicePolicies = "CN=Policies";
    public const string PasswordSelfServiceStatistics = "CN=Statistics";
    public const string ReportsRoot = "CN=Reports Root";
    public const string Reports = "CN=Reports";
    public const string ReportOverviews = "CN=Report Overviews";
    public const string ReportSchedule = "CN=Report Schedule";
    public const string ReportCategories = "CN=Categories";
    public const string AzureADSyncSchemaUpdate = "CN=Azure Sync Schema Updates";
}
