/*
 * Presents a scheduled report task by casting the wrapped object to the task interface or to its
 * self-service interface. RescheduleFrom moves a current user's scheduled report from another task
 * into this one.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Reports.Schedule;
using Daldalio.Adaxes.Interop.Adsi.ScheduledTasks;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Common.Reports
{
	public partial class AdmReportScheduledTaskWrapper : AdmTopWrapper, IAdmReportScheduledTaskWrapper
	{
		public AdmReportScheduledTaskWrapper(IAdmTop admTop, AdmTopWrapperContext context)
			: base(admTop, context)
		{ }

		public bool AllowForSelfScheduling {
			get { return ((IAdmReportScheduledTask)this.AdmTop).AllowForSelfScheduling; }
		}


		public string TaskName {
			get { return ((IAdmReportScheduledTask) this.AdmTop).TaskName; }
		}


		public string TaskID {
			get { return ((IAdmReportScheduledTask) this.AdmTop).TaskID; }
		}


		public ADM_RECURRENCEPATTERNTYPE_ENUM RecurrenceType {
			// The recurrence pattern is fetched anew on each read.
			get { return ((IAdmReportScheduledTask) this.AdmTop).GetRecurrencePattern().RecurrenceType; }
		}


		public IAdmScheduledReportData CreateReportData() {
			return ((IAdmReportScheduledTask)this.AdmTop).CreateReportData();
		}


		public IAdmScheduledReportData[] GetReportsScheduledForCurrentUser() {
			return ((IAdmReportScheduledTaskSelfService) this.AdmTop).GetReportsScheduledForCurrentUser();
		}


		/// <summary>
		/// Looks among fromTask's current-user reports for the item whose ID, parsed as a Guid,
		/// equals dataId. The loop does not stop at a match, so with duplicates the last one wins,
		/// and no match throws DirectoryObjectNotFoundException. The item is scheduled here first
		/// and removed from fromTask only when that returns Success, so on any other result
		/// fromTask keeps it.
		/// </summary>
		public async Task<OperationResult> RescheduleFrom(IAdmReportScheduledTaskWrapper fromTask, Guid dataId) {
			if (fromTask == null) {
				throw new ArgumentNullException("fromTask");
			}

			IAdmScheduledReportData[] scheduledReports = fromTask.GetReportsScheduledForCurrentUser();
			IAdmScheduledReportData dataItemToReschedule = null;

			foreach (IAdmScheduledReportData reportData in scheduledReports) {
				if (dataId.Equals(new Guid(reportData.ID))) {
					dataItemToReschedule = reportData;
				}
			}

			if (dataItemToReschedule == null) {
				throw new DirectoryObjectNotFoundException();
			}

			OperationResult result = await ScheduleForCurrentUser(dataItemToReschedule).ConfigureAwait(false);

			// Delete the old data in the selected task only if the task was scheduled successfully
			if (result.ResultType == OperationResultType.Success) {
				await fromTask.UnscheduleForCurrentUser(dataItemToReschedule).ConfigureAwait(false);
			}

			return result;
		}
	}
}
