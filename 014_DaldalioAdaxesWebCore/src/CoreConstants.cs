/*
 * Central table of string constants, mostly URL route fragments for the Web API, plus a few
 * attribute names and labels. Longer routes are composed from shorter ones by compile-time
 * concatenation, so changing a prefix changes every route built from it. Constants that include
 * ApiRoutePrefix form full paths beginning with "api/", while the rest are bare segments with no
 * prefix. Because they are const, their values are copied into compiled callers, so assemblies
 * that use them must be rebuilt after a change.
 */
namespace Daldalio.Adaxes.Web.Core
{
	/// <summary>
	/// The class is static and holds only const members, so it needs no instance and its values can
	/// appear in attribute arguments.
	/// </summary>
	public static class CoreConstants
	{
		/// <summary>
		/// Root segment; every constant that concatenates it begins with "api" and has no leading
		/// slash.
		/// </summary>
		public const string ApiRoutePrefix = "api";
		/// <summary>
		/// Example: "api" + "/utils" gives "api/utils"; the joining slash lives in the suffix, not
		/// in ApiRoutePrefix.
		/// </summary>
		public const string UtilsRoutePrefix = ApiRoutePrefix + "/utils";
		/// <summary>
		/// ASP.NET Core route template parameter named id, with no type constraint, unlike the
		/// "{id:guid}" templates further down.
		/// </summary>
		public const string IdParamRoute = "{id}";

		public const string ExportRoute = ApiRoutePrefix + "/export";

		public const string DirectoryObjectsRoutePrefix = ApiRoutePrefix + "/directoryObjects";
		/// <summary>
		/// From here to PhotoRoute the values are bare segments such as "topLevel", with no prefix
		/// and no leading slash.
		/// </summary>
		public const string TopLevelRoute = "topLevel";
		public const string RestoreDeletedRoute = "restoreDeleted";
		public const string SearchRoute = "search";
		public const string UserAdvancedParametersRoute = "userAdvancedParameters";
		public const string PhotoRoute = "photo";
		/// <summary>
		/// Yields "photo/restrictions", so renaming PhotoRoute also renames this path.
		/// </summary>
		public const string PhotoRestrictionsRoute = PhotoRoute + "/restrictions";

		public const string M365RoutePrefix = "m365";
		/// <summary>
		/// Yields "m365/associatedTenant"; the separating slash is written into each suffix.
		/// </summary>
		public const string M365AssociatedTenantRoute = M365RoutePrefix + "/associatedTenant";
		public const string M365LicensesInfoRoute = M365RoutePrefix + "/licensesInfo";

		public const string CopyRoutePrefix = "copy";
		/// <summary>
		/// Yields "copy/getGroupMembership"; all three copy routes share CopyRoutePrefix.
		/// </summary>
		public const string GetGroupMembershipRoute = CopyRoutePrefix + "/getGroupMembership";
		public const string GetGroupMembersRoute = CopyRoutePrefix + "/getGroupMembers";
		public const string GetM365LicensesRoute = CopyRoutePrefix + "/getM365Licenses";

		public const string CustomCommandRoutePrefix = "customCommand";
		/// <summary>
		/// Execute and GetParams both extend "customCommand", giving "customCommand/execute" and
		/// "customCommand/getParams".
		/// </summary>
		public const string CustomCommandExecuteRoute = CustomCommandRoutePrefix + "/execute";
		public const string CustomCommandGetParamsRoute = CustomCommandRoutePrefix + "/getParams";

		public const string GroupRoute = "groupMembers";
		/// <summary>
		/// Unlike most prefixes here, this one starts with a slash, since it is appended directly
		/// after GroupRoute; without it the result would run the two words together.
		/// </summary>
		public const string RuleBasedRoutePrefix = "/ruleBased";
		/// <summary>
		/// Yields "groupMembers/ruleBased/update"; the status route differs only in its last
		/// segment.
		/// </summary>
		public const string RuleBasedUpdateRoute = GroupRoute + RuleBasedRoutePrefix + "/update";
		public const string RuleBasedUpdateStatusRoute = GroupRoute + RuleBasedRoutePrefix + "/updateStatus";

		public const string ResetMfaRoute = "resetMfa";

		/// <summary>
		/// Yields "resetMfa/getStatus".
		/// </summary>
		public const string ResetMfaStatusRoute = ResetMfaRoute + "/getStatus";

