/*
 * Runs one scheduled task against the directory objects it affects. Execute opens a
 * ScheduledTaskRunContext, which records the run's start and finish times, around base.Execute and
 * then reports the run through AdmScheduledTaskHelper. CreateTargetObjectDirectorySearcher builds
 * the search that picks the affected objects, and Execute(AdmSearchResult) handles one result at a
 * time. For each result, the code skips accounts listed in the unmanaged accounts cache and aborts
 * the run if the task's abort time is later than this run's start. Otherwise it binds the object
 * and asks it to execute the task by ID.
 */
using System;
using System.Globalization;
using System.Linq;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Interop.Adsi.ScheduledTasks;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.ScheduledTasks
{
	internal class ScheduledTaskExecutionTask : DirectoryObjectCrossServiceSyncTask
	{
		public ScheduledTaskExecutionTask(IAdmObject scheduledTaskObj)
			: base(scheduledTaskObj)
		{
			scheduledTask = (scheduledTaskObj as IAdmScheduledTask)
				?? throw new ArgumentNullException("scheduledTaskObj");
			if (scheduledTask == null)
			{
				throw new InvalidCastException(
					String.Format(CultureInfo.CurrentCulture,
						Daldalio.Adaxes.Resources.Strings.ErrorInvalidCastTemplate,
						scheduledTaskObj.GetType(),
						typeof(IAdmScheduledTask)));
			}
		}

		public override String ToString()
		{
			// The result is the task's config-object name wrapped in enclosing symbols, and it is
			// also passed as the task name when the run is reported in Execute.
			return ObjectNameHelper.GetConfigObjectName((Interop.Adsi.IADs)scheduledTask,
				ObjectNameFormattingOptions.SurroundWithEnclosingSymbols, "ScheduledTasks");
		}

		public override DateTime CalculateNextExecutionTime()
		{
			var recurrencePattern =
				scheduledTask.GetRecurrencePattern();
			// The next run is derived from the task's recurrence pattern, counted from the last
			// run time stored on the task.
			return recurrencePattern.CalcNextRunTime(
				AdmScheduledTaskHelper.GetLastRunTime(scheduledTask));
		}

		public override void Execute()
		{
			// The context is kept in a field so the per-object Execute can compare its StartDate
			// with the abort time. Creating it before base.Execute writes the start time before
			// any object is handled.
			runContext = new ScheduledTaskRunContext(scheduledTask);

			using (runContext)
			{
				base.Execute();
				// This is reached only if base.Execute returns without throwing. The finish time
				// is written afterwards, when the using block disposes the context.
				AdmScheduledTaskHelper.OnTaskExecuted(scheduledTask,
					DateTime.Now, ToString());
			}
		}

		protected override DirectorySearcher CreateTargetObjectDirectorySearcher()
		{
			IAdmObject scheduledTaskObj = (IAdmObject)scheduledTask;
			var searchParams =
				FindAffectedObjectsHelper.GetFindAffectedObjectsSearchParameters(
					scheduledTaskObj, false);

			DirectorySearcher searcher = DirectorySearcherBuilder
				.WithParameters(searchParams, scheduledTaskObj.ObjectInfo.ClientContext,
					false)
				.PageSize(500)
				.AddPropertiesToLoad(new[] { "objectClass", "objectGuid" })
				.AddPropertiesToLoad(UnmanagedAccountsCache.Instance.IsEmpty()
					? null : new[] { "objectSid" })
				.Build();

			return searcher;
		}

		protected override void Execute(AdmSearchResult searchResult)
		{
			if (searchResult == null)
			{
				throw new ArgumentNullException("searchResult");
			}

			// Objects whose SID is in the unmanaged accounts cache are skipped silently, with no
			// error.
			if (!UnmanagedAccountsCache.Instance.IsEmpty()
				&& searchResult.Properties.Contains("objectSid"))
			{
				byte[] objectSid = (byte[])searchResult.Properties["objectSid"].Value;
				if (objectSid != null
					&& UnmanagedAccountsCache.Instance.IsAccountUnmanaged(
					new Sid(objectSid, 0)))
				{
					return;
				}
			}

			// An abort time later than this run's start means the task was stopped after this run
			// began. The run is aborted and the object is not processed. When runContext is null,
			// which happens when this is called without Execute(), the check is skipped.
			if (runContext != null
				&& runContext.StartDate < AdmScheduledTaskHelper.GetTaskAbortTime(scheduledTask))
			{
				Abort();
				return;
			}

			// The wait happens before each object is bound, so work is held back while the
			// pipeline's work-item counter reports it is busy.
			PipelineProcessor.WorkItemCounter.WaitIfBusy(1000);

			// The object is bound with a client context created for the task, not with the
			// searcher's context.
			IAdmObject targetObject = AdmObjectBinder.BindToObject(
				searchResult,
				AdmScheduledTaskHelper.CreateTaskClientContext((IAdmObject)scheduledTask),
				true);
			IScheduledTaskExecutor scheduledTaskExecutor = targetObject
				as IScheduledTaskExecutor;
			if (scheduledTaskExecutor == null)
			{
				throw new InvalidCastException(String.Format(CultureInfo.CurrentCulture,
					Daldalio.Adaxes.Resources.Strings.ErrorInvalidCastTemplate,
					targetObject.GetType(),
					typeof(IScheduledTaskExecutor)));
			}

			try
			{
				scheduledTaskExecutor.ExecuteScheduledTask(
						scheduledTask.TaskID,
						CommandSender.Service);
			}
			catch (ScheduledTaskNotFoundException)
			{
				// The task no longer exists, so the whole run is aborted and the exception still
				// reaches the caller.
				Abort();
				throw;
			}
			catch (System.Runtime.InteropServices.COMException e)
				when (e.ErrorCode == unchecked((int)0x8000000A)
					|| e.ErrorCode == Interop.ComHresult.FromWin32(1235 //ERROR_REQUEST_ABORTED
						))
			{
			}
		}

		private readonly IAdmScheduledTask scheduledTask;
		private ScheduledTaskRunContext runContext;
	}
}
