namespace Daldalio.Adaxes.Web.Common.Resources.Customizable {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Reports {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Reports() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Daldalio.Adaxes.Web.Common.Resources.Customizable.Reports", typeof(Reports).Assembly);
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
        
        internal static string AllReportsTitle {
            get {
                return ResourceManager.GetString("AllReportsTitle", resourceCulture);
            }
        }
        
        internal static string AvailableColumnsTitle {
            get {
                return ResourceManager.GetString("AvailableColumnsTitle", resourceCulture);
            }
        }
        
        internal static string Chart {
            get {
                return ResourceManager.GetString("Chart", resourceCulture);
            }
        }
        
        internal static string ChooseCheduledTaskStepHeader {
            get {
                return ResourceManager.GetString("ChooseCheduledTaskStepHeader", resourceCulture);
            }
        }
        
        internal static string Columns {
            get {
                return ResourceManager.GetString("Columns", resourceCulture);
            }
        }
        
        internal static string ColumnsCustomSettings {
            get {
                return ResourceManager.GetString("ColumnsCustomSettings", resourceCulture);
            }
        }
        
        internal static string ColumnSettings {
            get {
                return ResourceManager.GetString("ColumnSettings", resourceCulture);
            }
        }
        
        internal static string ColumnsNotSpecifiedErrorMessage {
            get {
                return ResourceManager.GetString("ColumnsNotSpecifiedErrorMessage", resourceCulture);
            }
        }
        
        internal static string ColumnsUseDefault {
            get {
                return ResourceManager.GetString("ColumnsUseDefault", resourceCulture);
            }
        }
        
        internal static string ConfigureGenerationSettingsStepHeader {
            get {
                return ResourceManager.GetString("ConfigureGenerationSettingsStepHeader", resourceCulture);
            }
        }
        
        internal static string CustomTitle {
            get {
                return ResourceManager.GetString("CustomTitle", resourceCulture);
            }
        }
        
        internal static string DeliveryEmail {
            get {
                return ResourceManager.GetString("DeliveryEmail", resourceCulture);
            }
        }
        
        internal static string DeliveryFileOverwriteDontSave {
            get {
                return ResourceManager.GetString("DeliveryFileOverwriteDontSave", resourceCulture);
            }
        }
        
        internal static string DeliveryFileOverwriteIncrementFileName {
            get {
                return ResourceManager.GetString("DeliveryFileOverwriteIncrementFileName", resourceCulture);
            }
        }
        
        internal static string DeliveryFileOverwriteOverwrite {
            get {
                return ResourceManager.GetString("DeliveryFileOverwriteOverwrite", resourceCulture);
            }
        }
        
        internal static string DeliveryShare {
            get {
                return ResourceManager.GetString("DeliveryShare", resourceCulture);
            }
        }
        
        internal static string DeliveryShareFilePath {
            get {
                return ResourceManager.GetString("DeliveryShareFilePath", resourceCulture);
            }
        }
        
        internal static string DeliverySkipEmpty {
            get {
                return ResourceManager.GetString("DeliverySkipEmpty", resourceCulture);
            }
        }
        
        internal static string DeliveryUnspecifiedMessage {
            get {
                return ResourceManager.GetString("DeliveryUnspecifiedMessage", resourceCulture);
            }
        }
        
        internal static string DocumentFormatCsv {
            get {
                return ResourceManager.GetString("DocumentFormatCsv", resourceCulture);
            }
        }
        
        internal static string DocumentFormatHtml {
            get {
                return ResourceManager.GetString("DocumentFormatHtml", resourceCulture);
            }
        }
        
        internal static string DocumentFormatPdf {
            get {
                return ResourceManager.GetString("DocumentFormatPdf", resourceCulture);
            }
        }
        
        internal static string DocumentFormatRtf {
            get {
                return ResourceManager.GetString("DocumentFormatRtf", resourceCulture);
            }
        }
        
