/*
 * Lists, schedules and unschedules report runs for the signed-in user in the web app. Each public
 * method first fetches the well-known ReportsRoot object and queries its scheduled tasks.
 * InitListItems walks each task's runs for the current user and turns each run into a custom list
 * item whose key-value data is built by CreateCustomData and its Add* helpers. ScheduleReport
 * builds a new report-data object from a model, and UnscheduleReport removes one. Both refuse
 * tasks that do not allow self-scheduling, and UnscheduleReport also refuses runs not marked
 * self-scheduled. ScheduledTask is the value type returned for the task list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Interop.Adsi.Reports.Document;
using Daldalio.Adaxes.Interop.Adsi.Reports.Schedule;
using Daldalio.Adaxes.Interop.Adsi.ScheduledTasks;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Documents;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.ValueReferences;
using Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Infrastructure.Common;

namespace Daldalio.Adaxes.Web.App.ScheduleReports
{
    /// <summary>
    /// Registered for dependency injection as IScheduledReportsManager. It holds only the injected
    /// services in readonly fields and keeps no per-call state between methods.
    /// </summary>
    [ServiceRegistration(typeof(IScheduledReportsManager))]
    public class ScheduledReportsManager : IScheduledReportsManager
    {
        /// <summary>
        /// These strings are the keys of the key-value pairs attached to each list item, so
        /// renaming a value changes the key every consumer of those items must look up.
        /// </summary>
        public const string DeliveryEmailColumnName = "scheduledReportDeliveryEmailColumn";
        public const string DeliveryEmail = "ScheduledReportDeliveryEmail";
        public const string DeliveryEmailDisplayName = "ScheduledReportDeliveryEmailDisplayName";
        public const string DeliveryEmailWarning = "ScheduledReportDeliveryEmailWarning";
        public const string DeliveryEmailEmptyMessage = "ScheduledReportDeliveryEmailEmptyMessage";
        /// <summary>
        /// Key of the pair whose value is the joined network path and file name built in
        /// AddFileDeliveryData.
        /// </summary>
        public const string DeliveryShareColumnName = "scheduledReportDeliveryShareColumn";
        // It's the network path with file name.
        public const string DeliveryShareDisplayName = "ScheduledReportDeliveryShareDisplayName";
        public const string DeliveryShareWarning = "ScheduledReportDeliveryShareWarning";
        /// <summary>
        /// Key of the pair that holds the localized document format name, added only for the five
        /// formats AddDocumentFormatData maps.
        /// </summary>
        public const string ScheduledReportDocumentTypeName = "scheduledReportDocumentTypeColumn";
        /// <summary>
        /// Key of the pair that holds the task's ID; ScheduledTaskInfoAttributeName holds the
        /// task's recurrence type and name in the form produced by
        /// ReportScheduledTaskInfo.ToString.
        /// </summary>
        public const string ScheduledTaskIdAttributeName = "scheduledTaskId";
        public const string ScheduledTaskInfoAttributeName = "scheduledTaskInfo";
        public const string ScheduledReportName = "scheduledReportName";
        public const string ScheduledReportPath = "scheduledReportPath";
        public const string ScheduledReportId = "scheduledReportId";
        public const string ScheduledReportDataId = "scheduledReportDataId";
        public const string ScheduledReportCustomTitle = "scheduledReportCustomTitle";
        /// <summary>
        /// Key of the boolean pair that is true when the report's ID is in the set returned by
        /// GetAllowedReportIds.
        /// </summary>
        public const string ScheduledReportAllowed = "scheduledReportAllowed";
        public const string ScheduledReportSelfScheduled = "scheduledReportSelfScheduled";

        /// <summary>
        /// Icon indexes passed to AddCustomItem: runs marked SelfScheduled get
        /// SelfScheduledReportIconIndex, all other runs get ScheduledReportIconIndex.
        /// </summary>
        private const int ScheduledReportIconIndex = 27;
        private const int SelfScheduledReportIconIndex = 28;

        private readonly IDirectoryObjectProvider objectProvider;
        private readonly IAuthenticatedUserInfoProvider authenticatedUserProvider;
        private readonly IValueReferenceUtils valueReferenceUtils;
        private readonly IResourceProvider resourceProvider;
        private readonly IReportConvert reportConvert;

        /// <summary>
        /// Each dependency is null-checked here, so the methods below can use the fields without
        /// further checks.
        /// </summary>
        public ScheduledReportsManager(
            IDirectoryObjectProvider objectProvider,
            IValueReferenceUtils valueReferenceUtils,
            IAuthenticatedUserInfoProvider authenticatedUserProvider,
            IResourceProvider resourceProvider,
            IReportConvert reportConvert)
        {
            this.objectProvider = objectProvider ?? throw new ArgumentNullException(nameof(objectProvider));
            this.valueReferenceUtils = valueReferenceUtils ?? throw new ArgumentNullException(nameof(valueReferenceUtils));
            this.authenticatedUserProvider = authenticatedUserProvider ?? throw new ArgumentNullException(nameof(authenticatedUserProvider));
            this.resourceProvider = resourceProvider ?? throw new ArgumentNullException(nameof(resourceProvider));
            this.reportConvert = reportConvert ?? throw new ArgumentNullException(nameof(reportConvert));
        }

        /// <summary>
        /// Adds one custom list item per report run scheduled for the current user, across all
        /// scheduled tasks under ReportsRoot. The user's mail value, the allowed-report set and the
        /// PostfixesRoot DN are fetched once and reused for every item. Throws
        /// ArgumentNullException when listItemsBuilder is null.
        /// </summary>
        public async Task InitListItems(IListItemsBuilder listItemsBuilder)
        {
            if (listItemsBuilder == null) throw new ArgumentNullException(nameof(listItemsBuilder));

            IDirectoryObject authUser = authenticatedUserProvider.GetAuthUser();
            // May be null or empty; AddEmailDeliveryData turns that case into a warning instead of
            // an address.
            string userEmail = await authUser.GetPropertyValueAsync<string>("mail");
            IDirectoryObject reportRootContainer = await objectProvider.GetWellKnownObjectAsync(WellKnownDirectoryObject.ReportsRoot);
            IReportScheduledTask[] scheduledTaskWrappers = await reportRootContainer.As<IReportScheduledTaskQueries>().GetScheduledTasksAsync();

            var allowedReportOps = reportRootContainer.As<IAllowedReportOps>();
            HashSet<Guid> allowedReports = allowedReportOps.GetAllowedReportIds();
            // DN of the PostfixesRoot container, used below as the base when building a report's
            // location for names that are not unique.
            DN postfixesContainerDn = new DN((await objectProvider.GetWellKnownObjectAsync(WellKnownDirectoryObject.PostfixesRoot)).GetObjectDN());
            foreach (IReportScheduledTask scheduledTaskWrapper in scheduledTaskWrappers)
            {
                // Tasks with no runs for the current user add nothing and skip the duplicate-name
                // scan.
                var reportsScheduledForUser = scheduledTaskWrapper.GetReportsScheduledForCurrentUser();
                if (reportsScheduledForUser.Length == 0)
                    continue;
                // Duplicate keys are found per task, so the same report name and title on two
                // different tasks does not count as a duplicate.
                var reportNamesWithPostfixes = GetSameReportKeys(reportsScheduledForUser);
                foreach (IAdmScheduledReportData scheduledReportData in reportsScheduledForUser)
                {
                    // When a name-and-title key repeats within this task, the report's parent
                    // container is turned into a display path so the items can be told apart.
                    // Example: two runs of a report "Users" with no custom title from different
                    // containers both get ScheduledReportPath, unless the report sits directly in
                    // PostfixesRoot, which leaves reportPath null.
                    bool hasSameScheduledReportName = reportNamesWithPostfixes.Contains(GetReportKey(scheduledReportData));
                    string reportPath = null;
                    if (hasSameScheduledReportName)
                    {
                        // Takes the report's ADsPath, extracts its DN and goes one level up to the
                        // report's parent container.
                        DN reportParentDn = new DN(new AdsPath(((IADs)scheduledReportData.Report).ADsPath).DN).Parent;
                        if (!reportParentDn.Equals(postfixesContainerDn))
                            reportPath = DisplayNameBuilder.GetConfigObjectName(reportParentDn, postfixesContainerDn);
                    }
                    IAdmKeyValuePair[] customItemData = CreateCustomData(scheduledTaskWrapper, scheduledReportData, userEmail, authUser, allowedReports, reportPath);
                    // The list item's title is the report name, and its description is an empty
                    // string. The title, path and delivery details are carried in customItemData.
                    listItemsBuilder.AddCustomItem(scheduledReportData.SelfScheduled ? SelfScheduledReportIconIndex : ScheduledReportIconIndex, scheduledReportData.Report.ReportName, "", customItemData);
                }
            }
        }

        /// <summary>
        /// Gets tasks that can be used for self-scheduling ordered by Recurrence.
        /// </summary>
        /// <returns>List of available tasks.</returns>
        public async Task<ScheduledTask[]> GetScheduledTasks()
        {
            // Only tasks flagged AllowForSelfScheduling are returned, whether or not the current
            // user already has anything scheduled on them.
            IReportScheduledTask[] scheduledTaskWrappers = await (await GetScheduledTaskQueries()).GetScheduledTasksAsync();
            List<ScheduledTask> result = new List<ScheduledTask>();
            foreach (IReportScheduledTask scheduledTaskWrapper in scheduledTaskWrappers)
            {
                if (!scheduledTaskWrapper.AllowForSelfScheduling)
                    continue;
                result.Add(new ScheduledTask(scheduledTaskWrapper.TaskID, scheduledTaskWrapper.TaskName, scheduledTaskWrapper.RecurrenceType));
            }
            // Ordered by the numeric value of the recurrence type. List.Sort is not stable, so
            // tasks with equal recurrence have no fixed relative order.
            result.Sort((task1, task2) => task1.Recurrence.CompareTo(task2.Recurrence));
            return result.ToArray();
        }

        /// <summary>
        /// Gets all scheduled task for report with specific <paramref name="reportId"/>.
        /// </summary>
        /// <returns>List of scheduled tasks for report.</returns>
        public async Task<ReportScheduledTask[]> GetScheduledTasksForReport(Guid reportId)
        {
            IReportScheduledTask[] scheduledTaskWrappers = await (await GetScheduledTaskQueries()).GetScheduledTasksAsync();
            List<ReportScheduledTask> result = new List<ReportScheduledTask>();
            foreach (IReportScheduledTask scheduledTaskWrapper in scheduledTaskWrappers)
            {
                IAdmScheduledReportData[] reportsScheduledForUser = scheduledTaskWrapper.GetReportsScheduledForCurrentUser();
                bool hasTask = false;
                foreach (IAdmScheduledReportData scheduledReportData in reportsScheduledForUser)
                {
                    // The report's ID is held as a string and parsed into a Guid here; a value
                    // that is not a valid Guid makes the Guid constructor throw.
                    if (new Guid(scheduledReportData.Report.ReportId).Equals(reportId))
                    {
                        hasTask = true;
                        result.Add(new ReportScheduledTask(scheduledTaskWrapper.TaskID, scheduledTaskWrapper.TaskName, scheduledTaskWrapper.RecurrenceType, true, scheduledReportData.SelfScheduled, scheduledTaskWrapper.AllowForSelfScheduling, scheduledReportData.ID));
                    }
                }
                if (!hasTask && scheduledTaskWrapper.AllowForSelfScheduling)
                    result.Add(new ReportScheduledTask(scheduledTaskWrapper.TaskID, scheduledTaskWrapper.TaskName, scheduledTaskWrapper.RecurrenceType, false, false, scheduledTaskWrapper.AllowForSelfScheduling, null));
            }
            result.Sort((task1, task2) => task1.Recurrence.CompareTo(task2.Recurrence));
            return result.ToArray();
        }

        /// <summary>
        /// Removes one self-scheduled run, identified by task, report ID and report-data ID. It
        /// throws WebApiException with 405 when the task does not allow self-scheduling or when the
        /// matching run is not self-scheduled. It throws with 404 when no run matches both IDs.
        /// </summary>
        public async Task<OperationResult> UnscheduleReport(Guid scheduledReportTaskId, Guid reportId, Guid reportDataId)
        {
            IReportScheduledTask scheduledTaskWrapper = await GetScheduledTask(scheduledReportTaskId);
            if (!scheduledTaskWrapper.AllowForSelfScheduling)
            {
                throw new WebApiException(string.Format(CultureInfo.CurrentCulture, resourceProvider.GetString("Reports.ErrorUnscheduledTaskNotSelfSchedulingTemplate_Srv"),
                    scheduledTaskWrapper.TaskName), HttpStatusCode.MethodNotAllowed);
            }
            var reportData = scheduledTaskWrapper.GetReportsScheduledForCurrentUser();
            IAdmScheduledReportData targetReportData = null;
            // Scans all runs for the current user; both the report ID and the data ID must match,
            // so another run of the same report on this task is not affected.
            foreach (IAdmScheduledReportData scheduledReportData in reportData)
            {
                if (new Guid(scheduledReportData.Report.ReportId).Equals(reportId))
                {
                    if (new Guid(scheduledReportData.ID).Equals(reportDataId))
                    {
                        // A matching run that was not self-scheduled stops the whole call with an
                        // error instead of being skipped.
                        if (!scheduledReportData.SelfScheduled)
                            throw new WebApiException(resourceProvider.GetString("Reports.ScheduledByAdminUnscheduleError"), HttpStatusCode.MethodNotAllowed);
                        targetReportData = scheduledReportData;
                    }
                }
            }
            if (targetReportData != null)
            {
                // Unscheduling is delegated to the task wrapper, and its OperationResult is
                // returned unchanged.
                return await scheduledTaskWrapper.UnscheduleForCurrentUser(targetReportData);
            }
            throw new WebApiException(resourceProvider.GetString("Common.ErrorObjectNotFound_Srv"), HttpStatusCode.NotFound);
        }

        /// <summary>
        /// Schedules report to run by scheduled task.
        /// </summary>
        /// <param name="scheduledReportTaskId">Id of the <see cref="IReportScheduledTask"/> that will be used for scheduling.</param>
        /// <param name="reportId">Id of the <see cref="IReport"/> that will be scheduled.</param>
        /// <param name="scheduleReportModel">Model thant contains info about report - document format, report delivery.</param>
        /// <returns>An <see cref="OperationResult"/> that indicates the result of the operation.</returns>
        /// <exception cref="ArgumentNullException">
        /// If <paramref name="scheduleReportModel"/> is null.
        /// </exception> 
        public async Task<OperationResult> ScheduleReport(Guid scheduledReportTaskId, Guid reportId, ScheduleReportModel scheduleReportModel)
        {
            // Checked before any directory access, so a null model makes no directory call.
            if (scheduleReportModel == null) throw new ArgumentNullException("scheduleReportModel");

            IDirectoryObject reportsRoot = await objectProvider.GetWellKnownObjectAsync(WellKnownDirectoryObject.ReportsRoot);
            IReportScheduledTask scheduledTaskWrapper = await reportsRoot.As<IReportScheduledTaskQueries>().GetScheduledTaskAsync(scheduledReportTaskId);
            // Refused with 405 before any report data is created, so no partial object is built
            // for a task that does not allow self-scheduling.
            if (!scheduledTaskWrapper.AllowForSelfScheduling)
            {
                throw new WebApiException(string.Format(CultureInfo.CurrentCulture, resourceProvider.GetString("Reports.ErrorScheduledTaskNotSelfSchedulingTemplate_Srv"),
                    scheduledTaskWrapper.TaskName), HttpStatusCode.MethodNotAllowed);
            }
            IAdmScheduledReportData reportDataWrapper = scheduledTaskWrapper.CreateReportData();
            reportDataWrapper.CustomTitle = scheduleReportModel.CustomReportTitle;
            // Marked self-scheduled so UnscheduleReport will accept this run later; runs without
            // this flag cannot be removed through this class.
            reportDataWrapper.SelfScheduled = true;

            IReport reportWrapper = reportsRoot.As<IReportQueries>().GetReport(reportId);
            IReportConfiguration reportConfigurationWrapper = reportWrapper.GetConfiguration();
            // The report-data object takes the raw underlying report object, not the wrapper, so
            // the wrapper is cast to IRawAdapteeProvider to reach it.
            reportDataWrapper.Report = (IAdmReport)((IRawAdapteeProvider<IAdmTop>)reportWrapper).Adaptee;
            // The model's arguments are converted using the report's configuration, so they are
            // mapped against that report's own definition.
            reportDataWrapper.ReportArguments = reportConvert.ToRawArguments(scheduleReportModel.ReportArguments, reportConfigurationWrapper);
            reportDataWrapper.Delivery.DoNotDeliverIfEmpty = scheduleReportModel.SkipEmptyDelivery;
            IAdmReportDeliveryFile fileDelivery = reportDataWrapper.Delivery.FileDelivery;
            fileDelivery.Enabled = scheduleReportModel.ShareFile;

            // Path, file name and overwrite options are copied only when ShareFile is set;
            // otherwise file delivery is disabled and those fields are left as CreateReportData
            // produced them.
            if (scheduleReportModel.ShareFile)
            {
                fileDelivery.NetworkPath = scheduleReportModel.NetworkPath;
                fileDelivery.FileName = scheduleReportModel.FileName;
                fileDelivery.OverwriteOptions = scheduleReportModel.OverwriteOptions;
            }

            IAdmReportDeliveryEmail emailDelivery = reportDataWrapper.Delivery.EmailDelivery;
            emailDelivery.Enabled = scheduleReportModel.SendByEmail;
            // Self-scheduled email delivery uses fixed settings: the report file is attached
            // unzipped, with no file link and no custom subject or body.
            if (scheduleReportModel.SendByEmail)
            {
                emailDelivery.UseCustomSubjectAndBody = false;
                emailDelivery.IncludeFileLink = false;
                emailDelivery.AttachFile = true;
                emailDelivery.ZipAttachedFile = false;
            }

            var reportDocumentFactory = reportsRoot.As<IReportDocumentFactory>();
            // The document title falls back to the report name when the custom title is null or
            // empty. Example: CustomReportTitle "" with report name "Users" gives the title
            // "Users".
            string documentTitle = string.IsNullOrEmpty(scheduleReportModel.CustomReportTitle)
                ? reportWrapper.ReportName : scheduleReportModel.CustomReportTitle;
            IReportDocument reportDocument = reportDocumentFactory.CreateDocument(scheduleReportModel.DocumentOptions.DocumentType, documentTitle);
            // A null column set is passed when UseCustomColumns is false; otherwise the report's
            // columns are narrowed to the model's Columns.
            ReportColumns customColumns = scheduleReportModel.UseCustomColumns ? reportConfigurationWrapper.GetColumns().CreateCustom(scheduleReportModel.Columns) : null;
            ReportDocumentInitInfo reportDocumentInitInfo = new ReportDocumentInitInfo(scheduleReportModel.DocumentOptions, customColumns);
            // The document is initialized from the model's options before its raw object is
            // attached to the report data, so the saved run carries the initialized settings.
            reportDocument.Init(reportDocumentInitInfo);
            reportDataWrapper.Document = ((IRawAdapteeProvider<IAdmReportDocument>)reportDocument).Adaptee;

            return await scheduledTaskWrapper.ScheduleForCurrentUser(reportDataWrapper);
        }

        /// <summary>
        /// Resolves one task by ID through ReportsRoot; used by UnscheduleReport.
        /// </summary>
        private async Task<IReportScheduledTask> GetScheduledTask(Guid scheduledReportTaskId)
        {
            return await (await GetScheduledTaskQueries()).GetScheduledTaskAsync(scheduledReportTaskId);
        }

        /// <summary>
        /// Builds the key-value data for one list item in a fixed order: task and report fields,
        /// document format, email delivery, file delivery, then the optional report path. Optional
        /// pairs are left out entirely rather than added with empty values.
        /// </summary>
        private IAdmKeyValuePair[] CreateCustomData(
            IReportScheduledTask scheduledTask,
            IAdmScheduledReportData reportData,
            string userEmail,
            IDirectoryObject user,
            HashSet<Guid> allowedReports,
            string reportPath
            )
        {
            var customData = new List<IAdmKeyValuePair>();
            AddScheduledTaskData(customData, scheduledTask, reportData, allowedReports);
            AddDocumentFormatData(customData, reportData.Document.Type);
            AddEmailDeliveryData(customData, reportData, userEmail);
            AddFileDeliveryData(customData, reportData, user);
            if (reportPath != null)
            {
                customData.Add(new AdmKeyValuePair
                {
                    Key = ScheduledReportPath,
                    Value = reportPath
                });
            }
            return customData.ToArray();
        }

        /// <summary>
        /// Always adds eight pairs. ScheduledReportAllowed is a boolean, not a string, and is found
        /// by parsing the report ID into a Guid and looking it up in allowedReports.
        /// </summary>
        private static void AddScheduledTaskData(List<IAdmKeyValuePair> customData, IReportScheduledTask scheduledTask, IAdmScheduledReportData reportData, HashSet<Guid> allowedReports)
        {
            customData.Add(new AdmKeyValuePair
            {
                Key = ScheduledTaskIdAttributeName,
                Value = scheduledTask.TaskID
            });
            customData.Add(new AdmKeyValuePair
            {
                Key = ScheduledReportName,
                Value = reportData.Report.ReportName
            });
            customData.Add(new AdmKeyValuePair
            {
                Key = ScheduledReportId,
                Value = reportData.Report.ReportId
            });
            customData.Add(new AdmKeyValuePair
            {
                Key = ScheduledReportDataId,
                Value = reportData.ID
            });
            customData.Add(new AdmKeyValuePair
            {
                Key = ScheduledReportCustomTitle,
                Value = reportData.CustomTitle
            });
            customData.Add(new AdmKeyValuePair
            {
                Key = ScheduledReportAllowed,
                Value = allowedReports.Contains(new Guid(reportData.Report.ReportId))
            });
            customData.Add(new AdmKeyValuePair
            {
                Key = ScheduledReportSelfScheduled,
                Value = reportData.SelfScheduled
            });

            var recurrenceType = scheduledTask.RecurrenceType;
            customData.Add(new AdmKeyValuePair
            {
                Key = ScheduledTaskInfoAttributeName,
                Value = (new ReportScheduledTaskInfo(recurrenceType, scheduledTask.TaskName)).ToString()
            });
        }

        /// <summary>
        /// Maps the document type to a localized display name. Any type outside PDF, CSV, HTML,
        /// XLSX and RTF, or a resource lookup that returns null or empty, adds no pair.
        /// </summary>
        private void AddDocumentFormatData(List<IAdmKeyValuePair> customData, ADM_REPORTDOCUMENTTYPE_ENUM documentType)
        {
            string docFormatDisplayValue;
            switch (documentType)
            {
                case ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE__PDF:
                    docFormatDisplayValue = resourceProvider.GetString("Reports.DocumentFormatPdf");
                    break;
                case ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE__CSV:
                    docFormatDisplayValue = resourceProvider.GetString("Reports.DocumentFormatCsv");
                    break;
                case ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE__HTML:
                    docFormatDisplayValue = resourceProvider.GetString("Reports.DocumentFormatHtml");
                    break;
                case ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE__XLSX:
                    docFormatDisplayValue = resourceProvider.GetString("Reports.DocumentFormatXlsx");
                    break;
                case ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE__RTF:
                    docFormatDisplayValue = resourceProvider.GetString("Reports.DocumentFormatRtf");
                    break;
                default:
                    docFormatDisplayValue = null;
                    break;
            }
            if (!string.IsNullOrEmpty(docFormatDisplayValue))
            {
                customData.Add(new AdmKeyValuePair
                {
                    Key = ScheduledReportDocumentTypeName,
                    Value = docFormatDisplayValue
                });
            }
        }

        private void AddEmailDeliveryData(List<IAdmKeyValuePair> customData, IAdmScheduledReportData reportData, string userEmail)
        {
            string email = null;
            string emailDisplayName = null;
            string emailWarning = null;
            string emailEmptyMessage = null;
            if (reportData.Delivery.EmailDelivery.Enabled)
            {
                if (string.IsNullOrEmpty(userEmail))
                {
                    emailWarning = resourceProvider.GetString("Reports.ScheduledReportsNoEmailWarning_Srv");
                    emailEmptyMessage = resourceProvider.GetString("Reports.ScheduledReportsNoEmailTitle_Srv");
                }
                else
                {
                    // The mailto: prefix makes the value usable as a link target, while the
                    // display-name pair keeps the bare address.
                    email = "mailto:" + userEmail;
                    emailDisplayName = userEmail;
                }
            }
            else
            {
                emailEmptyMessage = "-";
            }
            if (!string.IsNullOrEmpty(email))
            {
                customData.Add(new AdmKeyValuePair
                {
                    Key = DeliveryEmail,
                    Value = email
                });
            }
            if (!string.IsNullOrEmpty(emailDisplayName))
            {
                customData.Add(new AdmKeyValuePair
                {
                    Key = DeliveryEmailDisplayName,
                    Value = emailDisplayName
                });
            }
            if (!string.IsNullOrEmpty(emailWarning))
            {
                customData.Add(new AdmKeyValuePair
                {
                    Key = DeliveryEmailWarning,
                    Value = emailWarning
                });
            }
            if (!string.IsNullOrEmpty(emailEmptyMessage))
            {
                customData.Add(new AdmKeyValuePair
                {
                    Key = DeliveryEmailEmptyMessage,
                    Value = emailEmptyMessage
                });
            }
        }

        /// <summary>
        /// Adds nothing when file delivery is off. Otherwise it resolves value references in the
        /// path and file name against the user object, joins them into one path, and adds an
        /// optional warning plus the joined path as display text.
        /// </summary>
        private void AddFileDeliveryData(List<IAdmKeyValuePair> customData, IAdmScheduledReportData reportData, IDirectoryObject user)
        {
            IAdmReportDeliveryFile fileDelivery = reportData.Delivery.FileDelivery;

            if (fileDelivery.Enabled)
            {
                string networkPath = fileDelivery.NetworkPath;
                string fileName = fileDelivery.FileName;
                string reportTitle = !string.IsNullOrEmpty(reportData.CustomTitle) ? reportData.CustomTitle : reportData.Report.ReportName;
                // The report title (custom title, else report name) is put on the user object as
                // adm-ReportTitle before the two Resolve calls, which take that same object.
                var reportTitlePropertyModification = new DirectoryPropertyModification(
                    "adm-ReportTitle", DirectoryValueType.Single, new object[] { reportTitle });
                var propertyModifications = new List<DirectoryPropertyModification>(1)
                {
                    reportTitlePropertyModification
                };
                user.PutModifications(propertyModifications);

                string resolvedNetworkPath = valueReferenceUtils.Resolve(networkPath, user, out var invalidPathVariables);
                string resolvedFileName = valueReferenceUtils.Resolve(fileName, user, out var invalidFileVariables);

                // Resolved values are used only when both parts resolved without invalid
                // references; if either part fails, both keep their unresolved text.
                if (invalidPathVariables.Length == 0 && invalidFileVariables.Length == 0)
                {
                    networkPath = resolvedNetworkPath;
                    fileName = resolvedFileName;
                }

                // Adds a backslash only when the path lacks one. Example: "\\srv\share" and
                // "r.pdf" give "\\srv\share\r.pdf"; empty path and name give a single backslash.
                string lastChar = networkPath.EndsWith(@"\", StringComparison.Ordinal) ? "" : @"\";
                string filePath = networkPath + lastChar + fileName;

                var warningStringBuilder = new StringBuilder();
                // Invalid references from the path and the file name are reported together; one
                // reference uses the singular template, several use the plural template with one
                // line each.
                if (invalidPathVariables.Length > 0 || invalidFileVariables.Length > 0)
                {
                    string[] invalidVariables = invalidPathVariables.Concat(invalidFileVariables).ToArray();
                    if (invalidVariables.Length == 1)
                    {
                        // The reference text is HTML-encoded because the warning is built as HTML
                        // markup with span and br tags.
                        warningStringBuilder.AppendFormat(CultureInfo.CurrentCulture, resourceProvider.GetString("Reports.ScheduledReportsPathInvalidValueReferenceTemplate_Srv"),
                            "<span class=\"u-nowrap\">" + System.Net.WebUtility.HtmlEncode(invalidVariables[0]) + "</span>");
                    }
                    else
                    {
                        var stringBuilder = new StringBuilder();
                        foreach (string invalidVariable in invalidVariables)
                        {
                            stringBuilder.Append("<br><span class=\"u-nowrap\"> - " + System.Net.WebUtility.HtmlEncode(invalidVariable) + "</span>");
                        }
                        warningStringBuilder.AppendFormat(CultureInfo.CurrentCulture, resourceProvider.GetString("Reports.ScheduledReportsPathInvalidValueReferencesTemplate_Srv"),
                            stringBuilder);
                    }
                }
                else
                {
                    // The empty-path message is used only when both the path and the file name are
                    // empty strings after the choice above; a single empty part goes on to the
                    // pattern check.
                    if (networkPath.Length == 0 && fileName.Length == 0)
                    {
                        warningStringBuilder.Append(resourceProvider.GetString("Reports.ScheduledReportsPathEmpty_Srv"));
                    }
                    else
                    {
                        // Accepts only UNC-style paths: two leading backslashes, a server part
                        // that does not start with a dot or consist only of digits, at least one
                        // further segment without reserved file-name characters, no segment
                        // starting or ending with a dot, and an optional trailing backslash.
                        Regex validPathRegex = new Regex(@"^\\\\(?!\.)(?![0-9]+\\)[^`~!@#\$\^&\*\(\)=\+\[\]\{\}\\\|;:'"",\<\>\/\?]+(?<!\.)(\\(?!\.)[^\\\/:\*\?""\<\>\|]+(?<!\.))+(\\?)$",
                                                              RegexOptions.IgnoreCase);
                        if (!validPathRegex.IsMatch(filePath))
                        {
                            // The invalid path is HTML-encoded before it is inserted into the
                            // localized template, because the template's result is used as HTML.
                            warningStringBuilder.AppendFormat(CultureInfo.CurrentCulture,
                                resourceProvider.GetString("Reports.ScheduledReportsPathInvalidTemplate_Srv"),
                                System.Net.WebUtility.HtmlEncode(filePath));
                        }
                    }
                }
                // A warning is added only when one of the checks above produced text; a path that
                // passes every check gets only the display-name pair.
                if (warningStringBuilder.Length > 0)
                {
                    customData.Add(new AdmKeyValuePair
                    {
                        Key = DeliveryShareWarning,
                        Value = warningStringBuilder.ToString()
                    });
                }
                if (!string.IsNullOrEmpty(filePath))
                {
                    customData.Add(new AdmKeyValuePair
                    {
                        Key = DeliveryShareDisplayName,
                        Value = filePath
                    });
                }
            }
        }

        /// <summary>
        /// Returns the keys that occur more than once in the list, compared without regard to case.
        /// Example: keys "Users", "users" and "Groups" give a set holding "Users" only, because the
        /// first key seen is the one stored.
        /// </summary>
        private static HashSet<string> GetSameReportKeys(IAdmScheduledReportData[] reportsDataList)
        {
            var reportKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var reportKeysWithPostfixes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (IAdmScheduledReportData reportsData in reportsDataList)
            {
                string key = GetReportKey(reportsData);
                if (reportKeys.Contains(key))
                {
                    reportKeysWithPostfixes.Add(key);
                }
                else
                {
                    reportKeys.Add(key);
                }
            }
            return reportKeysWithPostfixes;
        }

        /// <summary>
        /// The key is the report name followed directly by the custom title, with no separator; a
        /// null title adds nothing.
        /// </summary>
        private static string GetReportKey(IAdmScheduledReportData reportsData)
        {
            return reportsData.Report.ReportName + reportsData.CustomTitle;
        }

        /// <summary>
        /// Fetches ReportsRoot again on every call; nothing is cached between calls.
        /// </summary>
        private async Task<IReportScheduledTaskQueries> GetScheduledTaskQueries()
        {
            return (await objectProvider.GetWellKnownObjectAsync(WellKnownDirectoryObject.ReportsRoot)).As<IReportScheduledTaskQueries>();
        }
    }


    /// <summary>
    /// Immutable description of a task that allows self-scheduling, as returned by
    /// GetScheduledTasks. The constructor throws when the ID or display name is null or empty.
    /// </summary>
    public class ScheduledTask
    {
        private readonly string id;
        private readonly string displayName;
        private readonly ADM_RECURRENCEPATTERNTYPE_ENUM recurrence;

        public ScheduledTask(string id, string displayName, ADM_RECURRENCEPATTERNTYPE_ENUM recurrence)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(id, nameof(id));
            ExceptionHelper.ThrowIfNullOrEmpty(displayName, nameof(displayName));

            this.id = id;
            this.displayName = displayName;
            this.recurrence = recurrence;
        }

        public string Id => id;

        public string DisplayName => displayName;

        /// <summary>
        /// Left out of JSON output by Newtonsoft.Json; within this code it is used to sort the task
        /// lists.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ADM_RECURRENCEPATTERNTYPE_ENUM Recurrence => recurrence;
    }


}