		/// <summary>
		/// Full path "api/directoryObjects/editValuesSessions"; the four routes below it are
		/// relative and start with the {id} parameter.
		/// </summary>
		public const string EditValuesSessionsRoute = DirectoryObjectsRoutePrefix + "/editValuesSessions";
		/// <summary>
		/// Yields "{id}/setValues", so the id comes from the first segment of the relative path.
		/// </summary>
		public const string SetValuesRoute = IdParamRoute + "/setValues";
		public const string InitM365PropertiesRoute = IdParamRoute + "/initM365AccountProperties";
		public const string ResetModificationsRoute = IdParamRoute + "/resetModifications";
		public const string UploadFileRoute = IdParamRoute + "/uploadFile";

		/// <summary>
		/// Yields "{id}/prolong", another relative route that starts with the id.
		/// </summary>
		public const string ProlongRoute = IdParamRoute + "/prolong";

		/// <summary>
		/// Full path "api/directoryObjects/account"; the four values that follow are single bare
		/// segments.
		/// </summary>
		public const string AccountRoute = DirectoryObjectsRoutePrefix + "/account";
		public const string DisableAccountRoute = "disable";
		public const string EnableAccountRoute = "enable";
		public const string UnlockAccountRoute = "unlock";
		/// <summary>
		/// The text "reset" also appears as ResetPasswordRoute; the two constants are independent,
		/// so changing one leaves the other untouched.
		/// </summary>
		public const string ResetAccountRoute = "reset";

		/// <summary>
		/// These four are full paths directly under "api/directoryObjects", for example
		/// "api/directoryObjects/move".
		/// </summary>
		public const string SendMailRoute = DirectoryObjectsRoutePrefix + "/sendMail";
		public const string SendSmsRoute = DirectoryObjectsRoutePrefix + "/sendSms";
		public const string MoveRoute = DirectoryObjectsRoutePrefix + "/move";
		public const string ExportVCardRoute = DirectoryObjectsRoutePrefix + "/exportVCard";

		/// <summary>
		/// Full path "api/directoryObjects/password"; SpellOut and the change and reset groups
		/// below are relative segments.
		/// </summary>
		public const string PasswordRoute = DirectoryObjectsRoutePrefix + "/password";
		public const string SpellOutRoute = "spellOut";

		public const string ChangePasswordRoute = "change";
		public const string ChangeCanChangeRoute = ChangePasswordRoute + "/canChange";
		/// <summary>
		/// Yields "change/confirm"; every change route except ChangePasswordRoute itself has two
		/// segments.
		/// </summary>
		public const string ChangeConfirmRoute = ChangePasswordRoute + "/confirm";
		public const string ChangeGetRequirementsRoute = ChangePasswordRoute + "/getRequirements";
		public const string ChangeGenerateRoute = ChangePasswordRoute + "/generate";

		public const string ResetPasswordRoute = "reset";
		/// <summary>
		/// Yields "reset/options"; the reset group repeats the change group's generate and
		/// getRequirements suffixes.
		/// </summary>
		public const string ResetOptionsRoute = ResetPasswordRoute + "/options";
		public const string ResetSendVerificationCodeRoute = ResetPasswordRoute + "/sendVerificationCode";
		public const string ResetGenerateRoute = ResetPasswordRoute + "/generate";
		public const string ResetGetRequirementsRoute = ResetPasswordRoute + "/getRequirements";

		/// <summary>
		/// Full path "api/adaxesServiceSettings"; the manage route appends "/manage", while email,
		/// approvals and document are bare segments.
		/// </summary>
		public const string AdaxesServiceSettingsRoute = ApiRoutePrefix + "/adaxesServiceSettings";
		public const string AdaxesServiceSettingsManageRoute = AdaxesServiceSettingsRoute + "/manage";
		public const string AdaxesServiceSettingsEmailRoute = "email";
		public const string AdaxesServiceSettingsApprovalsRoute = "approvals";
		public const string AdaxesServiceSettingsDocumentRoute = "document";

		/// <summary>
		/// Full path "api/admcSettings", with two bare child segments.
		/// </summary>
		public const string AdmcSettingsRoute = ApiRoutePrefix + "/admcSettings";
		public const string AdmcSettingsFormsAndViewsRoute = "formsViews";
		public const string AdmcSettingsOperationsRoute = "operations";

		public const string ReportsRoutePrefix = ApiRoutePrefix + "/reports";
		public const string ReportsTreeRoute = "tree";
		/// <summary>
		/// Uses the ASP.NET Core "guid" route constraint, so only a GUID-shaped segment matches; a
		/// plain "{id}" elsewhere accepts any text.
		/// </summary>
		public const string ReportsConfigRoute = "{id:guid}/configuration";
		public const string ReportsGetCharsRoute = "getCharts";
		/// <summary>
		/// Also GUID-constrained, giving "{id:guid}/resolveValueRefsInArgs".
		/// </summary>
		public const string ReportsResolveValRefsRoute = "{id:guid}/resolveValueRefsInArgs";