        internal static string DocumentFormatXlsx {
            get {
                return ResourceManager.GetString("DocumentFormatXlsx", resourceCulture);
            }
        }
        
        internal static string EmailNotConfiguredError {
            get {
                return ResourceManager.GetString("EmailNotConfiguredError", resourceCulture);
            }
        }
        
        internal static string EmptyScope {
            get {
                return ResourceManager.GetString("EmptyScope", resourceCulture);
            }
        }
        
        internal static string ErrorNoScopeIsSpecified {
            get {
                return ResourceManager.GetString("ErrorNoScopeIsSpecified", resourceCulture);
            }
        }
        
        internal static string ErrorRemoveScheduleAdminAssignmentTemplate {
            get {
                return ResourceManager.GetString("ErrorRemoveScheduleAdminAssignmentTemplate", resourceCulture);
            }
        }
        
        internal static string ErrorScheduledTaskNotSelfSchedulingTemplate_Srv {
            get {
                return ResourceManager.GetString("ErrorScheduledTaskNotSelfSchedulingTemplate_Srv", resourceCulture);
            }
        }
        
        internal static string FilenameTitle {
            get {
                return ResourceManager.GetString("FilenameTitle", resourceCulture);
            }
        }
        
        internal static string FilePathDialogTitle {
            get {
                return ResourceManager.GetString("FilePathDialogTitle", resourceCulture);
            }
        }
        
        internal static string GenerateReport {
            get {
                return ResourceManager.GetString("GenerateReport", resourceCulture);
            }
        }
        
        internal static string GroupByColumnLabel {
            get {
                return ResourceManager.GetString("GroupByColumnLabel", resourceCulture);
            }
        }
        
        internal static string IncludeGenerationDate {
            get {
                return ResourceManager.GetString("IncludeGenerationDate", resourceCulture);
            }
        }
        
        internal static string IncludeNumberOfObjectsLabel {
            get {
                return ResourceManager.GetString("IncludeNumberOfObjectsLabel", resourceCulture);
            }
        }
        
        internal static string IncludeReportDescription {
            get {
                return ResourceManager.GetString("IncludeReportDescription", resourceCulture);
            }
        }
        
        internal static string InvalidNetworkPathMessage {
            get {
                return ResourceManager.GetString("InvalidNetworkPathMessage", resourceCulture);
            }
        }
        
        internal static string InvaliFilenameMessage {
            get {
                return ResourceManager.GetString("InvaliFilenameMessage", resourceCulture);
            }
        }
        
        internal static string Navigation {
            get {
                return ResourceManager.GetString("Navigation", resourceCulture);
            }
        }
        
        internal static string NetworkPathExample {
            get {
                return ResourceManager.GetString("NetworkPathExample", resourceCulture);
            }
        }
        
        internal static string NetworkPathTitle {
            get {
                return ResourceManager.GetString("NetworkPathTitle", resourceCulture);
            }
        }
        
        internal static string NoTasksForSelfScheduling {
            get {
                return ResourceManager.GetString("NoTasksForSelfScheduling", resourceCulture);
            }
        }
        
        internal static string OverviewTitle {
            get {
                return ResourceManager.GetString("OverviewTitle", resourceCulture);
            }
        }
        
        internal static string ParameterFilterExampleValueReference {
            get {
                return ResourceManager.GetString("ParameterFilterExampleValueReference", resourceCulture);
            }
        }
        
        internal static string ParameterTemplateDescription {
            get {
                return ResourceManager.GetString("ParameterTemplateDescription", resourceCulture);
            }
        }
        
        internal static string ParameterTemplateExample {
            get {
                return ResourceManager.GetString("ParameterTemplateExample", resourceCulture);
            }
        }
        
        internal static string ParameterTextExampleValueReference {
            get {
                return ResourceManager.GetString("ParameterTextExampleValueReference", resourceCulture);
            }
        }
        
