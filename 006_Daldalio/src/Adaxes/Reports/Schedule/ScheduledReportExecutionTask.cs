/*
 * Runs one scheduled report task. For each scheduled report item it finds the recipients in the
 * item's activity scope, then generates, builds and delivers the report document for each
 * recipient. Execute opens a run context that IsCancelled compares with the task's abort time.
 * ExecuteCore walks the items and recipients, ProcessReportItem filters and binds each recipient,
 * and GenerateAndDeliverReport drives generation, document creation and delivery. A failure for
 * one recipient is logged and the loop moves on. Items that have no report data are removed from
 * the task after the loop.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using SyncTask = Daldalio.Adaxes.Utils.CrossServiceSyncTask;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.ScheduledTasks;
using ScheduledTasksAdsi = Daldalio.Adaxes.Interop.Adsi.ScheduledTasks;
using ReportsAdsi = Daldalio.Adaxes.Interop.Adsi.Reports;
using ReportsSchedule = Daldalio.Adaxes.Interop.Adsi.Reports.Schedule;
using ReportsDocument = Daldalio.Adaxes.Interop.Adsi.Reports.Document;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;
using ListItemsAdsi = Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using System.IO;

namespace Daldalio.Adaxes.Reports.Schedule
{
	using Adsi = Daldalio.Adaxes.Interop.Adsi;
	internal class ScheduledReportExecutionTask : SyncTask
	{
		private readonly ReportsSchedule.IAdmReportScheduledTask scheduledTask;
		/// <summary>
		/// Set at the start of each Execute. It is null before the first run, so IsCancelled
		/// reports false until then.
		/// </summary>
		private ScheduledTaskRunContext runContext = null;

		/// <summary>
		/// Accepts only objects that implement the report scheduled-task interface; any other
		/// object throws InvalidCastException naming both types.
		/// </summary>
		public ScheduledReportExecutionTask(IAdmObject scheduledTaskObj)
			: base(scheduledTaskObj)
		{
			if (scheduledTaskObj == null)
				throw new ArgumentNullException("scheduledTaskObj");

			this.scheduledTask = scheduledTaskObj as ReportsSchedule.IAdmReportScheduledTask;
			if (this.scheduledTask == null)
			{
				throw new InvalidCastException(string.Format(CultureInfo.CurrentCulture,
					Resources.Strings.ErrorInvalidCastTemplate, scheduledTaskObj.GetType(), typeof(ReportsSchedule.IAdmReportScheduledTask)));
			}
		}

		public override string ToString()
		{
			return ObjectNameHelper.GetConfigObjectName(this.scheduledTask, ObjectNameFormattingOptions.None, "ReportSchedule");
		}


		public override TaskExecutionMode ExecutionMode
		{
			get { return TaskExecutionMode.SeparateThread; }
		}


		/// <summary>
		/// OnTaskExecuted runs only if ExecuteCore returns without throwing, and that includes an
		/// early return after an abort. The run context is disposed in either case.
		/// </summary>
		public override void Execute()
		{
			runContext = new ScheduledTaskRunContext(scheduledTask);
			using (runContext)
			{
				ExecuteCore();
				AdmScheduledTaskHelper.OnTaskExecuted(scheduledTask, DateTime.Now, ToString());
			}
		}

		/// <summary>
		/// The recurrence pattern computes the next run from the task's last recorded run time.
		/// </summary>
		public override DateTime CalculateNextExecutionTime()
		{
			DateTime startTime =
				AdmScheduledTaskHelper.GetLastRunTime(this.scheduledTask);
			ScheduledTasksAdsi.IAdmRecurrencePattern uniPattern = this.scheduledTask.GetRecurrencePattern();

			return uniPattern.CalcNextRunTime(startTime);
		}

		#region Execution

		private void ExecuteCore()
		{
			// Created lazily, so it stays null when every item has report data, and then nothing
			// is removed.
			List<ReportsSchedule.IAdmScheduledReportItem> itemsWithoutData = null;
			IAdmObject selfObject = (IAdmObject)this.scheduledTask;
			foreach (ReportsSchedule.IAdmScheduledReportItem item in this.scheduledTask.ScheduledReports)
			{
				// Checked before each item. On cancellation the task is aborted and the removal of
				// damaged items is skipped.
				if (Aborted || IsCancelled())
				{
					Abort();
					return;
				}
				ReportsSchedule.IAdmScheduledReportData reportData = item.ReportData;
				if (reportData == null)
				{
					if (itemsWithoutData == null)
						itemsWithoutData = new List<ReportsSchedule.IAdmScheduledReportItem>();
					itemsWithoutData.Add(item);
					continue;
				}

				object[] columns = null;
				object[] predefinedColumns = null;
				// Chooses the column override: the document's custom columns when it uses custom
				// settings, otherwise the columns configured on the report generator. A null value
				// leaves the arguments' own columns unchanged later.
				if (reportData.Document.UseCustomColumnSettings)
				{
					Adsi.Reports.IAdmReportColumns columnsSettings = reportData.Document.Columns;
					if (columnsSettings != null && columnsSettings.Columns != null)
						columns = reportData.Document.Columns.Columns;
				}
				else
				{
					Adsi.Reports.IAdmReportConfiguration reportConfig = reportData.Report.GetConfiguration();
					// A missing configuration leaves the columns null.
					Adsi.Reports.IAdmReportColumns reportColumnSetting = reportConfig?.Generator.Columns;
					if (reportColumnSetting != null && reportColumnSetting.Columns != null)
						columns = reportConfig.Generator.Columns.Columns;
				}

				// Every recipient in the item's activity scope is fetched before any report is
				// generated.
				var searcher = AdmReportScheduledTaskHelper.CreateActivityScopeSearcher(
					(IAdmObject)item, selfObject);
				AdmSearchResult[] results;
					using (ISearchResultIterator iter = searcher.ExecuteSearch())
						results = iter.FetchAll();

				foreach (AdmSearchResult recipientSearchResult in results)
				{
					// Only the aborted flag is checked here; cancellation by abort time is checked
					// inside ProcessReportItem.
					if (Aborted)
						return;
					try
					{
						ProcessReportItem(reportData, recipientSearchResult, columns);
					}
					catch (Exception ex)
					{
						// An error for one recipient is logged with the task caption, the report
						// name and the recipient path, and the loop continues with the next
						// recipient.
						string reportName = GetReportName(item);
						string caption = ToString();
						string recipientPath = ObjectNameHelper.GetObjectName(recipientSearchResult.AdsPath,
							ObjectNameFormattingOptions.IncludeParentPath);

						Logger.Log(LogMessagesService.ErrorGenerateReportByScheduledTask,
							new object[] { caption, reportName, recipientPath },
							new LogMessageOptions { Exception = ex });
					}
				}
			}

			if (itemsWithoutData != null)
			{
				// remove "damaged" items, that have no report data
				Adsi.IAdmCollection scheduledReports =
					AdsiHelper.GetPipelined<ReportsSchedule.IAdmReportScheduledTask>(
					this.scheduledTask, false).ScheduledReports;
				// Removal goes through the pipelined task's collection, not the object iterated
				// above.
				foreach (ReportsSchedule.IAdmScheduledReportItem itemWithoutData in itemsWithoutData)
				{
					if (itemWithoutData != null)
						scheduledReports.Remove(itemWithoutData);
				}
			}
		}

		/// <summary>
		/// Skips any recipient whose SID the unmanaged-accounts cache marks as unmanaged. The cache
		/// is checked for emptiness first, so the SID is read only when it can matter.
		/// </summary>
		private void ProcessReportItem(ReportsSchedule.IAdmScheduledReportData reportData,
			AdmSearchResult recipientSearchResult, object[] columns)
		{
			if (reportData == null)
				throw new ArgumentNullException("reportData");
			if (recipientSearchResult == null)
				throw new ArgumentNullException("recipientSearchResult");

			if (!UnmanagedAccountsCache.Instance.IsEmpty() &&
				recipientSearchResult.ContainsProperty("objectSid"))
			{
				byte[] sidBytes = (byte[])recipientSearchResult.Properties["objectSid"].Value;
				if (sidBytes != null &&
					UnmanagedAccountsCache.Instance.IsAccountUnmanaged(new Sid(sidBytes, 0)))
				{
					return;
				}
			}

			// Cancellation is rechecked for each recipient, so an abort request stops the run
			// between recipients.
			if (IsCancelled())
			{
				Abort();
				return;
			}

			PipelineProcessor.WorkItemCounter.WaitIfBusy(1000);

			// The recipient is bound with the scheduled task's client context, and the current
			// culture is switched to the recipient's for generation and delivery.
			IAdmObject recipient = AdmObjectBinder.BindToObject(recipientSearchResult,
				AdmScheduledTaskHelper.CreateTaskClientContext((IAdmObject)this.scheduledTask), false);
			using (ChangeCurrentCultureContext.CreateForObject(recipient))
			{
				GenerateAndDeliverReport(reportData, recipient, columns);
			}
		}

		/// <summary>
		/// Checks deliverability, generates the report for the recipient, builds the document and
		/// delivers it. Each stage records its outcome as a report operation.
		/// </summary>
		private void GenerateAndDeliverReport(ReportsSchedule.IAdmScheduledReportData reportData,
			IAdmObject recipient, object[] columns)
		{
			if (reportData == null)
				throw new ArgumentNullException(nameof(reportData));
			if (recipient == null)
				throw new ArgumentNullException(nameof(recipient));

			if (reportData.Report == null)
				throw new InvalidOperationException(ReportStrings.GenerateScheduledReportNoReport);
			if (reportData.Document == null)
				throw new InvalidOperationException(ReportStrings.GenerateScheduledReportNoDocument);

			// The custom title takes precedence; a null or empty title falls back to the report
			// name.
			string docTitle = reportData.CustomTitle;
			if (String.IsNullOrEmpty(docTitle))
				docTitle = reportData.Report.ReportName;

			try
			{
				// If delivery cannot reach the recipient, the error is recorded as a failed
				// delivery operation and the report is not generated for this recipient.
				AdmReportDelivery.ThrowIfCannotDeliver(reportData.Delivery, recipient);
			}
			catch (COMException ex)
			{
				COMException deliveryEx = new DirectoryComException(string.Format(CultureInfo.CurrentCulture,
					ReportStrings.ErrorReportCannotBeDeliveredTemplate, ex.Message), ComHresult.FromWin32(8245));

				AdmObjectPipelined pipelinedReport =
					(AdmObjectPipelined)AdsiHelper.GetPipelined<ReportsAdsi.IAdmReport>(reportData.Report, true);
				ReportDocumentOperation docOperation =
					ReportDocumentOperation.CreateDeliverDocumentOperation(
						reportData.Document.Type, docTitle, null, deliveryEx, recipient,
						reportData.Delivery, pipelinedReport);
				docOperation.Execute(false);

				return;
			}

			// Per-recipient changes are made on a clone of the stored arguments. When no arguments
			// are stored, new ones are created from the report configuration.
			ReportsAdsi.IAdmReportArguments args = reportData.ReportArguments;
			if (args == null)
				args = reportData.Report.GetConfiguration().CreateReportArguments();
			else
				args = (ReportsAdsi.IAdmReportArguments)((ICloneable)args).Clone();

			if (columns != null)
				args.Columns = columns;

			ReportsAdsi.IAdmReport report;
			ListItemsAdsi.IAdmListItems listItems;

			try
			{
				listItems = GenerateReport(reportData, recipient,
					args, out report);
			}
			catch (Exception ex)
			{
				// A generation failure is recorded as a finished generation carrying the error. It
				// is then rethrown so that ExecuteCore logs it against the recipient.
				AdmObjectPipelined pipelinedReport =
					BindToReport(reportData, true) as AdmObjectPipelined;
				if (pipelinedReport != null)
				{
					AdmExecutionLogEntryCollection log = new AdmExecutionLogEntryCollection();
					GenerateReportOperation fgo =
						GenerateReportOperation.CreateFinishGenerationOperation(
							pipelinedReport, log, ex, args);
					fgo.Execute(false);
				}
				throw;
			}

			// Value references are resolved after generation, and the resolved arguments are used
			// for document creation and delivery. Resolution warnings are discarded.
			var argsRef = args as IReportArguments;
			if (argsRef != null)
				args = argsRef.ResolveValueReferences(out string[] _);

			byte[] documentBytes =
				CreateReportDocument(reportData.Document, report, args, listItems, docTitle);
			// The document counts as empty when GetCount(true) returns zero, and delivery receives
			// this as a flag.
			bool docIsEmpty = listItems.GetCount(true) == 0;
			DeliverReportDocument(reportData.Delivery, reportData.Document, docTitle, documentBytes, report,
				args.Recipient, docIsEmpty);
		}

		/// <summary>
		/// Turns on chart preloading when the document content includes a chart, binds the server
		/// copy of the report and sets the recipient. It then polls every 100 ms until the item
		/// list is completed or aborted, with no timeout.
		/// </summary>
		private ListItemsAdsi.IAdmListItems GenerateReport(ReportsSchedule.IAdmScheduledReportData reportData,
			IAdmObject recipient, ReportsAdsi.IAdmReportArguments args, out ReportsAdsi.IAdmReport report)
		{
			bool preloadDataForChart = false;

			var doc = reportData.Document as ReportsDocument.IAdmReportDocumentExtended;
			if (doc != null)
				preloadDataForChart = (doc.Content & ReportsDocument.ADM_REPORTDOCUMENTCONTENT_ENUM.ADM_REPORTDOCUMENTCONTENT_CHART) != 0;

			args.PreloadDataForChart = preloadDataForChart;

			report = BindToReport(reportData, true);

			((AdmReportArguments)args).SetRecipient(recipient, false);

			// A disabled report throws here, and GenerateAndDeliverReport records that as a failed
			// generation.
			if (report.Disabled)
				throw new InvalidOperationException(ReportStrings.CannotGenerateDisabledReport);

			ListItemsAdsi.IAdmListItems items = report.Generate(args);

			while (!items.Completed && !items.Aborted)
				System.Threading.Thread.Sleep(100);

			return items;
		}

		private ReportsAdsi.IAdmReport BindToReport(ReportsSchedule.IAdmScheduledReportData reportData,
			bool pipelined)
		{
			// always bind to the server's copy of the report,
			// because pipelined versions could be dirty and contain
			// unsaved customizations
			AdsPath path = ((IAdmObject)reportData.Report).ObjectInfo.Path;
			// The report is bound with the task's client context, the same context used for
			// recipients.
			ClientContext clientContext = AdmScheduledTaskHelper.CreateTaskClientContext((IAdmObject)this.scheduledTask);
			return (ReportsAdsi.IAdmReport)AdmObjectBinder.BindToObject(path, clientContext, pipelined);
		}

		/// <summary>
		/// A failure in CreateDocument is not rethrown. The exception, or null on success, goes to
		/// the build-document operation, which is executed in both cases, and on failure the method
		/// returns null.
		/// </summary>
		private static byte[] CreateReportDocument(ReportsDocument.IAdmReportDocument document,
			ReportsAdsi.IAdmReport report, ReportsAdsi.IAdmReportArguments args,
			ListItemsAdsi.IAdmListItems reportItems, string docTitle)
		{
			byte[] result = null;
			Exception ex = null;
			try
			{
				result = document.CreateDocument(report, args, reportItems, docTitle);
			}
			catch (Exception x)
			{
				ex = x;
			}

			AdmObjectPipelined pipelinedReport =
				(AdmObjectPipelined)AdsiHelper.GetPipelined<ReportsAdsi.IAdmReport>(report, true);
			ReportDocumentOperation docOperation =
				ReportDocumentOperation.CreateBuildDocumentOperation(
					document.Type, docTitle, document.Log, ex, args.Recipient, pipelinedReport);
			docOperation.Execute(false);

			return result;
		}

		/// <summary>
		/// Delivery errors are also captured and recorded by a deliver-document operation rather
		/// than thrown.
		/// </summary>
		private static void DeliverReportDocument(ReportsSchedule.IAdmReportDelivery delivery,
			ReportsDocument.IAdmReportDocument document, string docTitle,
			byte[] documentBytes, ReportsAdsi.IAdmReport report, IAdmTop recipient, bool documentIsEmpty)
		{
			Exception ex = null;

			// We want only delivery log.
			AdmExecutionLogEntryCollection log = new AdmExecutionLogEntryCollection();

			try
			{
				bool isClone = false;
				// A delivery that implements IReportDelivery is cloned and flagged as a clone. The
				// clone is then the delivery passed both to DeliverDocument and to the operation
				// record.
				var reportDeliveryRef = delivery as IReportDelivery;
				if (reportDeliveryRef != null)
				{
					delivery = reportDeliveryRef.Clone();
					isClone = true;
				}

				AdmReportDelivery.DeliverDocument(delivery, documentBytes, document.Type,
					recipient, docTitle, documentIsEmpty, isClone, log);
			}
			catch (Exception error)
			{
				ex = error;
			}

			AdmObjectPipelined pipelinedReport =
				(AdmObjectPipelined)AdsiHelper.GetPipelined<ReportsAdsi.IAdmReport>(report, true);
			ReportDocumentOperation docOperation =
				ReportDocumentOperation.CreateDeliverDocumentOperation(
					document.Type, docTitle, log, ex, recipient, delivery, pipelinedReport);
			docOperation.Execute(false);
		}
		#endregion

		#region Helpers

		/// <summary>
		/// Report name used in error logs: the custom title, otherwise the report's configuration
		/// name, otherwise a not-available string.
		/// </summary>
		private static string GetReportName(ReportsSchedule.IAdmScheduledReportItem reportItem)
		{
			if (reportItem != null && reportItem.ReportData != null)
			{
				if (!string.IsNullOrEmpty(reportItem.ReportData.CustomTitle))
					return reportItem.ReportData.CustomTitle;
				if (reportItem.ReportData.Report != null)
					return ObjectNameHelper.GetConfigObjectName(reportItem.ReportData.Report,
						ObjectNameFormattingOptions.None, "Reports");
			}

			return Strings.NotAvailable;
		}

		/// <summary>
		/// True when the current run started before the abort time recorded for the task, so a run
		/// that began before an abort was requested counts as cancelled.
		/// </summary>
		private bool IsCancelled()
		{
			return this.runContext != null &&
				this.runContext.StartDate < AdmScheduledTaskHelper.GetTaskAbortTime(this.scheduledTask);
		}
		#endregion
	}
}