		/// <summary>
		/// Full path "api/reportOverviews"; its "tree" segment has the same text as the reports one
		/// but is a separate constant.
		/// </summary>
		public const string ReportOverviewsRoutePrefix = ApiRoutePrefix + "/reportOverviews";
		public const string ReportOverviewsTreeRoute = "tree";

		public const string ReportOverviewBuildersRoute = ApiRoutePrefix + "/reportOverviewBuilders";

		public const string GenerateReportJobsRoute = ApiRoutePrefix + "/generateReportJobs";

		/// <summary>
		/// Full path "api/pinnedReports"; isPinned, pin and unpin are bare segments.
		/// </summary>
		public const string PinnedReportsRoutePrefix = ApiRoutePrefix + "/pinnedReports";
		public const string IsReportPinnedRoute = "isPinned";
		public const string PinReportRoute = "pin";
		public const string UnpinReportRoute = "unpin";

		/// <summary>
		/// Full path "api/reportSchedule", with schedule, unschedule and tasks segments.
		/// </summary>
		public const string ReportScheduleRoutePrefix = ApiRoutePrefix + "/reportSchedule";
		public const string ScheduleReportRoute = "schedule";
		public const string UnscheduleReportRoute = "unschedule";
		public const string TasksReportRoute = "tasks";

		/// <summary>
		/// Built on DirectoryObjectsRoutePrefix, giving "api/directoryObjects/exchange"; the four
		/// routes below extend it, for example "api/directoryObjects/exchange/mailbox".
		/// </summary>
		public const string ExchangeRoutePrefix = DirectoryObjectsRoutePrefix + "/exchange";
		public const string ExchangePropertiesRoute = ExchangeRoutePrefix + "/properties";
		public const string ExchangeEmailAddressesRoute = ExchangeRoutePrefix + "/emailAddresses";
		public const string ExchangeMailboxRoute = ExchangeRoutePrefix + "/mailbox";
		public const string ExchangeRecipientInfoRoute = ExchangeRoutePrefix + "/recipientInfo";

		/// <summary>
		/// From here to ExchangeConvertRoute the values are bare segments, except
		/// CanSetAutomappingRoute, which yields "fullAccess/canSetAutomapping".
		/// </summary>
		public const string ExchangeCoreRoute = "core";
		public const string MailboxUsageRoute = "mailboxUsage";
		public const string AutoReplyRoute = "autoReply";
		public const string CalendarPermissionsRoute = "calendarPermissions";
		public const string SendAsRoute = "sendAs";
		public const string FullAccessRoute = "fullAccess";
		public const string CanSetAutomappingRoute = FullAccessRoute + "/canSetAutomapping";
		public const string MailboxMembersRoute = "mailboxMembers";
		public const string MobileDevicesRoute = "mobileDevices";
		public const string ExchangePermissionsRoute = "permissions";
		public const string ExchangeMoveRoute = "moveRequest";
		public const string ExchangeStorageInfoRoute = "storageInfo";

		public const string ExchangeGetNextDatabaseRoute = "getNextDatabase";
		public const string ExchangeNotifyDatabaseIsUsedRoute = "notifyDatabaseIsUsed";

		public const string ExchangeConvertRoute = "convert";

