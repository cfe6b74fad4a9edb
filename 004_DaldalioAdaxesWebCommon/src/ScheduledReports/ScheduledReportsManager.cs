/*
 * Lists, schedules and unschedules report deliveries for the signed-in user, using the scheduled
 * tasks found under the report root object. InitListItems walks every returned scheduled task and
 * takes the report entries scheduled for the current user. It turns each entry into a custom list
 * item whose key/value pairs are built by CreateCustomData and its Add*Data helpers. The nested
 * factory later reads the same keys back into a ScheduledReportListItemEntity. GetScheduledTasks
 * and GetScheduledTasksForReport return task summaries sorted by recurrence type. ScheduleReport
 * and UnscheduleReport change one task's entries and throw unless that task allows
 * self-scheduling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Text.RegularExpressions;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Interop.Adsi.Reports.Document;
using Daldalio.Adaxes.Interop.Adsi.Reports.Schedule;
using Daldalio.Adaxes.Interop.Adsi.ScheduledTasks;
using Daldalio.Adaxes.Web.Common.Core.ListItems;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Directory.ValueReferences;
using Daldalio.Adaxes.Web.Common.Reports;
using Daldalio.Adaxes.Web.Common.Utils.Http;
using Daldalio.Adaxes.Web.Common.Utils.Localization;
using Daldalio.Adaxes.Ldap;

using Resources = Daldalio.Adaxes.Web.Common.Resources.Customizable.Reports;
using Daldalio.Adaxes.Web.Common.AccessControl;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.Reports.Documents;
using Daldalio.Adaxes.Web.Common.Core;
using Task = System.Threading.Tasks.Task;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Common.ScheduledReports {
    public class ScheduledReportsManager : IScheduledReportsManager {

        #region Internal constants

        /// <summary>
        /// Public keys. DeliveryEmail, the display-name, warning and empty-message keys, and
        /// ScheduledReportDocumentTypeName name entries that the Add*Data helpers may put into a
        /// list item's custom data. Each entry is added only when its value is non-empty.
        /// </summary>
        public const string DeliveryEmailColumnName                 = "scheduledReportDeliveryEmailColumn";
        public const string DeliveryEmail                           = "ScheduledReportDeliveryEmail";
        public const string DeliveryEmailDisplayName                = "ScheduledReportDeliveryEmailDisplayName";
        public const string DeliveryEmailWarning                    = "ScheduledReportDeliveryEmailWarning";
        public const string DeliveryEmailEmptyMessage               = "ScheduledReportDeliveryEmailEmptyMessage";
        public const string DeliveryShareColumnName                 = "scheduledReportDeliveryShareColumn";
        public const string DeliveryShareDisplayName                = "ScheduledReportDeliveryShareDisplayName";
        public const string DeliveryShareWarning                    = "ScheduledReportDeliveryShareWarning";
        public const string ScheduledReportDocumentTypeName         = "scheduledReportDocumentTypeColumn";

        #endregion

        #region Internal attributes names

        /// <summary>
        /// Keys for the custom data written by CreateCustomData and AddScheduledTaskData and read
        /// back by ScheduledReportListItemEntityFactory. A key renamed on one side only leaves that
        /// value null or false in the entity.
        /// </summary>
        private const string ScheduledTaskIdAttributeName = "scheduledTaskId";
        private const string ScheduledTaskInfoAttributeName = "scheduledTaskInfo";
        private const string ScheduledReportName = "scheduledReportName";
        private const string ScheduledReportPath = "scheduledReportPath";
        private const string ScheduledReportId = "scheduledReportId";
        private const string ScheduledReportDataId = "scheduledReportDataId";
        private const string ScheduledReportCustomTitle = "scheduledReportCustomTitle";
        private const string ScheduledReportAllowed = "scheduledReportAllowed";
        private const string ScheduledReportSelfScheduled = "scheduledReportSelfScheduled";

        /// <summary>
        /// Icon indexes passed to AddCustomItem: the second is used when the entry is
        /// self-scheduled, the first otherwise.
        /// </summary>
        private const int ScheduledReportIconIndex = 27;
        private const int SelfScheduledReportIconIndex = 28;
        #endregion

        /// <summary>
        /// Set once by the constructor, which rejects null for each, so the other methods use them
        /// without null checks.
        /// </summary>
        private IAdmObjectProvider objectProvider;
        private IAuthenticatedUserInfoProvider authenticatedUserProvider;
        private IValueReferenceUtils valueReferenceUtils;
        private IResourceProvider resourceProvider;
        private IReportConvert reportConvert;

        public ScheduledReportsManager(
               IAdmObjectProvider objectProvider
            ,  IValueReferenceUtils valueReferenceUtils
            ,  IAuthenticatedUserInfoProvider authenticatedUserProvider
            ,  IResourceProvider resourceProvider
            ,  IReportConvert reportConvert) {

            // Each dependency is checked in turn, so the exception names the first null argument
            // in parameter order.
            if (objectProvider == null)
            { throw new ArgumentNullException("objectProvider"); }
            if (valueReferenceUtils == null)
            { throw new ArgumentNullException("valueReferenceUtils"); }
            if (authenticatedUserProvider == null)
            { throw new ArgumentNullException("authenticatedUserProvider"); }
            if (resourceProvider == null)
            { throw new ArgumentNullException("resourceProvider"); }
            if (reportConvert == null)
            { throw new ArgumentNullException("reportConvert"); }

            this.objectProvider           = objectProvider;
            this.valueReferenceUtils      = valueReferenceUtils;
            this.authenticatedUserProvider = authenticatedUserProvider;
            this.resourceProvider         = resourceProvider;
            this.reportConvert = reportConvert;
        }

        /// <summary>
        /// Builds one custom list item for each report entry that any scheduled task holds for the
        /// current user. The entity factory is set before any item is added, so every item added
        /// below is later turned into an entity by that factory.
        /// </summary>
        public async Task InitListItems(IAdmListItemsBuilderWrapper listItemsBuilder) {
            listItemsBuilder.Result.CustomListItemEntityFactory = new ScheduledReportListItemEntityFactory();

            // Only the first value of the user's mail property is used. userEmail stays null when
            // the property has no values, and AddEmailDeliveryData then produces the no-email
            // warning.
            IAdmTopWrapper authUser = authenticatedUserProvider.GetAuthUser();
            string userEmail = null;
            object[] emails = await authUser.GetPropertyValuesAsync("mail");
            if (emails != null)
                userEmail = (string)emails[0];

            // The report root object is cast to several query interfaces below. The allowed-report
            // set is fetched once and shared by all items.
            IAdmTopWrapper reportRootContainer = await objectProvider.GetWellKnownObjectAsync(WellKnownDirectoryObject.ReportRoot);
            IAdmReportScheduledTaskWrapper[] scheduledTaskWrappers =
                    await ((IReportScheduledTaskQueries)reportRootContainer).GetScheduledTasksAsync();

            IAdmAllowedReportOpsWrapper objAllowedReportOpsWrapper = (IAdmAllowedReportOpsWrapper)reportRootContainer;
            HashSet<Guid> allowedReports = objAllowedReportOpsWrapper.GetAllowedReportIds();
                        
            // DN of the Reports container. A report whose parent equals it gets no path entry
            // below.
            AdsPath reportsPath = new AdsPath(((IADs)(await objectProvider.GetWellKnownObjectAsync(WellKnownDirectoryObject.Reports)).GetWrappedObject()).ADsPath);
            DN reportsDN = new DN(reportsPath.DN);

            // Items are added in task order, then in the order that
            // GetReportsScheduledForCurrentUser returns entries within a task.
            for (int i = 0; i < scheduledTaskWrappers.Length; i++) {
                IAdmReportScheduledTaskWrapper scheduledTask = scheduledTaskWrappers[i];
                IAdmScheduledReportData[] reportsData = scheduledTask.GetReportsScheduledForCurrentUser();
                if (reportsData.Length > 0) {
                    // Duplicates are found per task. The same name and title under two different
                    // tasks is not a duplicate, because each task gets its own set.
                    HashSet<string> sameReports = GetSameReportKeys(reportsData);
                    for (int j = 0; j < reportsData.Length; j++) {
                        IAdmScheduledReportData reportData = reportsData[j];

                        bool fromAdaxesFolder = sameReports.Contains(GetReportKey(reportData));
                        string reportPath = null;
                        // Only entries whose name-plus-title key repeats within the task get a
                        // container path, so that rows which would otherwise look the same can be
                        // told apart. A report directly under the Reports container keeps
                        // reportPath null.
                        if (fromAdaxesFolder) {
                            AdsPath reportPath1 = new AdsPath(((IADs)reportData.Report).ADsPath);
                            DN reportDNParent = new DN(reportPath1.DN).Parent;
                            if (!reportDNParent.Equals(reportsDN)) {
                                // The parent container's name is built relative to the Reports
                                // path. It is stored under ScheduledReportPath by
                                // CreateCustomData.
                                reportPath = CanonicalNameBuilder.BuildConfigurationObjectName(reportDNParent, reportsPath, false);
                            }
                        }
                        IAdmKeyValuePair[] customData = CreateCustomData(scheduledTask, reportData, userEmail, authUser, allowedReports, reportPath);

                        // The item shows the report's own name and an empty description. The
                        // custom title and the other details travel only in customData.
                        listItemsBuilder.AddCustomItem(reportData.SelfScheduled ? SelfScheduledReportIconIndex : ScheduledReportIconIndex, reportData.Report.ReportName, string.Empty, customData);
                    }
                }
            }
        }

        /// <summary>
        /// Returns only tasks that allow self-scheduling. Tasks with the same recurrence type may
        /// come back in any relative order, because List.Sort is not stable.
        /// </summary>
        public async Task<ScheduledTask[]> GetScheduledTasks() {

            IAdmReportScheduledTaskWrapper[] tasks = await ((IReportScheduledTaskQueries)await objectProvider.GetWellKnownObjectAsync(WellKnownDirectoryObject.ReportRoot)).GetScheduledTasksAsync();

            List<ScheduledTask> result = new List<ScheduledTask>();
            for (int i = 0; i < tasks.Length; i++) {
                IAdmReportScheduledTaskWrapper task = tasks[i];
                if (task.AllowForSelfScheduling) {
                    result.Add(new ScheduledTask(task.TaskID, task.TaskName, task.RecurrenceType));
                }
            }

            result.Sort((task1, task2) => task1.Recurrence.CompareTo(task2.Recurrence));

            return result.ToArray();
        }

        /// <summary>
        /// Builds, for one report, the list of tasks the current user can pick from. A task gets
        /// one scheduled entry for each of its report entries matching reportId, so a report
        /// scheduled twice in one task yields two rows with different entry IDs. A task with no
        /// match is listed as unscheduled only if it allows self-scheduling; otherwise it is
        /// omitted.
        /// </summary>
        public async Task<ReportScheduledTask[]> GetScheduledTasksForReport(Guid reportId) {

            IAdmReportScheduledTaskWrapper[] tasks = await ((IReportScheduledTaskQueries)await objectProvider.GetWellKnownObjectAsync(WellKnownDirectoryObject.ReportRoot)).GetScheduledTasksAsync();

            List<ReportScheduledTask> result = new List<ReportScheduledTask>();
            for (int i = 0; i < tasks.Length; i++) {
                IAdmReportScheduledTaskWrapper task = tasks[i];
                IAdmScheduledReportData[] reportsData = task.GetReportsScheduledForCurrentUser();
                bool added = false;
                foreach (IAdmScheduledReportData reportData in reportsData) {
                    // Report IDs are compared as Guid values rather than strings, so text
                    // formatting or letter case does not affect the match.
                    Guid reportDataReportId = new Guid(reportData.Report.ReportId);

                    if (reportDataReportId.Equals(reportId)) {
                        added = true;
                        result.Add(new ReportScheduledTask(task.TaskID, task.TaskName, task.RecurrenceType, true, reportData.SelfScheduled, task.AllowForSelfScheduling, reportData.ID));
                    }
                }
                // added stays false when no entry matched. That unscheduled row carries a null
                // entry ID and false for both scheduled and self-scheduled.
                if (!added && task.AllowForSelfScheduling) {
                    result.Add(new ReportScheduledTask(task.TaskID, task.TaskName, task.RecurrenceType, false, false, task.AllowForSelfScheduling, null));
                }
            }

            result.Sort((task1, task2) => task1.Recurrence.CompareTo(task2.Recurrence));
            return result.ToArray();
        }
        /// <summary>
        /// Removes one self-scheduled entry from a task. GetScheduledTask throws first if the task
        /// does not allow self-scheduling. An entry must match both reportId and reportDataId. If
        /// the match was scheduled by an administrator, an error is thrown instead of removing it.
        /// If nothing matches, a not-found error is thrown.
        /// </summary>
        public async Task<OperationResult> UnscheduleReport(Guid scheduledReportTaskId, Guid reportId, Guid reportDataId) {

            IAdmReportScheduledTaskWrapper scheduledTask = await GetScheduledTask(scheduledReportTaskId);
                    
            IAdmScheduledReportData[] reportsData = scheduledTask.GetReportsScheduledForCurrentUser();
            IAdmScheduledReportData reportDataToRemove = null;
            for (int i = 0; i < reportsData.Length; i++) {

                Guid reportDataReportId = new Guid(reportsData[i].Report.ReportId);
                if (reportDataReportId.Equals(reportId)) {
                    // The report ID alone is not enough, because one report can be scheduled
                    // several times in the same task. The entry ID picks out the exact one.
                    Guid reportDataReportIdWithTaskId = new Guid(reportsData[i].ID);
                    if (reportDataReportIdWithTaskId.Equals(reportDataId)) {
                        if (reportsData[i].SelfScheduled) {
                            reportDataToRemove = reportsData[i];
                            break;
                        } else {
                            throw new WebApiException(Resources.ScheduledByAdminUnscheduleError);
                        }
                    }
                }

            }

            if (reportDataToRemove != null) {
                return await scheduledTask.UnscheduleForCurrentUser(reportDataToRemove);
            } else {
                throw new WebApiException(resourceProvider.GetString("Common.ErrorObjectNotFound_Srv"));
            }
        }
        /// <summary>
        /// Adds a new self-scheduled entry for reportId to a task and returns the result of
        /// ScheduleForCurrentUser. Like GetScheduledTask, it throws if the task does not allow
        /// self-scheduling. The arguments are converted against the report's configuration, so
        /// reportConfiguration must be read before ToRawArguments and GetColumns use it.
        /// </summary>
        public async Task<OperationResult> ScheduleReport(Guid scheduledReportTaskId, Guid reportId, ScheduleReportModel scheduleReportModel) {

            IAdmTopWrapper reportsRoot = await objectProvider.GetWellKnownObjectAsync(WellKnownDirectoryObject.ReportRoot);
            IAdmReportScheduledTaskWrapper scheduledTask = await ((IReportScheduledTaskQueries)reportsRoot).GetScheduledTaskAsync(scheduledReportTaskId);
            if(!scheduledTask.AllowForSelfScheduling) {
                throw new WebApiException(string.Format(Resources.ErrorScheduledTaskNotSelfSchedulingTemplate_Srv, scheduledTask.TaskName));
            }
            IAdmScheduledReportData adm = scheduledTask.CreateReportData();
            adm.CustomTitle = scheduleReportModel.CustomReportTitle;
            // Marked self-scheduled so that UnscheduleReport later accepts it for removal by the
            // same user.
            adm.SelfScheduled = true;

            IAdmReportWrapper report = ((IReportQueries)reportsRoot).GetReport(reportId);
            IAdmReportConfigurationWrapper reportConfiguration = report.GetConfiguration();
            adm.Report = (IAdmReport)report.GetWrappedObject();
            adm.ReportArguments = reportConvert.ToRawArguments(scheduleReportModel.ReportArguments, reportConfiguration);

            adm.Delivery.DoNotDeliverIfEmpty = scheduleReportModel.SkipEmptyDelivery;
            IAdmReportDeliveryFile adm1 = adm.Delivery.FileDelivery;
            adm1.Enabled = scheduleReportModel.ShareFile;
            // Path, file name and overwrite options are copied only when sharing is on. Otherwise
            // they keep whatever CreateReportData set.
            if (scheduleReportModel.ShareFile) {
                adm1.NetworkPath = scheduleReportModel.NetworkPath;
                adm1.FileName = scheduleReportModel.FileName;
                adm1.OverwriteOptions = scheduleReportModel.OverwriteOptions;
            }

            IAdmReportDeliveryEmail adm2 = adm.Delivery.EmailDelivery;
            adm2.Enabled = scheduleReportModel.SendByEmail;
            if(scheduleReportModel.SendByEmail) {
                // Self-scheduled email delivery always uses the default subject and body, with the
                // file attached unzipped and no file link. Only Enabled comes from the model.
                adm2.UseCustomSubjectAndBody = false;
                adm2.IncludeFileLink = false;
                adm2.AttachFile = true;
                adm2.ZipAttachedFile = false;
            }

            IReportDocumentFactory reportDocumentFactory = (IReportDocumentFactory)reportsRoot;
            // The document title falls back to the report name when the custom title is null or
            // empty.
            string docTitle = string.IsNullOrEmpty(scheduleReportModel.CustomReportTitle) ? report.ReportName : scheduleReportModel.CustomReportTitle;
            IReportDocument reportDocument = reportDocumentFactory.CreateDocument(scheduleReportModel.DocumentOptions.DocumentType, docTitle);
            ReportColumns customColumns;
            // Custom columns are built from the report's own columns and the model's selection.
            // Without UseCustomColumns, null is passed to the init info.
            if (scheduleReportModel.UseCustomColumns) {
                IReportColumns columnsFromReport = reportConfiguration.GetColumns();
                customColumns = columnsFromReport.CreateCustom(scheduleReportModel.Columns);
            } else { 
                customColumns = null;
            }
            ReportDocumentInitInfo reportDocumentInitInfo = new ReportDocumentInitInfo(scheduleReportModel.DocumentOptions, customColumns);
            // Init must run before GetRawDocument so the stored document carries the chosen
            // options and columns.
            reportDocument.Init(reportDocumentInitInfo);
            adm.Document = reportDocument.GetRawDocument();

            return await scheduledTask.ScheduleForCurrentUser(adm);
        }

        /// <summary>
        /// Loads a task by ID and throws a WebApiException naming the task when it does not allow
        /// self-scheduling.
        /// </summary>
        private async Task<IAdmReportScheduledTaskWrapper> GetScheduledTask(Guid scheduledReportTaskId) {
            IAdmReportScheduledTaskWrapper scheduledTask;
            IAdmTopWrapper reportsRoot = await objectProvider.GetWellKnownObjectAsync(WellKnownDirectoryObject.ReportRoot);
            scheduledTask = await ((IReportScheduledTaskQueries)reportsRoot).GetScheduledTaskAsync(scheduledReportTaskId);
            
            if (!scheduledTask.AllowForSelfScheduling) {
                throw new WebApiException(string.Format(Resources.ErrorScheduledTaskNotSelfSchedulingTemplate_Srv, scheduledTask.TaskName));
            }

            return scheduledTask;
        }

        /// <summary>
        /// Collects one list item's key/value pairs in a fixed order: task data, document format,
        /// email delivery, file delivery, then the optional container path. The path pair is added
        /// only when reportPath is not null.
        /// </summary>
        private IAdmKeyValuePair[] CreateCustomData(IAdmReportScheduledTaskWrapper scheduledTask, IAdmScheduledReportData reportData, string userEmail, IAdmTopWrapper user, HashSet<Guid> allowedReports, string reportPath) {

            List<IAdmKeyValuePair> customData = new List<IAdmKeyValuePair>();
            AddScheduledTaskData(customData, scheduledTask, reportData, allowedReports);
            AddDocumentFormatData(customData, reportData.Document.Type);
            AddEmailDeliveryData(customData, reportData, userEmail);
            AddFileDeliveryData(customData, reportData, user);
            if (reportPath != null) {
                customData.Add(new AdmKeyValuePair {
                    Key = ScheduledReportPath,
                    Value = reportPath
                });
            }
            return customData.ToArray();
        }

        /// <summary>
        /// Adds the identifying keys that the nested factory reads back. ScheduledReportAllowed is
        /// true only when the report's ID, parsed as a Guid, is in the allowed set.
        /// </summary>
        private void AddScheduledTaskData(List<IAdmKeyValuePair> customData, IAdmReportScheduledTaskWrapper scheduledTask, IAdmScheduledReportData reportData, HashSet<Guid> allowedReports) {
            customData.Add(new AdmKeyValuePair {
                Key = ScheduledTaskIdAttributeName,
                Value = scheduledTask.TaskID,
            });
            customData.Add(new AdmKeyValuePair {
                Key = ScheduledReportName,
                Value = reportData.Report.ReportName,
            });
            customData.Add(new AdmKeyValuePair {
                Key = ScheduledReportId,
                Value = reportData.Report.ReportId,
            });
            customData.Add(new AdmKeyValuePair {
                Key = ScheduledReportDataId,
                Value = reportData.ID,
            });
            customData.Add(new AdmKeyValuePair {
                Key = ScheduledReportCustomTitle,
                Value = reportData.CustomTitle,
            });
            customData.Add(new AdmKeyValuePair {
                Key = ScheduledReportAllowed,
                Value = allowedReports.Contains(new Guid(reportData.Report.ReportId))
            });
            customData.Add(new AdmKeyValuePair {
                Key = ScheduledReportSelfScheduled,
                Value = reportData.SelfScheduled
            });

            // The recurrence type and task name are packed into one string. CreateEntity restores
            // them with ReportScheduledTaskInfo.Parse.
            ADM_RECURRENCEPATTERNTYPE_ENUM recurrenceType = scheduledTask.RecurrenceType;
            customData.Add(new AdmKeyValuePair() {
                Key = ScheduledTaskInfoAttributeName,
                Value = new ReportScheduledTaskInfo(recurrenceType, scheduledTask.TaskName).ToString()
            });
        }

        /// <summary>
        /// Maps the document type to a localized format label. Any type outside the five handled
        /// ones, or a label that is empty, adds no pair, so such rows have no format entry.
        /// </summary>
        private void AddDocumentFormatData(List<IAdmKeyValuePair> customData, ADM_REPORTDOCUMENTTYPE_ENUM documentType) {
            string valueToAdd;
            switch (documentType) {
            case ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE_PDF:
                valueToAdd = Resources.DocumentFormatPdf;
                break;
            case ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE_CSV:
                valueToAdd = Resources.DocumentFormatCsv;
                break;
            case ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE_HTML:
                valueToAdd = Resources.DocumentFormatHtml;
                break;
            case ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE_XLSX:
                valueToAdd = Resources.DocumentFormatXlsx;
                break;
            case ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE_RTF:
                valueToAdd = Resources.DocumentFormatRtf;
                break;
            default:
                valueToAdd = null;
                break;
            }
            if (!string.IsNullOrEmpty(valueToAdd)) {
                customData.Add(new AdmKeyValuePair {
                    Key = ScheduledReportDocumentTypeName,
                    Value = valueToAdd
                });
            }
        }

        /// <summary>
        /// Covers three cases. If email delivery is on and the user has an email, a mailto link and
        /// the plain address are added. If it is on but there is no email, a warning and a no-email
        /// title are added. If it is off, only an empty message of "-" is added. Each pair is added
        /// only when its value is non-empty.
        /// </summary>
        private void AddEmailDeliveryData(List<IAdmKeyValuePair> customData, IAdmScheduledReportData reportData, string userEmail) {

            string emailLink = null;
            string emailValue = null;
            string emailWarning = null;
            string emailEmptyMessage = null;
            if (reportData.Delivery.EmailDelivery.Enabled) {
                if (String.IsNullOrEmpty(userEmail)) {
                    emailWarning = Resources.ScheduledReportsNoEmailWarning_Srv;
                    emailEmptyMessage = Resources.ScheduledReportsNoEmailTitle_Srv;
                } else {
                    emailLink = "mailto:" + userEmail;
                    emailValue = userEmail;
                }
            } else {
                emailEmptyMessage = "-";
            }
            if (!string.IsNullOrEmpty(emailLink)) {
                customData.Add(new AdmKeyValuePair {
                    Key = DeliveryEmail,
                    Value = emailLink
                });
            }
            if (!string.IsNullOrEmpty(emailValue)) {
                customData.Add(new AdmKeyValuePair {
                    Key = DeliveryEmailDisplayName,
                    Value = emailValue
                });
            }
            if (!string.IsNullOrEmpty(emailWarning)) {
                customData.Add(new AdmKeyValuePair {
                    Key = DeliveryEmailWarning,
                    Value = emailWarning
                });
            }
            if (!string.IsNullOrEmpty(emailEmptyMessage)) {
                customData.Add(new AdmKeyValuePair {
                    Key = DeliveryEmailEmptyMessage,
                    Value = emailEmptyMessage
                });
            }

        }

        /// <summary>
        /// Adds the resolved share path and, when the path is unusable, a warning. Nothing is added
        /// when file delivery is off.
        /// </summary>
        private void AddFileDeliveryData(List<IAdmKeyValuePair> customData, IAdmScheduledReportData reportData, IAdmTopWrapper user) {
            IAdmReportDeliveryFile fileDelivery = reportData.Delivery.FileDelivery;
            if (fileDelivery.Enabled) {

                string networkPath = fileDelivery.NetworkPath;
                string fileName = fileDelivery.FileName;

                string path = null;

                // Same fallback as in ScheduleReport: the custom title when set, otherwise the
                // report name.
                string title = !string.IsNullOrEmpty(reportData.CustomTitle) ? reportData.CustomTitle : reportData.Report.ReportName;

                DirectoryPropertyModification directoryProperty = new DirectoryPropertyModification("adm-ReportTitle", DirectoryPropertyType.CaseIgnoreString, new object[] { title });
                List<DirectoryPropertyModification> propertyChanges = new List<DirectoryPropertyModification>(1);
                propertyChanges.Add(directoryProperty);
                // The title is written onto the user object before the two Resolve calls, which
                // take that object, so that a reference to adm-ReportTitle in the path or file
                // name can resolve to this entry's title. The same user object is reused for every
                // entry, so each call overwrites the previous title.
                user.PutModifications(propertyChanges);

                string[] invalidValueReferences1;
                string[] invalidValueReferences2;

                string networkPathResolved = valueReferenceUtils.Resolve(networkPath, user, out invalidValueReferences1);
                string fileNameResolved = valueReferenceUtils.Resolve(fileName, user, out invalidValueReferences2);
                // The resolved values are used only if both parts resolved without invalid
                // references. Otherwise both keep their raw text, and the warning below lists the
                // references that failed.
                if (invalidValueReferences1.Length == 0 && invalidValueReferences2.Length == 0) {
                    networkPath = networkPathResolved;
                    fileName = fileNameResolved;
                }

                // A backslash is added only when the share path lacks a trailing one. For example,
                // a share of "\\server\share" with "r.pdf" gives "\\server\share\r.pdf", and
                // "\\server\share\" with "r.pdf" gives the same result.
                string splitter = networkPath.EndsWith("\\") ? "" : "\\";

                path = networkPath + splitter + fileName;

                StringBuilder pathInvalidMessageSb = new StringBuilder();
                // Invalid references take priority. The empty check and the format check run only
                // when every reference resolved.
                if (invalidValueReferences1.Length > 0 || invalidValueReferences2.Length > 0) {
                    string[] invalidValueReferences = invalidValueReferences1.Concat(invalidValueReferences2).ToArray();
                    if (invalidValueReferences.Length == 1) {
                        // A single invalid reference is shown inline. Several are listed one per
                        // line. The reference text is HTML-encoded before it is inserted into markup.
                        pathInvalidMessageSb.AppendFormat(Resources.ScheduledReportsPathInvalidValueReferenceTemplate_Srv, "<span class=\"u-nowrap\">" + System.Net.WebUtility.HtmlEncode(invalidValueReferences[0]) + "</span>");
                    } else {
                        StringBuilder invalidValueReferencesSb = new StringBuilder();
                        for (int i = 0; i < invalidValueReferences.Length; i++) {
                            invalidValueReferencesSb.Append("<br><span class=\"u-nowrap\"> - " + System.Net.WebUtility.HtmlEncode(invalidValueReferences[i]) + "</span>");
                        }
                        pathInvalidMessageSb.AppendFormat(Resources.ScheduledReportsPathInvalidValueReferencesTemplate_Srv, invalidValueReferencesSb);
                    }
                } else if (networkPath.Length == 0 && fileName.Length == 0) {
                    pathInvalidMessageSb.Append(Resources.ScheduledReportsPathEmpty_Srv);
                } else {
                    // Case-insensitive check that the joined path has UNC form. It must start with
                    // two backslashes and a server name that does not start or end with a dot, is
                    // not only digits, and avoids the listed punctuation. Then come one or more
                    // backslash-separated segments that do not start or end with a dot and avoid
                    // characters Windows rejects in file names, with an optional trailing
                    // backslash.
                    Regex regex = new Regex(@"^\\\\(?!\.)(?![0-9]+\\)[^`~!@#\$\^&\*\(\)=\+\[\]\{\}\\\|;:'"",\<\>\/\?]+(?<!\.)(\\(?!\.)[^\\\/:\*\?""\<\>\|]+(?<!\.))+(\\?)$", RegexOptions.IgnoreCase);
                    if (!regex.IsMatch(path)) {
                        // The path is HTML-encoded because the warning template output is shown as
                        // markup.
                        pathInvalidMessageSb.AppendFormat(Resources.ScheduledReportsPathInvalidTemplate_Srv, System.Net.WebUtility.HtmlEncode(path));
                    }
                }

                if (pathInvalidMessageSb.Length > 0) {
                    customData.Add(new AdmKeyValuePair {
                        Key = DeliveryShareWarning,
                        Value = pathInvalidMessageSb.ToString()
                    });
                }

                if (!string.IsNullOrEmpty(path)) {
                    customData.Add(new AdmKeyValuePair {
                        Key = DeliveryShareDisplayName,
                        Value = path
                    });
                }

            }
        }

        /// <summary>
        /// Returns the keys that occur more than once in the list. The comparison ignores case, so
        /// the keys "Users" and "users" count as the same. For keys A, B, A, the first A goes into
        /// reports, the second A puts A into sameReports, and B appears only once, so the result is
        /// {A}.
        /// </summary>
        private HashSet<string> GetSameReportKeys(IAdmScheduledReportData[] reportsDataList) {

            HashSet<string> reports = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            HashSet<string> sameReports = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < reportsDataList.Length; i++) {
                string key = GetReportKey(reportsDataList[i]);
                if (reports.Contains(key)) {
                    sameReports.Add(key);
                } else {
                    reports.Add(key);
                }
            }
            return sameReports;
        }

        /// <summary>
        /// The key is the report name followed directly by the custom title, with no separator. A
        /// null title adds nothing.
        /// </summary>
        private string GetReportKey(IAdmScheduledReportData reportsData) {
            return reportsData.Report.ReportName + reportsData.CustomTitle;
        }

        /// <summary>
        /// Turns the custom data written by CreateCustomData back into a
        /// ScheduledReportListItemEntity. The key constants are shared with the writing side.
        /// </summary>
        private class ScheduledReportListItemEntityFactory : ICustomListItemEntityFactory {

            /// <summary>
            /// Names the nine keys read by CreateEntity. The format, email and share keys are not
            /// requested here.
            /// </summary>
            public string[] GetPropertiesToFetch() {
                return new string[] { ScheduledTaskIdAttributeName, ScheduledReportName, ScheduledReportId, ScheduledReportDataId, ScheduledReportCustomTitle, ScheduledTaskInfoAttributeName, ScheduledReportAllowed, ScheduledReportSelfScheduled, ScheduledReportPath};
            }

            /// <summary>
            /// Values that are absent or of another type come back as null through "as string". The
            /// two flags default to false when their value is missing. Task info stays null when
            /// its string is empty.
            /// </summary>
            public CustomListItemEntity CreateEntity(IAdmListItemCustom itemCustom, IAdmSearchResult searchResult) {

                int icon = itemCustom.Icon;
                string reportName = AdmSearchResult.ExtractValue(searchResult, ScheduledReportName) as string;
                string customTitle = AdmSearchResult.ExtractValue(searchResult, ScheduledReportCustomTitle) as string;
                string reportId = AdmSearchResult.ExtractValue(searchResult, ScheduledReportId) as string;
                string reportDataId = AdmSearchResult.ExtractValue(searchResult, ScheduledReportDataId) as string;
                string scheduledTaskId = AdmSearchResult.ExtractValue(searchResult, ScheduledTaskIdAttributeName) as string;
                string reportPath = AdmSearchResult.ExtractValue(searchResult, ScheduledReportPath) as string;
                bool allowedReport = false;
                object allowedReportValue = AdmSearchResult.ExtractValue(searchResult, ScheduledReportAllowed);
                if (allowedReportValue != null) {
                    // The stored value is the bool written by AddScheduledTaskData, so it is cast
                    // back directly rather than parsed.
                    allowedReport = (bool)allowedReportValue;
                }
                bool selfScheduled = false;
                object selfScheduledValue = AdmSearchResult.ExtractValue(searchResult, ScheduledReportSelfScheduled);
                if (selfScheduledValue != null) {
                    selfScheduled = (bool)selfScheduledValue;
                }

                string taskInfo = AdmSearchResult.ExtractValue(searchResult, ScheduledTaskInfoAttributeName) as string;
                ReportScheduledTaskInfo scheduledTaskInfo = null;
                if (!string.IsNullOrEmpty(taskInfo)) {
                    // Reverses the ToString call made in AddScheduledTaskData, giving back the
                    // recurrence type and task name.
                    scheduledTaskInfo = ReportScheduledTaskInfo.Parse(taskInfo);
                }

                CustomListItemEntity entity = new ScheduledReportListItemEntity(icon, reportName, customTitle, scheduledTaskId, reportId, reportDataId, allowedReport, selfScheduled, scheduledTaskInfo, reportPath);
                return entity;
            }
        }


    }
}
