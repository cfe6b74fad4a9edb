/*
 * Exposes Web API endpoints that list, create, move and remove scheduled report tasks, for
 * authorized users on the main web interface configuration. Every action first calls
 * EnshureSchedulingEnabled, which rejects the request unless reports and report self-scheduling
 * are both enabled. Listing, scheduling and unscheduling are handed to the scheduled-reports
 * manager. Rescheduling instead loads both tasks through the schedulable-reports directory object
 * and moves the data from one task to the other.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.App.Configuration.Restrictors;
using Daldalio.Adaxes.Web.Common.AccessControl.Http;
using Daldalio.Adaxes.Web.Common.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl.Http;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using System;
using System.Threading.Tasks;
using System.Web.Http;

namespace Daldalio.Adaxes.Web.App.ScheduleReports.Controllers
{
	[AdmAuthorize]
	[ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.Main)]
	public class ReportScheduledTasksController : ApiController
	{
		/// <summary>
		/// All three dependencies are required; a null one throws ArgumentNullException naming that
		/// parameter, so a half-built controller never exists.
		/// </summary>
		public ReportScheduledTasksController(IScheduledReportsManager scheduledReportsManager, IAppConfigurationRestrictor configurationRestrictor, IDirectoryObjectProvider objectProvider)
		{
			if (scheduledReportsManager == null)
			{
				throw new ArgumentNullException("scheduledReportsManager");
			}

			if (configurationRestrictor == null)
			{
				throw new ArgumentNullException("configurationRestrictor");
			}
			if (objectProvider == null)
			{
				throw new ArgumentNullException("objectProvider");
			}

			_scheduledReportsManager = scheduledReportsManager;
			_configurationRestrictor = configurationRestrictor;
			_objectProvider = objectProvider;
		}

		[HttpGet]
		public async Task<ScheduledTask[]> GetScheduledTasks()
		{
			EnshureSchedulingEnabled();
			return await _scheduledReportsManager.GetScheduledTasks();
		}

		[HttpGet]
		[ActionName("GetScheduledTasksForReport")]
		public async Task<ScheduledTask[]> GetScheduledTasksForReport(Guid id)
		{
			EnshureSchedulingEnabled();
			var scheduledTasks = await _scheduledReportsManager.GetScheduledTasksForReport(id);
			return scheduledTasks;
		}

		[HttpPost]
		public async Task<OperationResult> ScheduleReport(Guid reportScheduledTaskId, Guid reportId, ScheduleReportModel scheduleReportModel)
		{
			EnshureSchedulingEnabled();

			var result = await _scheduledReportsManager.ScheduleReport(reportScheduledTaskId, reportId, scheduleReportModel);
			return result;
		}

		[HttpPut]
		public async Task<OperationResult> RescheduleReport(Guid id, RescheduleReportModel rescheduleModel)
		{
			// The null check runs before the scheduling check, so a missing model fails with
			// ArgumentNullException even when scheduling is disabled.
			if (rescheduleModel == null)
			{
				throw new ArgumentNullException("rescheduleModel");
			}

			EnshureSchedulingEnabled();

			// Unlike the other actions, this one does not go through _scheduledReportsManager; it
			// resolves the well-known schedulable-reports object and uses its task queries.
			var scheduledTasks = await _objectProvider.GetWellKnownObjectAsync(WellKnownDirectoryObject.SchedulableReports);
			var scheduledTaskQueries = scheduledTasks.As<IReportScheduledTaskQueries>();

			var targetScheduledTask = await scheduledTaskQueries.GetScheduledTaskAsync(id);
			var rescheduleFrom = await scheduledTaskQueries.GetScheduledTaskAsync(rescheduleModel.RescheduleFrom);
			// Both tasks are looked up first, and then the target is asked to take over the entry
			// identified by ScheduledReportDataId from the source task; its result is returned
			// unchanged.
			var result = await targetScheduledTask.RescheduleFrom(rescheduleFrom, rescheduleModel.ScheduledReportDataId);

			return result;
		}

		[HttpDelete]
		public async Task<OperationResult> Unschedule(Guid reportScheduledTaskId, Guid reportId, Guid reportDataId)
		{
			EnshureSchedulingEnabled();
			var result = await _scheduledReportsManager.UnscheduleReport(reportScheduledTaskId, reportId, reportDataId);
			return result;
		}

		void EnshureSchedulingEnabled()
		{
			// Both flags must be true; when reports are off, the self-scheduling setting is not
			// read.
			if (!_configurationRestrictor.ReportsEnabled
					|| !_configurationRestrictor.ReportsSettings.IsReportSelfSchedulingEnabled)
			{
				throw ErrorUtils.CreateActionNotAllowedException(null, null);
			}
		}

		private readonly IScheduledReportsManager _scheduledReportsManager;
		private readonly IAppConfigurationRestrictor _configurationRestrictor;
		private readonly IDirectoryObjectProvider _objectProvider;
	}
}
