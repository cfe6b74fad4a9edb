/*
 * Singleton client that finds scheduled report tasks and wraps each one in a
 * ScheduledReportExecutionTask for execution.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.ScheduledTasks;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Reports.Schedule;

public class ScheduledReportTaskManagerClient : ScheduledTasksTaskManagerClientBase
{
	private static readonly ScheduledReportTaskManagerClient instance = new ScheduledReportTaskManagerClient();

	protected override AdsPath SearchTasksBaseObjectPath
	{
		get { return BackendInfo.GetContainerPath("ReportSchedule"); }
	}

	protected override Criteria TaskSearchCriteria
	{
		get
		{
			// Matches adm-ReportScheduledTask objects one level below the ReportSchedule container
			// whose adm-Enabled is not equal to false.
			return new Criteria().AddType(
				"adm-ReportScheduledTask",
				new SimpleCriteriaItem {
					Property = "adm-Enabled",
					Operator = "ne",
					Values = { false }
				});
		}
	}

	protected override ADS_SCOPEENUM SearchTasksScope
	{
		get { return ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL; }
	}

	public static ScheduledReportTaskManagerClient Instance
	{
		get { return instance; }
	}

	/// <summary>
	/// A non-null object is wrapped as is; the task constructor then rejects any object that is not
	/// a report scheduled task.
	/// </summary>
	protected override CrossServiceSyncTask CreateTask(IAdmObject admObject)
	{
		if (admObject == null)
			throw new System.ArgumentNullException("admObject");

		return new ScheduledReportExecutionTask(admObject);
	}

	/// <summary>
	/// Nothing is done after a report task runs.
	/// </summary>
	protected override void NotifyTaskIsExecuted(CrossServiceSyncTask task)
	{
	}
}