        internal static string ParentDeletedMessage {
            get {
                return ResourceManager.GetString("ParentDeletedMessage", resourceCulture);
            }
        }
        
        internal static string ParentUnavailableMessage {
            get {
                return ResourceManager.GetString("ParentUnavailableMessage", resourceCulture);
            }
        }
        
        internal static string PartialResultWarning_Srv {
            get {
                return ResourceManager.GetString("PartialResultWarning_Srv", resourceCulture);
            }
        }
        
        internal static string PinnedReportTitle {
            get {
                return ResourceManager.GetString("PinnedReportTitle", resourceCulture);
            }
        }
        
        internal static string PinnedReportTitleLabel {
            get {
                return ResourceManager.GetString("PinnedReportTitleLabel", resourceCulture);
            }
        }
        
        internal static string PinnedReportTitleShort {
            get {
                return ResourceManager.GetString("PinnedReportTitleShort", resourceCulture);
            }
        }
        
        internal static string PinReportDialogTitle {
            get {
                return ResourceManager.GetString("PinReportDialogTitle", resourceCulture);
            }
        }
        
        internal static string PinReportDialogTitleTemplate {
            get {
                return ResourceManager.GetString("PinReportDialogTitleTemplate", resourceCulture);
            }
        }
        
        internal static string QuickFind {
            get {
                return ResourceManager.GetString("QuickFind", resourceCulture);
            }
        }
        
        internal static string Recent {
            get {
                return ResourceManager.GetString("Recent", resourceCulture);
            }
        }
        
        internal static string RememberReportSettings {
            get {
                return ResourceManager.GetString("RememberReportSettings", resourceCulture);
            }
        }
        
        internal static string ReportArgumentsEmptyMsg {
            get {
                return ResourceManager.GetString("ReportArgumentsEmptyMsg", resourceCulture);
            }
        }
        
        internal static string ReportChartDisabledErrorMessage {
            get {
                return ResourceManager.GetString("ReportChartDisabledErrorMessage", resourceCulture);
            }
        }
        
        internal static string ReportChartLog {
            get {
                return ResourceManager.GetString("ReportChartLog", resourceCulture);
            }
        }
        
        internal static string ReportColumnTitle {
            get {
                return ResourceManager.GetString("ReportColumnTitle", resourceCulture);
            }
        }
        
        internal static string ReportDataRetrievalLog {
            get {
                return ResourceManager.GetString("ReportDataRetrievalLog", resourceCulture);
            }
        }
        
        internal static string ReportDisabled {
            get {
                return ResourceManager.GetString("ReportDisabled", resourceCulture);
            }
        }
        
        internal static string ReportDisabledErrorMessage {
            get {
                return ResourceManager.GetString("ReportDisabledErrorMessage", resourceCulture);
            }
        }
        
        internal static string ReportGenerationLog {
            get {
                return ResourceManager.GetString("ReportGenerationLog", resourceCulture);
            }
        }
        
        internal static string ReportLabel {
            get {
                return ResourceManager.GetString("ReportLabel", resourceCulture);
            }
        }
        
        internal static string ReportLogErrorsTitleTemplate {
            get {
                return ResourceManager.GetString("ReportLogErrorsTitleTemplate", resourceCulture);
            }
        }
        
        internal static string ReportLogErrorTitle {
            get {
                return ResourceManager.GetString("ReportLogErrorTitle", resourceCulture);
            }
        }
        
        internal static string ReportLogMessagesTitleTemplate {
            get {
                return ResourceManager.GetString("ReportLogMessagesTitleTemplate", resourceCulture);
            }
        }
        
        internal static string ReportLogMessageTitle {
            get {
                return ResourceManager.GetString("ReportLogMessageTitle", resourceCulture);
            }
        }
        
        internal static string ReportLogWarningsTitleTemplate {
            get {
                return ResourceManager.GetString("ReportLogWarningsTitleTemplate", resourceCulture);
            }
        }
        
