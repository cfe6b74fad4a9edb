using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Json;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Documents;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Dto;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Export;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.ValueReferences;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.App.Reports
{
    /// <summary>
    /// Builds the list of reports the signed-in user has scheduled for themselves. Each task/report
    /// pair becomes one custom item, so the same report can appear once per task.
    /// </summary>
    [ServiceRegistration(typeof(ISelfScheduledReportListItemsBuilder))]
    public class SelfScheduledReportListItemsBuilder : ISelfScheduledReportListItemsBuilder
    {
        private class ScheduledTaskInfo
        {
            public Guid TaskId { get; }
            public RecurrencePatternType RecurrencePatternType { get; }
            public IList<IScheduledReportData> ScheduledReports { get; }

            public ScheduledTaskInfo(
                Guid taskId,
                RecurrencePatternType recurrencePatternType,
                IList<IScheduledReportData> scheduledReports)
            {
                this.TaskId = taskId;
                this.RecurrencePatternType = recurrencePatternType;
                this.ScheduledReports = scheduledReports;
            }
        }

        private readonly IDirectoryObjectProvider objectProvider;
        private readonly IResourceProvider resources;
        private readonly IValueReferenceUtils valueRefsUtils;
        private string reportContainerDN;
        /// <summary>
        /// This is lazy so that the user is looked up only when a delivery column needs it. It is
        /// null when the lookup is refused.
        /// </summary>
        private readonly Lazy<IDirectoryObject> authUser;

        public SelfScheduledReportListItemsBuilder(
            IDirectoryObjectProvider objectProvider,
            IResourceProvider resources,
            IValueReferenceUtils valueRefsUtils,
            IAuthenticatedUserInfoProvider authUserProvider)
        {
            this.objectProvider = objectProvider;
            this.resources = resources;
            this.valueRefsUtils = valueRefsUtils;
            this.authUser = new Lazy<IDirectoryObject>(() => GetAuthUser(authUserProvider));
        }

        /// <summary>
        /// The container DN is cached after the first read and is only needed when report names
        /// collide.
        /// </summary>
        private string ReportContainerDN
        {
            get
            {
                if (reportContainerDN == null)
                {
                    var reportContainer = objectProvider.GetWellKnownObject(WellKnownDirectoryObject.ReportContainer);
                    reportContainerDN = reportContainer.GetObjectDN();
                }

                return reportContainerDN;
            }
        }

        public async Task<IListItems> BuildListItems()
        {
            var accessChecker = await objectProvider.GetWellKnownObjectAsync(WellKnownDirectoryObject.DirectoryAccessChecker).ConfigureAwait(false);
            var listItemsBuilderFactory = accessChecker.As<IListItemsBuilderFactory>();
            IListItemsBuilder listItemsBuilder = listItemsBuilderFactory.CreateListItemsBuilder();
            // Items must be added with this factory set, because it turns the column values below
            // back into ScheduledReportDto entities.
            listItemsBuilder.CustomEntityFactory = new ScheduledReportDtoFactory();

            var scheduledTasks = await GetScheduledTasks().ConfigureAwait(false);
            var reportIdsWithNameConflict = GetReportIdsWithNameConflict(scheduledTasks);

            foreach (var taskInfo in scheduledTasks)
            {
                foreach (var scheduledReportData in taskInfo.ScheduledReports)
                {
                    var reportId = scheduledReportData.Report.ReportId;

                    // The set is null when no names collide, so the null-conditional makes every
                    // report use its plain name.
                    var nameIncludesPath = reportIdsWithNameConflict?.Contains(reportId) == true;
                    string reportName = this.BuildReportName(scheduledReportData.Report, nameIncludesPath);

                    // The report name is used when the custom title is null or empty.
                    var docTitle = string.IsNullOrEmpty(scheduledReportData.CustomTitle)
                        ? scheduledReportData.Report.ReportName
                        : scheduledReportData.CustomTitle;

                    string format = this.GetFormatColumnValue(scheduledReportData.Document);
                    string delivery = this.GetDeliveryColumnValue(scheduledReportData.Delivery, docTitle);

                    var dto = scheduledReportData.ToDto();
                    // The factory later reads objectGuid, distinguishedName,
                    // adm_ScheduledReportData, adm_ScheduledTaskID and the document-title column
                    // back, so their names and value types (byte[] for GUIDs, a JSON string for
                    // the data) must stay in step with CreateEntity.
                    listItemsBuilder.AddCustomItem(
                        0,
                        reportName,
                        null,
                        new IAdmKeyValuePair[]
                        {
                            new AdmKeyValuePair(WellKnownAttrNames.objectGuid, new Guid(reportId).ToByteArray()),
                            new AdmKeyValuePair(WellKnownAttrNames.distinguishedName, scheduledReportData.Report.GetObjectDN()),

                            // custom column values
                            new AdmKeyValuePair(ReportWellKnownAttrNames.adm_ScheduledReportData, JsonSerializationHelper.Serialize(dto)),
                            new AdmKeyValuePair(ReportWellKnownAttrNames.adm_ScheduledTaskID, taskInfo.TaskId.ToByteArray()),
                            new AdmKeyValuePair(ReportWellKnownAttrNames.adm_SchedulePeriodType, (int)taskInfo.RecurrencePatternType),
                            new AdmKeyValuePair(ReportWellKnownAttrNames.adm_VirtualColumnReportFormat, format),
                            new AdmKeyValuePair(ReportWellKnownAttrNames.adm_VirtualColumnReportDelivery, delivery),
                            new AdmKeyValuePair(ReportWellKnownAttrNames.adm_VirtualColumnReportDocumentTitle, docTitle),
                        });
                }
            }

            listItemsBuilder.SetCompleted();
            return listItemsBuilder.Result;
        }

        private async Task<IList<ScheduledTaskInfo>> GetScheduledTasks()
        {
            var taskManagerObj = await objectProvider.GetWellKnownObjectAsync(WellKnownDirectoryObject.ReportTaskQueries).ConfigureAwait(false);
            var taskQueries = taskManagerObj.As<IReportScheduledTaskQueries>();
            var tasks = await taskQueries.GetScheduledTasksAsync().ConfigureAwait(false);

            var taskInfos = new List<ScheduledTaskInfo>(tasks.Length);
            foreach (var task in tasks)
            {
                // Tasks with no reports for the current user are dropped, so every
                // ScheduledTaskInfo holds at least one report.
                var scheduledReports = task.GetReportsScheduledForCurrentUser();
                if (scheduledReports.Count == 0)
                {
                    continue;
                }

                var recurrenceType = task.RecurrenceType;

                taskInfos.Add(new ScheduledTaskInfo(task.TaskId, recurrenceType, scheduledReports));
            }

            return taskInfos;
        }

        /// <summary>
        /// Collects the ids of reports that share a display name, ignoring case, with a different
        /// report. For example, two reports named "Users" and "users" with different ids put both
        /// ids in the set. The same report scheduled in two tasks is not a conflict. Returns null
        /// when nothing collides.
        /// </summary>
        private HashSet<string> GetReportIdsWithNameConflict(IList<ScheduledTaskInfo> scheduledTasks)
        {
            // Ids are compared exactly, while names are compared without regard to case.
            StringComparer comparer = StringComparer.Ordinal;

            var reportIdsByName = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            HashSet<string> reportIdsWithNameConflict = null;

            foreach (var taskInfo in scheduledTasks)
            {
                foreach (var scheduledReportData in taskInfo.ScheduledReports)
                {
                    var reportName = scheduledReportData.Report.ReportName;
                    var reportId = scheduledReportData.Report.ReportId;

                    if (!reportIdsByName.TryGetValue(reportName, out var existingReportId))
                    {
                        reportIdsByName.Add(reportName, reportId);
                    }
                    else if (!comparer.Equals(existingReportId, reportId))
                    {
                        if (reportIdsWithNameConflict == null) reportIdsWithNameConflict = new HashSet<string>(comparer);
                        reportIdsWithNameConflict.Add(existingReportId);
                        reportIdsWithNameConflict.Add(reportId);
                    }
                }
            }

            return reportIdsWithNameConflict;
        }

        private string GetFormatColumnValue(IReportDocument document)
        {
            return document.Type switch
            {
                DocumentType.Pdf => "PDF",
                DocumentType.Csv => "CSV",
                DocumentType.Html => "HTML",
                DocumentType.Xlsx => "XLSX",
                DocumentType.Rtf => "RTF",
                _ => null,
            };
        }

        private string GetDeliveryColumnValue(ReportDeliveryDto delivery, string title)
        {
            string emailPart = null;
            if (delivery.EmailDelivery?.Enabled == true)
            {
                // If the user or their mail attribute is missing, the column shows a localized
                // "Email (N/A)" style placeholder instead.
                emailPart = this.authUser.Value?.GetPropertyValue<string>(WellKnownAttrNames.mail)
                            ?? string.Format(CultureInfo.CurrentCulture, "{0} ({1})", resources.GetString("Common.Email"), resources.GetString("Common.NA"));
            }

            string filePart = null;
            if (delivery.FileDelivery?.Enabled == true)
            {
                // Supplies the document title so that a title reference in the path or filename
                // expressions can be resolved.
                var customProperties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
                {
                    { WellKnownAttrNames.adm_ReportTitle, title },
                };

                var resolveValueParams = new ResolveValueReferencesParams
                {
                    Expression = delivery.FileDelivery.NetworkPath,
                    DirectoryObject = this.authUser.Value,
                    CustomProperties = customProperties,
                    ResultType = DirectoryValueType.String,
                };

                string folder = (string)this.valueRefsUtils.Resolve(resolveValueParams) ?? string.Empty;

                // The same parameters are reused for the filename, with only the expression
                // changed.
                resolveValueParams.Expression = delivery.FileDelivery.Filename;
                string filename = (string)this.valueRefsUtils.Resolve(resolveValueParams) ?? string.Empty;

                // A trailing backslash is added only when missing. An empty folder therefore gives
                // "\" followed by the filename.
                if (!folder.EndsWith(@"\"))
                {
                    folder += @"\";
                }

                filePart = folder + filename;
            }

            // When both parts exist they are joined as "email, path". With neither, the result is
            // null and the column is empty.
            if (!string.IsNullOrEmpty(emailPart) && !string.IsNullOrEmpty(filePart))
            {
                return string.Format(CultureInfo.CurrentCulture, "{0}, {1}", emailPart, filePart);
            }

            if (!string.IsNullOrEmpty(emailPart))
            {
                return emailPart;
            }

            if (!string.IsNullOrEmpty(filePart))
            {
                return filePart;
            }

            return null;
        }

        /// <summary>
        /// For names that collide, the display name is built from the report's DN relative to the
        /// report container, so the entries can be told apart.
        /// </summary>
        private string BuildReportName(IReport report, bool includePath)
        {
            var reportName = report.ReportName;

            if (includePath)
            {
                var reportDN = report.GetObjectDN();
                reportName = DisplayNameBuilder.GetConfigObjectName(reportDN, this.ReportContainerDN);
            }

            return reportName;
        }

        /// <summary>
        /// An UnauthorizedAccessException leaves the user null, and the delivery text falls back to
        /// placeholders or unresolved context.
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

        private class ScheduledReportDtoFactory : ListItemCustomEntityFactory
        {
            /// <summary>
            /// These columns must match the ones written in BuildListItems and read back in
            /// CreateEntity.
            /// </summary>
            public override string[] GetRequiredColumnNames()
            {
                // note that we don't get EffectiveRestrictionRecords column,
                // and put null (i.e. default) restrictions in generated dto.
                // It seems safe since this page only considers
                // scheduled reports for the current user.

                return new[]
                {
                    WellKnownAttrNames.objectGuid,
                    WellKnownAttrNames.distinguishedName,

                    ReportWellKnownAttrNames.adm_ScheduledReportData,
                    ReportWellKnownAttrNames.adm_ScheduledTaskID,
                    ReportWellKnownAttrNames.adm_VirtualColumnReportDocumentTitle,
                };
            }

            public override object CreateEntity(int icon, IListItemValues itemValues)
            {
                if (itemValues == null)
                    throw new System.ArgumentNullException(nameof(itemValues));

                var id = new Guid((byte[])itemValues.GetColumnValue(WellKnownAttrNames.objectGuid));
                var path = (string)itemValues.GetColumnValue(WellKnownAttrNames.distinguishedName);

                var reportDataString = (string)itemValues.GetColumnValue(ReportWellKnownAttrNames.adm_ScheduledReportData);
                // When deserialization fails, reportScheduleData is left as its default value and
                // the DTO is still built.
                JsonSerializationHelper.TryDeserialize(reportDataString, out ReportScheduleDataDto reportScheduleData);

                var taskId = new Guid((byte[])itemValues.GetColumnValue(ReportWellKnownAttrNames.adm_ScheduledTaskID));
                var title = (string)itemValues.GetColumnValue(ReportWellKnownAttrNames.adm_VirtualColumnReportDocumentTitle);

                var dto = new ScheduledReportDto(id, path, reportScheduleData, taskId)
                {
                    DisplayName = title,
                };
                return dto;
            }

            public override ListItemTypeInfo CreateTypeInfo(int count)
            {
                // Every item from this builder is reported as a directory object of the report
                // type.
                return new ListItemTypeInfo(count, ListItemEntityType.DirectoryObject, new DirectoryObjectEntitySubtype(DirectoryObjectTypeCode.Report, "adm-Report"));
            }
        }
    }
}