		/// <summary>
		/// Full path "api/exchangeConfiguration"; the routes below are relative and follow a
		/// pattern of "name/{id}" for one item and "name/query" for a list.
		/// </summary>
		public const string ExchangeConfigurationRoutePrefix = ApiRoutePrefix + "/exchangeConfiguration";
		/// <summary>
		/// Carries its own leading slash, so "umDialPlans" plus this suffix gives
		/// "umDialPlans/query".
		/// </summary>
		public const string ExchangeQueryRouteSuffix = "/query";
		public const string MailboxDatabasesRoutePrefix = "mailboxDatabases";
		/// <summary>
		/// Yields "mailboxDatabases/{id}"; here the slash is added explicitly between the prefix
		/// and the parameter.
		/// </summary>
		public const string MailboxDatabaseRoute = MailboxDatabasesRoutePrefix + "/" + IdParamRoute;
		public const string MailboxDatabasesRoute = MailboxDatabasesRoutePrefix + ExchangeQueryRouteSuffix;
		public const string ExpansionServerRoute = "expansionServers/" + IdParamRoute;
		public const string ExpansionServersRoute = "expansionServers" + ExchangeQueryRouteSuffix;
		public const string UmDialPlansRoute = "umDialPlans" + ExchangeQueryRouteSuffix;
		public const string UmPoliciesRoute = "umPolicies" + ExchangeQueryRouteSuffix;
		public const string SharingPolicyRoute = "sharingPolicies/" + IdParamRoute;
		public const string SharingPoliciesRoute = "sharingPolicies" + ExchangeQueryRouteSuffix;
		public const string RoleAssignmentPolicyRoute = "roleAssignmentPolicies/" + IdParamRoute;
		public const string RoleAssignmentPoliciesRoute = "roleAssignmentPolicies" + ExchangeQueryRouteSuffix;
		public const string RetentionPolicyRoute = "retentionPolicies/" + IdParamRoute;
		public const string RetentionPoliciesRoute = "retentionPolicies" + ExchangeQueryRouteSuffix;
		public const string AddressBookPolicyRoute = "addressBookPolicies/" + IdParamRoute;
		public const string AddressBookPoliciesRoute = "addressBookPolicies" + ExchangeQueryRouteSuffix;
		public const string OwaMailboxPolicyRoute = "owaMailboxPolicies/" + IdParamRoute;
		public const string OwaMailboxPoliciesRoute = "owaMailboxPolicies" + ExchangeQueryRouteSuffix;
		public const string MobileDevicesPolicyRoute = "mobileDevicesPolicies/" + IdParamRoute;
		public const string MobileDevicesPoliciesRoute = "mobileDevicesPolicies" + ExchangeQueryRouteSuffix;
		public const string ActiveSyncPolicyRoute = "activeSyncPolicies/" + IdParamRoute;
		public const string ActiveSyncPoliciesRoute = "activeSyncPolicies" + ExchangeQueryRouteSuffix;
		/// <summary>
		/// In this class, server versions and the UM dial plans and policies have only a query
		/// form, with no per-id route.
		/// </summary>
		public const string ExchangeServerVersionsRoute = "serverVersions" + ExchangeQueryRouteSuffix;

		/// <summary>
		/// Full paths "api/my" and "api/i18n"; "languages" is a bare segment.
		/// </summary>
		public const string MyRoutePrefix = ApiRoutePrefix + "/my";
		public const string I18nRoutePrefix = ApiRoutePrefix + "/i18n";
		public const string LanguagesRoute = "languages";

		/// <summary>
		/// Full path "api/permissions", with four bare child segments.
		/// </summary>
		public const string PermissionsRoutePrefix = ApiRoutePrefix + "/permissions";
		public const string PermissionsDomainsRoute = "domains";
		public const string PermissionsOperationsAggregatedRoute = "operationsAggregated";
		public const string PermissionsOperationsRoute = "operations";
		public const string PermissionsPropertiesRoute = "properties";

		/// <summary>
		/// Full path "api/webuiConfigs"; formsViews and properties are bare segments, and
		/// "properties" has the same text as PermissionsPropertiesRoute.
		/// </summary>
		public const string WebuiConfigsRoutePrefix = ApiRoutePrefix + "/webuiConfigs";
		public const string WebuiConfigFormsViewsRoute = "formsViews";
		public const string PropertiesRoute = "properties";

		/// <summary>
		/// Full path "api/approvalRequests"; this class defines no child segments for it.
		/// </summary>
		public const string ApprovalRequestsRoutePrefix = ApiRoutePrefix + "/approvalRequests";

		/// <summary>
		/// Full path "api/healthCheck", with webServer, adaxesService and licensing segments.
		/// </summary>
		public const string HealthCheckRoutePrefix = ApiRoutePrefix + "/healthCheck";
		public const string HealthCheckWebServerRoute = "webServer";
		public const string HealthCheckAdaxesServiceRoute = "adaxesService";
		public const string HealthCheckLicensingRoute = "licensing";

		/// <summary>
		/// A reason string for forbidden errors that call for authentication, not a route.
		/// </summary>
		public const string ForbiddenErrorReasonAuthRequired = "authRequired";

		/// <summary>
		/// A directory attribute name, not a route.
		/// </summary>
		public const string AdmAnyChildOfTypeAttributeName = "adm-AnyChildOfType";

		/// <summary>
		/// Prefix for virtual attribute names; derived names are appended directly, with no
		/// separator.
		/// </summary>
		public const string VirtualAttributePrefix = "admweb-virtual";
		/// <summary>
		/// Yields "admweb-virtualO365CreateAccount".
		/// </summary>
		public const string VirtualAttributeCreateO365Account = VirtualAttributePrefix + "O365CreateAccount";

		/// <summary>
		/// Display text, not a route.
		/// </summary>
		public const string Microsoft365 = "Microsoft 365";
	}
}