        internal static string ReportLogWarningTitle {
            get {
                return ResourceManager.GetString("ReportLogWarningTitle", resourceCulture);
            }
        }
        
        internal static string ReportNotExist {
            get {
                return ResourceManager.GetString("ReportNotExist", resourceCulture);
            }
        }
        
        internal static string ReportOverrideParamNotExistTemplate_Srv {
            get {
                return ResourceManager.GetString("ReportOverrideParamNotExistTemplate_Srv", resourceCulture);
            }
        }
        
        internal static string ReportOverrideParamsNotExistTemplate_Srv {
            get {
                return ResourceManager.GetString("ReportOverrideParamsNotExistTemplate_Srv", resourceCulture);
            }
        }
        
        internal static string ReportOverviewDisabledErrorMessage {
            get {
                return ResourceManager.GetString("ReportOverviewDisabledErrorMessage", resourceCulture);
            }
        }
        
        internal static string ReportParametersDialogTitle {
            get {
                return ResourceManager.GetString("ReportParametersDialogTitle", resourceCulture);
            }
        }
        
        internal static string ReportParamsNotAvailScConfMes {
            get {
                return ResourceManager.GetString("ReportParamsNotAvailScConfMes", resourceCulture);
            }
        }
        
        internal static string ReportParamsNotAvailScConfTitle {
            get {
                return ResourceManager.GetString("ReportParamsNotAvailScConfTitle", resourceCulture);
            }
        }
        
        internal static string ReportPin {
            get {
                return ResourceManager.GetString("ReportPin", resourceCulture);
            }
        }
        
        internal static string ReportsCannotBeGeneratedDisabled {
            get {
                return ResourceManager.GetString("ReportsCannotBeGeneratedDisabled", resourceCulture);
            }
        }
        
        internal static string ReportScopeNotAvailabeMessage {
            get {
                return ResourceManager.GetString("ReportScopeNotAvailabeMessage", resourceCulture);
            }
        }
        
        internal static string ReportScopeNotAvailabeTitle {
            get {
                return ResourceManager.GetString("ReportScopeNotAvailabeTitle", resourceCulture);
            }
        }
        
        internal static string ReportScopeNotAvailable {
            get {
                return ResourceManager.GetString("ReportScopeNotAvailable", resourceCulture);
            }
        }
        
        internal static string ReportSearchPlaceholder {
            get {
                return ResourceManager.GetString("ReportSearchPlaceholder", resourceCulture);
            }
        }
        
        internal static string ReportTimeout {
            get {
                return ResourceManager.GetString("ReportTimeout", resourceCulture);
            }
        }
        
        internal static string ReportTopRecordsChartEmpty {
            get {
                return ResourceManager.GetString("ReportTopRecordsChartEmpty", resourceCulture);
            }
        }
        
        internal static string ReportUnpin {
            get {
                return ResourceManager.GetString("ReportUnpin", resourceCulture);
            }
        }
        
        internal static string ReportUnpinConfirmation {
            get {
                return ResourceManager.GetString("ReportUnpinConfirmation", resourceCulture);
            }
        }
        
        internal static string ReportUnpinFullTitle {
            get {
                return ResourceManager.GetString("ReportUnpinFullTitle", resourceCulture);
            }
        }
        
        internal static string RescheduleReportConfirmationMultiTemplate {
            get {
                return ResourceManager.GetString("RescheduleReportConfirmationMultiTemplate", resourceCulture);
            }
        }
        
        internal static string RescheduleReportConfirmationTemplate {
            get {
                return ResourceManager.GetString("RescheduleReportConfirmationTemplate", resourceCulture);
            }
        }
        
        internal static string Schedule {
            get {
                return ResourceManager.GetString("Schedule", resourceCulture);
            }
        }
        
        internal static string ScheduledByAdminUnscheduleError {
            get {
                return ResourceManager.GetString("ScheduledByAdminUnscheduleError", resourceCulture);
            }
        }
        
