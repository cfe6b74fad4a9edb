/*
 * Builds the list of reports that scheduled tasks deliver to the current user. BuildListItems
 * loads every scheduled task from the backend and keeps the tasks that return reports for the
 * current user. It then finds reports that share a name but differ in id, and adds one custom list
 * item per task/report pair. Each item's computed display name, format, delivery and title values
 * are packed into key-value columns. The nested ScheduledReportDtoFactory later reads those
 * columns back into ScheduledReportDto entities. The authenticated user and the report container
 * DN are resolved lazily and cached for the lifetime of the instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Json;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Documents;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Dto;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Export;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.ValueReferences;

namespace Daldalio.Adaxes.Web.Core.Reports
{
    [ServiceRegistration(typeof(ISelfScheduledReportListItemsBuilder))]
    public class SelfScheduledReportListItemsBuilder : ISelfScheduledReportListItemsBuilder
    {
        public SelfScheduledReportListItemsBuilder(
            IDirectoryObjectProvider objectProvider,
            IResourceProvider resources,
            IValueReferenceUtils valueRefsUtils,
            IAuthenticatedUserInfoProvider authUserProvider)
        {
            this.objectProvider = objectProvider;
            this.resources = resources;
            this.valueRefsUtils = valueRefsUtils;
            // The user lookup is deferred, so it happens only when a delivery column needs the
            // user's mail or value-reference resolution.
            this.authUser = new Lazy<IDirectoryObject>(() => GetAuthUser(authUserProvider));
        }


        /// <summary>
        /// The container DN is read on first use and cached. This read is not synchronized. It is
        /// needed only when a name conflict forces a path-based display name.
        /// </summary>
        private string ReportContainerDN
        {
            get
            {
                if (this.reportContainerDN == null)
                {
                    var reportContainer = this.objectProvider.GetWellKnownObject(WellKnownDirectoryObject.Reports);
                    this.reportContainerDN = reportContainer.GetObjectDN();
                }
                return this.reportContainerDN;
            }
        }


        public async Task<IListItems> BuildListItems()
        {
            var listItemsBuilderFactory = (await this.objectProvider.GetWellKnownObjectAsync(WellKnownDirectoryObject.BackendRootDse).ConfigureAwait(false)).As<IListItemsBuilderFactory>();
            var listItemsBuilder = listItemsBuilderFactory.CreateListItemsBuilder();
            // The custom entity factory is set before any item is added, so every item is later
            // turned into a ScheduledReportDto.
            listItemsBuilder.CustomEntityFactory = new ScheduledReportDtoFactory();

            var scheduledTasks = await this.GetScheduledTasks().ConfigureAwait(false);
            // This is null when no names conflict, which is why the next lookup uses ?. with a
            // false fallback.
            var reportNamesWithConflictingReportIds = this.GetReportIdsWithNameConflict(scheduledTasks);

            foreach (var taskInfo in scheduledTasks)
            {
                foreach (var reportData in taskInfo.ScheduledReports)
                {
                    string reportId = reportData.Report.ReportId;

                    // Reports whose name collides with a different report get a container-relative
                    // path name so they can be told apart. All other reports keep their plain
                    // name.
                    string displayName = this.BuildReportName(reportData.Report, reportNamesWithConflictingReportIds?.Contains(reportId) ?? false);
                    // A null or empty custom title falls back to the report's own name.
                    string documentTitle = !string.IsNullOrEmpty(reportData.CustomTitle) ? reportData.CustomTitle : reportData.Report.ReportName;
                    string formatColumnValue = this.GetFormatColumnValue(reportData.Document);
                    string deliveryColumnValue = this.GetDeliveryColumnValue(reportData.Delivery, documentTitle);

                    var scheduleDataDto = reportData.ToDto();
                    // The objectGuid entry parses reportId as a Guid, so a report id that is not a
                    // Guid string throws FormatException here.
                    IAdmKeyValuePair[] customData = new IAdmKeyValuePair[]
                    {
                        new AdmKeyValuePair("objectGuid", new Guid(reportId).ToByteArray()),
                        new AdmKeyValuePair("distinguishedName", reportData.Report.GetObjectDN()),
                        new AdmKeyValuePair("adm-ScheduledReportData", JsonSerializationHelper.Serialize(scheduleDataDto)),
                        new AdmKeyValuePair("adm-ScheduledTaskID", taskInfo.TaskId.ToByteArray()),
                        new AdmKeyValuePair("adm-SchedulePeriodType", (int)taskInfo.RecurrencePatternType),
                        new AdmKeyValuePair("adm-VirtualColumnReportFormat", formatColumnValue),
                        new AdmKeyValuePair("adm-VirtualColumnReportDelivery", deliveryColumnValue),
                        new AdmKeyValuePair("adm-VirtualColumnReportDocumentTitle", documentTitle),
                    };
                    // The item's custom columns are the entries of the customData array built just
                    // above.
                    listItemsBuilder.AddCustomItem(0, displayName, null, customData);
                }
            }

            // The builder is marked complete before its Result is read.
            listItemsBuilder.SetCompleted();
            return listItemsBuilder.Result;
        }


        /// <summary>
        /// Tasks that return no reports for the current user are dropped, so every
        /// ScheduledTaskInfo in the result has at least one report.
        /// </summary>
        private async Task<IList<ScheduledTaskInfo>> GetScheduledTasks()
        {
            IReportScheduledTask[] scheduledTasks = await (await this.objectProvider.GetWellKnownObjectAsync(WellKnownDirectoryObject.BackendRootDse).ConfigureAwait(false))
                .As<IReportScheduledTaskQueries>().GetScheduledTasksAsync().ConfigureAwait(false);

            // The capacity is the total task count, an upper bound because empty tasks are
            // skipped.
            var result = new List<ScheduledTaskInfo>(scheduledTasks.Length);
            foreach (var task in scheduledTasks)
            {
                IList<IScheduledReportData> reports = task.GetReportsScheduledForCurrentUser();
                if (reports.Count > 0)
                {
                    var recurrencePattern = task.RecurrenceType;
                    result.Add(new ScheduledTaskInfo(task.TaskId, recurrencePattern, reports));
                }
            }
            return result;
        }


        /// <summary>
        /// Returns the report ids (not the names) whose name is shared with a different report id,
        /// or null if there are none. Names are compared case-insensitively with invariant culture,
        /// and ids are compared ordinally. For example, "Users" with id A, then "users" with id B,
        /// then "Users" with id A again gives {A, B}. The repeat of A is the same report in another
        /// task, so it adds no conflict.
        /// </summary>
        private HashSet<string> GetReportIdsWithNameConflict(IList<ScheduledTaskInfo> scheduledTasks)
        {
            var idComparer = StringComparer.Ordinal;
            var reportNamesToIds = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            HashSet<string> reportNamesWithConflictingReportIds = null;
            foreach (var taskInfo in scheduledTasks)
            {
                foreach (var reportData in taskInfo.ScheduledReports)
                {
                    string reportName = reportData.Report.ReportName;
                    string reportId = reportData.Report.ReportId;
                    if (!reportNamesToIds.TryGetValue(reportName, out string existingReportId))
                    {
                        reportNamesToIds.Add(reportName, reportId);
                    }
                    else if (!idComparer.Equals(existingReportId, reportId))
                    {
                        if (reportNamesWithConflictingReportIds == null)
                        {
                            reportNamesWithConflictingReportIds = new HashSet<string>(idComparer);
                        }
                        reportNamesWithConflictingReportIds.Add(existingReportId);
                        reportNamesWithConflictingReportIds.Add(reportId);
                    }
                }
            }
            return reportNamesWithConflictingReportIds;
        }


        /// <summary>
        /// Maps the document type to the text shown in the Format column. Any type not listed gives
        /// null, which leaves the column empty.
        /// </summary>
        private string GetFormatColumnValue(IReportDocument document)
        {
            switch (document.Type)
            {
                case DocumentType.Pdf:
                    return "PDF";
                case DocumentType.Csv:
                    return "CSV";
                case DocumentType.Html:
                    return "HTML";
                case DocumentType.Xlsx:
                    return "XLSX";
                case DocumentType.Rtf:
                    return "RTF";
                default:
                    return null;
            }
        }


        /// <summary>
        /// Builds the Delivery column text. It joins the email target and the file target with ", "
        /// when both are enabled. It returns the single enabled one when only one is, and null when
        /// neither is.
        /// </summary>
        private string GetDeliveryColumnValue(ReportDeliveryDto delivery, string title)
        {
            string emailColumnValue = null;
            if (delivery.EmailDelivery?.Enabled ?? false)
            {
                // If the user could not be loaded or has no mail value, the column shows the
                // localized text "Email (N/A)" instead.
                emailColumnValue = this.authUser.Value?.GetPropertyValue<string>("mail") 
                    ?? string.Format(CultureInfo.CurrentCulture, "{0} ({1})", this.resources.GetString("Common.Email"), this.resources.GetString("Common.NA"));
            }

            string fileDeliveryColumnValue = null;
            if (delivery.FileDelivery?.Enabled ?? false)
            {
                // adm-ReportTitle is exposed to the path and filename expressions, so they can
                // embed the document title.
                var customProperties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
                {
                    { "adm-ReportTitle", title },
                };

                var resolveArgs = new ResolveValueReferencesParams()
                {
                    Expression = delivery.FileDelivery.NetworkPath,
                    DirectoryObject = this.authUser.Value,
                    CustomProperties = customProperties,
                    ResultType = DirectoryValueType.String,
                };
                // Null resolutions become empty strings so that the concatenation below never
                // fails.
                string path = (string)this.valueRefsUtils.Resolve(resolveArgs) ?? string.Empty;

                // The same arguments are reused, with only the expression swapped, so the filename
                // resolves against the same user and title.
                resolveArgs.Expression = delivery.FileDelivery.Filename;
                string filename = (string)this.valueRefsUtils.Resolve(resolveArgs) ?? string.Empty;

                // Ensures exactly one separator before the filename. For example, "\\srv\share"
                // plus "a.pdf" gives "\\srv\share\a.pdf". An empty path still yields "\" plus the
                // filename, so an enabled file delivery is never empty.
                if (!path.EndsWith("\\"))
                {
                    path += "\\";
                }
                fileDeliveryColumnValue = path + filename;
            }

            if (!string.IsNullOrEmpty(emailColumnValue) && !string.IsNullOrEmpty(fileDeliveryColumnValue))
            {
                return string.Format(CultureInfo.CurrentCulture, "{0}, {1}", emailColumnValue, fileDeliveryColumnValue);
            }
            else if (!string.IsNullOrEmpty(emailColumnValue))
            {
                return emailColumnValue;
            }
            else if (!string.IsNullOrEmpty(fileDeliveryColumnValue))
            {
                return fileDeliveryColumnValue;
            }
            return null;
        }


        /// <summary>
        /// With includePath set, the plain report name is replaced by a name built from the
        /// report's DN relative to the reports container DN.
        /// </summary>
        private string BuildReportName(IReport report, bool includePath)
        {
            string displayName = report.ReportName;
            if (includePath)
            {
                displayName = DisplayNameBuilder.GetConfigObjectName(report.GetObjectDN(), this.ReportContainerDN);
            }
            return displayName;
        }

        
        /// <summary>
        /// A user the caller is not permitted to read becomes null, and the email column then shows
        /// the N/A text. Any other exception propagates out of the Lazy value.
        /// </summary>
        private static IDirectoryObject GetAuthUser(IAuthenticatedUserInfoProvider authUserProvider)
        {
            try
            {
                return authUserProvider.GetAuthUser();
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
            
        }


        /// <summary>
        /// Turns a list item's custom columns, as written by BuildListItems, back into a
        /// ScheduledReportDto.
        /// </summary>
        private class ScheduledReportDtoFactory : ListItemCustomEntityFactory
        {
            public override string[] GetRequiredColumnNames()
            {
                // The Format, Delivery and period-type columns are display-only, so they are not
                // requested here.
                return new[] { "objectGuid", "distinguishedName", "adm-ScheduledReportData", "adm-ScheduledTaskID", "adm-VirtualColumnReportDocumentTitle" };
            }

            public override object CreateEntity(int icon, IListItemValues itemValues)
            {
                if (itemValues == null)
                {
                    throw new ArgumentNullException(nameof(itemValues));
                }

                var id = new Guid((byte[])itemValues.GetColumnValue("objectGuid"));
                string dn = (string)itemValues.GetColumnValue("distinguishedName");
                // The TryDeserialize result is ignored, so an entity is still created when the
                // schedule data fails to parse.
                JsonSerializationHelper.TryDeserialize(
                    (string)itemValues.GetColumnValue("adm-ScheduledReportData"),
                    out ReportScheduleDataDto scheduleData
                );
                var taskId = new Guid((byte[])itemValues.GetColumnValue("adm-ScheduledTaskID"));
                var documentTitle = (string)itemValues.GetColumnValue("adm-VirtualColumnReportDocumentTitle");

                // The entity's DisplayName is the document title, not the list item's display
                // name, which may be a path.
                var scheduledReportDto = new ScheduledReportDto(id, dn, scheduleData, taskId) { DisplayName = documentTitle };
                return scheduledReportDto;
            }

            /// <summary>
            /// Every item is typed as an on-premise adm-Report directory object.
            /// </summary>
            public override ListItemTypeInfo CreateTypeInfo(int count)
            {
                return new ListItemTypeInfo(
                    count,
                    ListItemEntityType.DirectoryObject,
                    new DirectoryObjectEntitySubtype(Models.Directory.DirectoryObjectTypeCode.Report, "adm-Report", DirectoryTypes.OnPremise)
                );
            }
        }


        /// <summary>
        /// Holds a task id, its recurrence type and the reports that task returned for the current
        /// user.
        /// </summary>
        private class ScheduledTaskInfo
        {
            public Guid TaskId { get; }


            public RecurrencePatternType RecurrencePatternType { get; }


            public IList<IScheduledReportData> ScheduledReports { get; }


            public ScheduledTaskInfo(Guid taskId, RecurrencePatternType recurrencePatternType, IList<IScheduledReportData> scheduledReports)
            {
                this.TaskId = taskId;
                this.RecurrencePatternType = recurrencePatternType;
                this.ScheduledReports = scheduledReports;
            }
        }


        /// <summary>
        /// Null until ReportContainerDN is first read.
        /// </summary>
        private string reportContainerDN;
        private readonly IDirectoryObjectProvider objectProvider;
        private readonly IResourceProvider resources;
        private readonly IValueReferenceUtils valueRefsUtils;
        private readonly Lazy<IDirectoryObject> authUser;
    }
}
