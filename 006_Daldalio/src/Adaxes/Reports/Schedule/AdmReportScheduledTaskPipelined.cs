/*
 * Exposes the report-scheduling interfaces on the pipelined view of a scheduled task. Reads go
 * through shared helper methods or through the non-pipelined object. Changes made on behalf of the
 * current user are wrapped in a SelfScheduleReportOperation and run through ExecuteOperation.
 * Report data handed back to callers is read from the pipelined form of each scheduled report
 * item.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.ScheduledTasks;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Reports;
using System.Security.Principal;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Reports.Schedule
{
	using Adsi = Daldalio.Adaxes.Interop.Adsi;
	[ComVisible(true)]
	public class AdmReportScheduledTaskPipelined : AdmScheduledTaskPipelined, Adsi.Reports.Schedule.IAdmReportScheduledTask, Adsi.Reports.Schedule.IAdmReportScheduledTaskSelfService
	{
		public AdmReportScheduledTaskPipelined(AdmReportScheduledTask nonPipelinedObject)
			: base(nonPipelinedObject)
		{
		}	
		
		#region IAdmReportScheduledTask Members
		public Adsi.IAdmCollection ScheduledReports
		{
			get
			{
				return AdmReportScheduledTaskHelper.GetScheduledReportsCollection(this);
			}
		}
		public bool AllowForSelfScheduling
		{
			get
			{
				return AdmReportScheduledTaskHelper.IsAllowedForSelfScheduling(this);
			}
			// The value is stored as the adm-AllowForSelfScheduling property through Put, and the
			// getter reads it back through the helper.
			set
			{
                this.Put("adm-AllowForSelfScheduling", value);
			}
		}
		/// <summary>
		/// Returns a detached data object whose ID is a fresh braced GUID; it belongs to no task
		/// until it is passed to a scheduling call.
		/// </summary>
		public Adsi.Reports.Schedule.IAdmScheduledReportData CreateReportData()
		{
			return new AdmScheduledReportData();
		}
		#endregion IAdmReportScheduledTask Members

		#region IAdmReportScheduledTaskSelfService Members
		public bool IsReportScheduledForCurrentUser(Adsi.Reports.IAdmReport reportArg)
		{
			return ((Adsi.Reports.Schedule.IAdmReportScheduledTaskSelfService)this.AsNonPipelined()).IsReportScheduledForCurrentUser(reportArg);
		}
		public Adsi.Reports.Schedule.IAdmScheduledReportData[] GetReportsScheduledForCurrentUser()
		{
			// Items are looked up on the non-pipelined object, and each one is converted to its
			// pipelined form below before its ReportData is read.
			Adsi.Reports.Schedule.IAdmScheduledReportItem[] reportItems  
				= AdmReportScheduledTaskHelper.GetScheduledReportItemsForCurrentUser(this.AsNonPipelined());
			// A missing or empty list yields an empty array rather than null, so callers can
			// iterate over the result directly.
			if (reportItems == null || reportItems.Length == 0)
				return Array.Empty<Adsi.Reports.Schedule.IAdmScheduledReportData>();

			List<Adsi.Reports.Schedule.IAdmScheduledReportData> schedules =
				new List<Adsi.Reports.Schedule.IAdmScheduledReportData>(reportItems.Length);

			// Null items, and items whose ReportData is null, are skipped, so the result can be
			// shorter than reportItems.
			foreach (Adsi.Reports.Schedule.IAdmScheduledReportItem reportItem in reportItems)
			{
				if (reportItem != null)
				{
					Adsi.Reports.Schedule.IAdmScheduledReportData schedule 
						= AdsiHelper.GetPipelined<Adsi.Reports.Schedule.IAdmScheduledReportItem>(reportItem, true).ReportData;
					if (schedule != null)
						schedules.Add(schedule);
				}
			}

			return schedules.ToArray();
		}
		public void ScheduleForCurrentUser(Adsi.Reports.Schedule.IAdmScheduledReportData scheduleDataArg)
		{
			if (scheduleDataArg == null)
				throw new ArgumentNullException("scheduleDataArg");

			// The flag is set on the caller's object before the operation is built, so the stored
			// data is marked as self-scheduled.
			scheduleDataArg.SelfScheduled = true;

			SelfScheduleReportOperation operation 
				= SelfScheduleReportOperation.CreateScheduleOperation(this, scheduleDataArg);
			this.ExecuteOperation(operation, false);
		}
		public int UnscheduleForCurrentUser(Adsi.Reports.Schedule.IAdmScheduledReportData scheduleDataArg)
		{
			// A null argument is passed through to the unschedule operation unchanged; only a
			// non-null argument gets the self-scheduled flag.
			if (scheduleDataArg != null)
				scheduleDataArg.SelfScheduled = true;

			SelfScheduleReportOperation operation 
				= SelfScheduleReportOperation.CreateUnscheduleOperation(this, scheduleDataArg);
			this.ExecuteOperation(operation, false);
			// UnscheduledCount is read only after ExecuteOperation has run the operation.
			return operation.UnscheduledCount;
		}
		#endregion IAdmReportScheduledTaskSelfService Members
	}
}