        internal static string ScheduledReportsDeliveryEmailColumnTitle {
            get {
                return ResourceManager.GetString("ScheduledReportsDeliveryEmailColumnTitle", resourceCulture);
            }
        }
        
        internal static string ScheduledReportsDeliveryShareColumnTitle {
            get {
                return ResourceManager.GetString("ScheduledReportsDeliveryShareColumnTitle", resourceCulture);
            }
        }
        
        internal static string ScheduledReportsEmptyMessage {
            get {
                return ResourceManager.GetString("ScheduledReportsEmptyMessage", resourceCulture);
            }
        }
        
        internal static string ScheduledReportsNoEmailTitle_Srv {
            get {
                return ResourceManager.GetString("ScheduledReportsNoEmailTitle_Srv", resourceCulture);
            }
        }
        
        internal static string ScheduledReportsNoEmailWarning_Srv {
            get {
                return ResourceManager.GetString("ScheduledReportsNoEmailWarning_Srv", resourceCulture);
            }
        }
        
        internal static string ScheduledReportsPathEmpty_Srv {
            get {
                return ResourceManager.GetString("ScheduledReportsPathEmpty_Srv", resourceCulture);
            }
        }
        
        internal static string ScheduledReportsPathInvalidTemplate_Srv {
            get {
                return ResourceManager.GetString("ScheduledReportsPathInvalidTemplate_Srv", resourceCulture);
            }
        }
        
        internal static string ScheduledReportsPathInvalidValueReferencesTemplate_Srv {
            get {
                return ResourceManager.GetString("ScheduledReportsPathInvalidValueReferencesTemplate_Srv", resourceCulture);
            }
        }
        
        internal static string ScheduledReportsPathInvalidValueReferenceTemplate_Srv {
            get {
                return ResourceManager.GetString("ScheduledReportsPathInvalidValueReferenceTemplate_Srv", resourceCulture);
            }
        }
        
        internal static string ScheduledReportsTitle {
            get {
                return ResourceManager.GetString("ScheduledReportsTitle", resourceCulture);
            }
        }
        
        internal static string ScheduledTitle {
            get {
                return ResourceManager.GetString("ScheduledTitle", resourceCulture);
            }
        }
        
        internal static string ScheduleReportTitle {
            get {
                return ResourceManager.GetString("ScheduleReportTitle", resourceCulture);
            }
        }
        
        internal static string Scheduling {
            get {
                return ResourceManager.GetString("Scheduling", resourceCulture);
            }
        }
        
        internal static string Scope {
            get {
                return ResourceManager.GetString("Scope", resourceCulture);
            }
        }
        
        internal static string ScopeTemplateGroupMembersDescription {
            get {
                return ResourceManager.GetString("ScopeTemplateGroupMembersDescription", resourceCulture);
            }
        }
        
        internal static string ScopeTemplateGroupMembersExample {
            get {
                return ResourceManager.GetString("ScopeTemplateGroupMembersExample", resourceCulture);
            }
        }
        
        internal static string ScopeTemplateLocationDescription {
            get {
                return ResourceManager.GetString("ScopeTemplateLocationDescription", resourceCulture);
            }
        }
        
        internal static string ScopeTemplateLocationExample {
            get {
                return ResourceManager.GetString("ScopeTemplateLocationExample", resourceCulture);
            }
        }
        
        internal static string ScopeTemplateManagedByDescription {
            get {
                return ResourceManager.GetString("ScopeTemplateManagedByDescription", resourceCulture);
            }
        }
        
        internal static string ScopeTemplateManagedObjectsExample {
            get {
                return ResourceManager.GetString("ScopeTemplateManagedObjectsExample", resourceCulture);
            }
        }
        
        internal static string ScopeTemplateObjectDescription {
            get {
                return ResourceManager.GetString("ScopeTemplateObjectDescription", resourceCulture);
            }
        }
        
        internal static string ScopeTemplateObjectExample {
            get {
                return ResourceManager.GetString("ScopeTemplateObjectExample", resourceCulture);
            }
        }
        
        internal static string ScopeTemplateSubordinatesDescription {
            get {
                return ResourceManager.GetString("ScopeTemplateSubordinatesDescription", resourceCulture);
            }
        }
        
        internal static string ScopeTemplateSubordinatesExample {
            get {
                return ResourceManager.GetString("ScopeTemplateSubordinatesExample", resourceCulture);
            }
        }
        
        internal static string SelectColumnDialogTitle {
            get {
                return ResourceManager.GetString("SelectColumnDialogTitle", resourceCulture);
            }
        }
        
        internal static string SelectedColumnsTitle {
            get {
                return ResourceManager.GetString("SelectedColumnsTitle", resourceCulture);
            }
        }
        
        internal static string SelectedReportCountPluralTemplate {
            get {
                return ResourceManager.GetString("SelectedReportCountPluralTemplate", resourceCulture);
            }
        }
        
        internal static string SelectedReportCountSingle {
            get {
                return ResourceManager.GetString("SelectedReportCountSingle", resourceCulture);
            }
        }
        
        internal static string SelectReportAndCustomTitleStepHeader {
            get {
                return ResourceManager.GetString("SelectReportAndCustomTitleStepHeader", resourceCulture);
            }
        }
        
        internal static string SelectReportScopeTitle {
            get {
                return ResourceManager.GetString("SelectReportScopeTitle", resourceCulture);
            }
        }
        
        internal static string SelectReportTitle {
            get {
                return ResourceManager.GetString("SelectReportTitle", resourceCulture);
            }
        }
        
        internal static string SelfScheduledReportTitle {
            get {
                return ResourceManager.GetString("SelfScheduledReportTitle", resourceCulture);
            }
        }
        
        internal static string SortByColumnLabel {
            get {
                return ResourceManager.GetString("SortByColumnLabel", resourceCulture);
            }
        }
        
        internal static string SpecifyCustomTitleStepHeader {
            get {
                return ResourceManager.GetString("SpecifyCustomTitleStepHeader", resourceCulture);
            }
        }
        
        internal static string SpecifyDeliveryOptionsStepHeader {
            get {
                return ResourceManager.GetString("SpecifyDeliveryOptionsStepHeader", resourceCulture);
            }
        }
        
        internal static string Unschedule {
            get {
                return ResourceManager.GetString("Unschedule", resourceCulture);
            }
        }
        
        internal static string UnscheduleNonSelfServiceReportErrorTemplate {
            get {
                return ResourceManager.GetString("UnscheduleNonSelfServiceReportErrorTemplate", resourceCulture);
            }
        }
        
        internal static string UnscheduleReport {
            get {
                return ResourceManager.GetString("UnscheduleReport", resourceCulture);
            }
        }
        
        internal static string UnscheduleReportConfirmation {
            get {
                return ResourceManager.GetString("UnscheduleReportConfirmation", resourceCulture);
            }
        }
        
        internal static string UnscheduleReportConfirmationTemplate {
            get {
                return ResourceManager.GetString("UnscheduleReportConfirmationTemplate", resourceCulture);
            }
        }
        
        internal static string UnscheduleReportsConfirmationTemplate {
            get {
                return ResourceManager.GetString("UnscheduleReportsConfirmationTemplate", resourceCulture);
            }
        }
        
        internal static string UnschedulingTemplate {
            get {
                return ResourceManager.GetString("UnschedulingTemplate", resourceCulture);
            }
        }
        
        internal static string WarningRemoveScheduleAdminAssignmentTemplate {
            get {
                return ResourceManager.GetString("WarningRemoveScheduleAdminAssignmentTemplate", resourceCulture);
            }
        }
    }
}
